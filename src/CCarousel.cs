/*
 * Lays out the active children of this object on a ring around a vertical axis and spins them with
 * a 0..1 normalizedPosition, like a carousel. LocateItems places, rotates, scales and reorders the
 * items from normalizedPosition and derives selected from it. Update relocates whenever the
 * position changes. Update also turns horizontal drags into position changes and, once the touch
 * ends, snaps to the selected item through Adjust. After the snap it raises the handle, stop and
 * select events. The public setters drive the same Adjust animation. ExecuteInEditMode lets
 * changes in the inspector move the items in the editor too.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CCarousel : MonoBehaviour
{
	[SerializeField] private Graphic _graphic;
	
	[Range(0f, 1f)]
	public float normalizedPosition;
	
	public int selected;

	[Range(0.001f, 1f)]
	public float friction;

	[SerializeField] private UnityEvent _onHandle;
	[SerializeField] private UnityEvent _onStopHandle;
	[SerializeField] private IntEvent _onSelect;

	/// <summary>
	/// Screen areas registered with AddObstruction. A touch inside any of them is ignored by
	/// PointOnRect even when it lies over the carousel.
	/// </summary>
	private List<RectTransform> _obstructions = new List<RectTransform>();

	private RectTransform[] _items;

	private bool _adjusting;
	private float _time;
	private float _targetPos;
	private float _fromPos;

	private bool _touchedLastFrame;

	private Canvas _canvas;

	private float _prevNormalizedPos;

	private Vector3 _center;

	public bool interactible = true;
	public bool moveWithCoursor = true;

	public bool autoRadio = true;
	public float radio = 50f;
	public float radioMod = -100f;

	public float scaleFactor = 0.5f;
	public float adjustTime = 0.3f;
	public float threshold = 0.1f;

	private RectTransform _rectTransform;
	private RectTransform rectTransform
	{
		get
		{
			if(_rectTransform == null)
			{
				_rectTransform = this.transform as RectTransform;
			}
			return _rectTransform;
		}
	}

	
	private void OnEnable()
	{
		_canvas = GetComponentInParent<Canvas>();

		if(autoRadio)
		{
			radio = GetRadio();
		}

		GetItems();

		_prevNormalizedPos = normalizedPosition;
	}

	private void GetItems()
	{
		List<RectTransform> tItemList = new List<RectTransform>();
		for(int i = 0; i < transform.childCount; i++)
		{
			Transform tItem = transform.GetChild(i);
			if(tItem.gameObject.activeSelf)
			{
				tItemList.Add(tItem as RectTransform);
			}
		}

		_items = tItemList.ToArray();

		if(_items.Length != 0)
		{
			LocateItems();

		}
	}

	private void LocateItems()
	{
		// Maps the position to an item index, shifted by half a slot so it rounds to the nearest
		// item. With 4 items, position 0.25 gives 3*(1-0.125)=2.625, which rounds to 3. Adjust's
		// target for index 3 is also 0.25. Position 0 gives 3.375, which the wrap clamps to 0.375
		// and rounds to 0.
		float tSelected = (_items.Length - 1) * (1 - (normalizedPosition - 0.5f / _items.Length));
		selected = Mathf.RoundToInt(Clamp(tSelected, _items.Length-1));

		// The ring's centre lies radio units forward of this transform, so an item at angle 0 sits
		// on the transform itself.
		_center = transform.position + Vector3.forward * radio;

		for(int i = 0; i < _items.Length; i++)
		{
			RectTransform tItem = _items[i];
			float tRot = 360 - ((i / (float)_items.Length + normalizedPosition) * 360f);
			tRot = CMath.ClampDeg(tRot);

			tItem.position = _center + Quaternion.Euler(Vector3.up * tRot) * (-Vector3.forward * radio);
			tItem.rotation = Quaternion.Euler(Vector3.up * tRot);

			// Angular distance from the front, 0..180, normalised to 0..1. With scaleFactor 0.5
			// the front item keeps scale 1, an item at 90 degrees gets 0.75 and the back item gets
			// 0.5.
			float tFactor = tRot;
			if(tFactor > 180)
			{
				tFactor = Mathf.Abs(tFactor - 360f);
			}
			tFactor /= 180;

			tItem.localScale = Vector3.one * (1-tFactor*scaleFactor);
		}

		// Draws the selected item on top and sends the item roughly opposite it to the back of the
		// sibling order.
		_items[selected].SetAsLastSibling();
		_items[Clamp(selected-Mathf.RoundToInt(_items.Length/2), _items.Length)].SetAsFirstSibling();
	}

	private void Update()
	{
		// Re-collects the items whenever the number of active children changes, so items enabled
		// or disabled at runtime join or leave the ring.
		CheckItems();

		if(_items == null || _items.Length == 0)
		{
			return;
		}

		if(_prevNormalizedPos != normalizedPosition)
		{
			LocateItems();
			_prevNormalizedPos = normalizedPosition;
		}

		if(autoRadio)
		{
			if(transform.hasChanged)
			{
				radio = GetRadio();
			}
		}

		if(moveWithCoursor && interactible && Input.touchCount > 0)
		{
			Touch tTouch = Input.GetTouch(0);
			if(tTouch.phase == TouchPhase.Moved)
			{
				if(PointOnRect(tTouch.position))
				{
					// A drag across a full screen width turns the ring once. For example, 108 px
					// on a 1080 px screen adds 0.1. Only mostly horizontal moves count, and a drag
					// cancels any running snap.
					float tFactor = tTouch.deltaPosition.x / Screen.width;
                    if (Mathf.Abs(tTouch.deltaPosition.x) > Mathf.Abs(tTouch.deltaPosition.y))
					{
						if(!_touchedLastFrame)
						{
							_onHandle.Invoke();
						}

						_touchedLastFrame = true;

						normalizedPosition += tFactor;

						_adjusting = false;
					}
				}
			}
		}

		else if (moveWithCoursor && interactible && CTouchInputControl.GetOneTouch())
		{
			Vector2 pos = CTouchInputControl.GetOneTouchPos();

			if (PointOnRect(pos))
			{
				Vector2 delta = CTouchInputControl.GetTouchDelta();
				{
					float tFactor = delta.x / Screen.width;

					if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
					{
						if (!_touchedLastFrame)
						{
							_onHandle.Invoke();
						}

						_touchedLastFrame = true;

						normalizedPosition += tFactor;

						_adjusting = false;
					}
				}

			}
		}

		else if(_adjusting)
		{
			// Snap animation. It interpolates linearly from _fromPos to _targetPos over
			// adjustTime, then reports the selected item.
			if(_time < adjustTime)
			{
				normalizedPosition = Mathf.Lerp(_fromPos, _targetPos, _time / adjustTime);
			}
			else
			{
				normalizedPosition = _targetPos;
				_adjusting = false;

				_onSelect.Invoke(selected);
				return;
			}

			_time += Time.deltaTime;
		}

		else if(_touchedLastFrame)
		{
			_onStopHandle.Invoke();

			Adjust();

			_touchedLastFrame = false;
		}

		// Wraps the position back into 0..1, so turning past either end continues around the ring.
		ClampNormalizedPosition();
	}


	private bool PointOnRect(Vector2 aPoint)
    {
        foreach(RectTransform tRectTransform in _obstructions)
        {
            if(RectTransformUtility.RectangleContainsScreenPoint(tRectTransform, aPoint, _canvas.worldCamera))
            {
                return false;
            }
        }

        return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, aPoint, _canvas.worldCamera);
    }

    private void Adjust()
	{
		// Item i rests at 1 - i/n. When the target is more than half a turn away, it is shifted by
		// one turn so the ring takes the short way. With 4 items, a snap from 0.9 to item 3 (0.25)
		// aims at 1.25, and the wrap then brings it to 0.25.
		_targetPos = 1 - ((1f / _items.Length) * selected);
		_fromPos = normalizedPosition;
		if(Mathf.Abs(_targetPos - _fromPos) > 0.5f)
		{
			if(_targetPos < _fromPos)
			{
				_targetPos += 1;
			}
			else
			{
				_targetPos -= 1;
			}
		}
		
		_adjusting = true;
		_time = 0;
	}

	/// <summary>
	/// Wraps into 0..aMax-1 by adding or subtracting aMax until in range. For example, Clamp(-1, 4)
	/// is 3.
	/// </summary>
	private int Clamp(int aVal, int aMax)
	{
		if(aVal < 0)
		{
			aVal += aMax;
		}
		else if(aVal >= aMax)
		{
			aVal -= aMax;
		}

		if(aVal < 0 || aVal >= aMax)
		{
			return Clamp(aVal, aMax);
		}

		return aVal;
	}

	/// <summary>
	/// Float variant. The range is inclusive of aMax, so 1 stays 1 rather than wrapping to 0.
	/// </summary>
	private float Clamp(float aVal, float aMax)
	{
		if(aVal < 0)
		{
			aVal += aMax;
		}
		else if(aVal > aMax)
		{
			aVal -= aMax;
		}

		if(aVal < 0 || aVal > aMax)
		{
			return Clamp(aVal, aMax);
		}
		
		return aVal;
	}

	private void ClampNormalizedPosition()
	{
		normalizedPosition = Clamp(normalizedPosition, 1);
	}

	private float GetRadio()
	{
		// Scales half the rect width plus radioMod by the camera's orthographic size per screen
		// pixel and the canvas scale factor. Recomputed when autoRadio is set and the transform
		// has changed.
		return (_canvas.worldCamera.orthographicSize / Screen.height * _canvas.scaleFactor * (rectTransform.rect.width*0.5f + radioMod));
	}

	private void CheckItems()
	{
		if(_items == null)
		{
			GetItems();
		}
		else
		{
			int tChildCount = 0;
			for(int i = 0; i < transform.childCount; i++)
			{
				if(transform.GetChild(i).gameObject.activeSelf)
				{
					tChildCount++;
				}
			}

			if(tChildCount != _items.Length)
			{
				GetItems();
			}
		}
	}

	public void RefreshItems()
	{
		GetItems();
	}


	private void OnDrawGizmosSelected()
	{
		if(_items == null)
		{
			return;
		}

		GUI.color = Color.red;
		for(int i = 0; i < _items.Length; i++)
		{
			RectTransform tItem = _items[i];

			if(tItem != null && tItem.gameObject != null)
			{
				CGizmos.Label(tItem.position, i.ToString());
			}
		}
	}

	#region Setters

	/// <summary>
	/// Instant selection jumps straight to the item's resting position. Otherwise the selection
	/// animates through Adjust.
	/// </summary>
	public void Select(int aIndex, bool aInstant = false)
	{
		selected = aIndex;
		if(aInstant)
        {
            normalizedPosition = 1 - ((1f / _items.Length) * selected);
        }
		else
        {
            Adjust();
        }
    }

	/// <summary>
	/// selected may run outside 0..n-1 here. Adjust's formula still gives a target on the ring, and
	/// LocateItems recomputes selected from the position.
	/// </summary>
	public void SelectNext()
	{
		selected++;
		Adjust();
	}

	public void SelectPrevious()
	{
		selected--;
		Adjust();
	}

	public void AddObstruction(RectTransform aTransform)
	{
		_obstructions.Add(aTransform);
	}

	public void SetInteractible(bool aValue)
	{
		interactible = aValue;
	}
	#endregion

	[Serializable]
	public class IntEvent : UnityEvent<int> { }
}
