/*
 * Stretches and centres a sprite to an orthographic camera's view, along width, height or both,
 * plus optional offsets. UpdateSize runs on Start, on MobileEvents screen size changes and
 * whenever Update sees the scale, camera position, camera size or screen size differ from the
 * cached values.
 */
using UnityEngine;



[ExecuteInEditMode]
public class SpriteToCamera : MonoBehaviour
{
	[SerializeField] private Camera _cam;
	[SerializeField] private bool _adjustWidth;
	[SerializeField] private bool _adjustHeight;
	[SerializeField] private Vector2 _relativeOffset;
	[SerializeField] private Vector2 _offset;

	private SpriteRenderer _renderer;

	private Vector3 _cachedSize;
	private float _cachedCameraSize;
	private int _cachedScreenWidth;
	private int _cachedScreenHeight;


	private void Awake()
	{
		_renderer = GetComponent<SpriteRenderer>();
	}

	private void Start()
	{
		MobileEvents.AddOnScreenSizeChange(UpdateSize);

		UpdateSize();
	}

	private void OnDestroy()
	{
		MobileEvents.RemoveOnScreenSizeChange(UpdateSize);
	}
	private void Update()
	{
		if(_cam != null)
		{
			if(transform.localScale                          != _cachedSize ||
			   transform.position.x                          != _cam.transform.position.x ||
			   transform.position.y                          != _cam.transform.position.y ||
			   _cachedCameraSize                             != _cam.orthographicSize ||
			   _cachedScreenWidth                            != Screen.width ||
			   _cachedScreenHeight                           != Screen.height)
			{
				UpdateSize();
			}
		}
	}

	private void UpdateSize()
	{
		_cachedSize = transform.localScale;

		// Half the visible width in world units. For example, orthographic size 5 at 1920x1080
		// gives about 8.89.
		float tRealSize = _cam.orthographicSize * Screen.width / Screen.height;
		if(_adjustWidth)
		{
			if(_renderer != null)
			{
				float tSize = _renderer.sprite.bounds.extents.x;
				
				// Sprite extents are half its size at scale 1, so this ratio makes the sprite span
				// the full view. Half width 8.89 over extents 2 gives a scale of about 4.44.
				// Without a SpriteRenderer the object is taken to be one unit wide.
				_cachedSize.x = tRealSize / tSize;
			}
			else
			{
				_cachedSize.x = tRealSize * 2.0f;
			}
		}
		
		if(_adjustHeight)
		{
			if(_renderer != null)
			{
				float tSize = _renderer.sprite.bounds.extents.y;
				
				_cachedSize.y = _cam.orthographicSize / tSize;
			}
			else
			{
				_cachedSize.y = _cam.orthographicSize * 2.0f;
			}
		}

		transform.localScale = _cachedSize;

		// The relative offset is measured in half-view units, so x = 1 moves the object by half
		// the view width. _offset is added in world units, and the object keeps its own z.
		Vector3 tRelativeOffset = new Vector3(_relativeOffset.x * tRealSize, _relativeOffset.y * _cam.orthographicSize) + (Vector3)_offset;
		transform.position = new Vector3(_cam.transform.position.x, _cam.transform.position.y, transform.position.z) + tRelativeOffset;

		_cachedCameraSize = _cam.orthographicSize;
		_cachedScreenHeight = Screen.height;
		_cachedScreenWidth = Screen.width;
	}
}
