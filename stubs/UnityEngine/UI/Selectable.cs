// Stand-in for Unity's UnityEngine.UI.Selectable and ColorBlock: interactable, selection, and the color-tint state transition.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;
		[SerializeField] private Transition m_Transition = Transition.ColorTint;
		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		private bool m_PointerInside;
		private bool m_PointerDown;

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
				{
					return;
				}
				// Turning this off keeps the selection here; Unity clears it when this object is
				// the one selected.
				m_Interactable = value;
				DoStateTransition(currentSelectionState, false);
			}
		}

		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}

		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		public Transition transition
		{
			get { return m_Transition; }
			set { m_Transition = value; }
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; }
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable())
				{
					return SelectionState.Disabled;
				}
				if (m_PointerDown)
				{
					return SelectionState.Pressed;
				}
				if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
				{
					return SelectionState.Selected;
				}
				return m_PointerInside ? SelectionState.Highlighted : SelectionState.Normal;
			}
		}

		/// <summary>
		/// Only the flag counts here; Unity also returns false under a CanvasGroup that blocks
		/// interaction.
		/// </summary>
		public virtual bool IsInteractable()
		{
			return m_Interactable;
		}

		public virtual void Select()
		{
			if (EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
		}

		protected virtual void OnEnable()
		{
			DoStateTransition(currentSelectionState, true);
		}

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			// Only ColorTint acts in this stub; in Unity, SpriteSwap and Animation transitions
			// also change the look.
			if (!gameObject.activeInHierarchy || m_Transition != Transition.ColorTint || m_TargetGraphic == null)
			{
				return;
			}
			Color tColor =
				state == SelectionState.Highlighted ? m_Colors.highlightedColor :
				state == SelectionState.Pressed ? m_Colors.pressedColor :
				state == SelectionState.Selected ? m_Colors.selectedColor :
				state == SelectionState.Disabled ? m_Colors.disabledColor : m_Colors.normalColor;
			m_TargetGraphic.CrossFadeColor(tColor * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
		}

		/// <summary>
		/// Any mouse button counts here and in OnPointerUp; Unity ignores all but the left one.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			m_PointerDown = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			m_PointerDown = false;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			m_PointerInside = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			m_PointerInside = false;
			DoStateTransition(currentSelectionState, false);
		}
	}

	[System.Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color selectedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c = new ColorBlock();
				c.normalColor = new Color(1f, 1f, 1f, 1f);
				c.highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f);
				c.pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f);
				c.selectedColor = c.highlightedColor;
				c.disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5f);
				c.colorMultiplier = 1f;
				c.fadeDuration = 0.1f;
				return c;
			}
		}
	}
}
