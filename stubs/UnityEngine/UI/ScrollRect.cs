// Stand-in for Unity's UnityEngine.UI.ScrollRect: dragging moves the content, inertia carries it on, both kept inside the
// content's bounds (movement Clamped, no elasticity); normalized positions read and move it; onValueChanged fires when it moves.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[System.Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		/// <summary>
		/// Kept but never updated or read here; Unity's ScrollRect keeps its scrollbars in step
		/// with the content and listens to them.
		/// </summary>
		public Scrollbar horizontalScrollbar;
		public Scrollbar verticalScrollbar;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		private Vector2 m_Velocity;
		private bool m_Dragging;
		private Vector2 m_LastPosition;

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		protected RectTransform viewRect
		{
			get { return viewport != null ? viewport : (RectTransform)transform; }
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				horizontalNormalizedPosition = value.x;
				verticalNormalizedPosition = value.y;
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalized(0); }
			set { SetNormalized(0, value); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalized(1); }
			set { SetNormalized(1, value); }
		}

		// The content's lower edge on an axis, in the view's local space (content is a direct child of the view).
		private float ContentMin(int aAxis)
		{
			return content.localPosition[aAxis] + content.rect.min[aAxis];
		}

		private float GetNormalized(int aAxis)
		{
			if (content == null)
			{
				return 0f;
			}
			float tViewMin = viewRect.rect.min[aAxis];
			float tHidden = content.rect.size[aAxis] - viewRect.rect.size[aAxis];
			if (tHidden <= 0f)
			{
				return tViewMin > ContentMin(aAxis) ? 1f : 0f;
			}
			return (tViewMin - ContentMin(aAxis)) / tHidden;
		}

		private void SetNormalized(int aAxis, float aValue)
		{
			if (content == null)
			{
				return;
			}
			float tHidden = content.rect.size[aAxis] - viewRect.rect.size[aAxis];
			float tDelta = viewRect.rect.min[aAxis] - aValue * tHidden - ContentMin(aAxis);
			if (Mathf.Abs(tDelta) < 0.01f)
			{
				return;
			}
			Vector2 tPosition = content.anchoredPosition;
			tPosition[aAxis] += tDelta;
			content.anchoredPosition = tPosition;
			Moved();
		}

		private void Moved()
		{
			m_LastPosition = content.anchoredPosition;
			onValueChanged.Invoke(normalizedPosition);
		}

		private void MoveContent(Vector2 aDelta)
		{
			if (!horizontal)
			{
				aDelta.x = 0f;
			}
			if (!vertical)
			{
				aDelta.y = 0f;
			}
			content.anchoredPosition += aDelta;
			for (int tAxis = 0; tAxis < 2; tAxis++)
			{
				float tNormalized = GetNormalized(tAxis);
				if (content.rect.size[tAxis] <= viewRect.rect.size[tAxis])
				{
					Vector2 tPosition = content.anchoredPosition;
					tPosition[tAxis] -= aDelta[tAxis];
					content.anchoredPosition = tPosition;
				}
				else if (tNormalized < 0f || tNormalized > 1f)
				{
					SetNormalized(tAxis, Mathf.Clamp01(tNormalized));
					m_Velocity[tAxis] = 0f;
				}
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			// Starts on any pointer button here, while Unity's ScrollRect begins a drag only for
			// the left button.
			if (!IsActive() || content == null)
			{
				return;
			}
			m_Velocity = Vector2.zero;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || !IsActive() || content == null)
			{
				return;
			}
			// Moves by the raw screen delta, unlike Unity, which converts the pointer into the
			// view's local space, so drags differ when the canvas is scaled.
			MoveContent(eventData.delta);
			if (Time.unscaledDeltaTime > 0f)
			{
				m_Velocity = eventData.delta / Time.unscaledDeltaTime;
			}
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			m_Dragging = false;
		}

		protected virtual void LateUpdate()
		{
			if (content == null)
			{
				return;
			}
			float tDeltaTime = Time.unscaledDeltaTime;
			if (!m_Dragging && m_Velocity != Vector2.zero)
			{
				if (inertia)
				{
					m_Velocity *= Mathf.Pow(decelerationRate, tDeltaTime);
					if (m_Velocity.magnitude < 1f)
					{
						m_Velocity = Vector2.zero;
					}
					MoveContent(m_Velocity * tDeltaTime);
				}
				else
				{
					m_Velocity = Vector2.zero;
				}
			}
			if (content.anchoredPosition != m_LastPosition)
			{
				Moved();
			}
		}
	}
}
