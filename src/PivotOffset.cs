/*
 * Keeps this object at a point on a parent renderer's bounds. The point is the bounds centre plus
 * the extents scaled axis by axis by _offset, so (0,-1,0) marks the bottom edge. The point is
 * recomputed only when the parent's position or local scale change. Without a renderer nothing is
 * cached, so the check repeats every frame.
 */
using UnityEngine;


[ExecuteInEditMode] 
public class PivotOffset : MonoBehaviour
{
	[SerializeField] private Transform _parent;
	[SerializeField] private Vector3 _offset;

	private Vector3 _parentPosition;
	private Vector3 _parentScale;
	private Renderer _parentRenderer;
	private Renderer parentRenderer
	{
		get
		{
			if (_parentRenderer == null)
			{
				_parentRenderer = _parent.GetComponent<Renderer>();
			}
			return _parentRenderer;
		}
	}

	private void Update()
	{
		if(_parent.position != _parentPosition || _parent.localScale != _parentScale)
		{
			if(parentRenderer == null)
			{
				return;
			}

			transform.position = _parent.position + Vector3.Scale(parentRenderer.bounds.extents, _offset);

			_parentScale = _parent.localScale;
			_parentPosition = _parent.position;
		}
	}
}
