// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: a colored element on a canvas; no rendering.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;
		private Coroutine m_Fade;

		public virtual Color color
		{
			get { return m_Color; }
			// Only stores the color; Unity also marks the graphic for redraw.
			set { m_Color = value; }
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public virtual Material material
		{
			// Null when none is set, unlike Unity, which then gives the default UI material.
			get { return m_Material; }
			set { m_Material = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public CanvasRenderer canvasRenderer
		{
			get { return GetComponent<CanvasRenderer>(); }
		}

		public virtual void SetNativeSize()
		{
		}

		// Fades the canvas renderer's color (not the color property), as Unity does.
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CanvasRenderer tRenderer = canvasRenderer;
			if (tRenderer == null)
			{
				return;
			}
			if (!useAlpha)
			{
				targetColor.a = tRenderer.GetColor().a;
			}
			if (m_Fade != null)
			{
				StopCoroutine(m_Fade);
				m_Fade = null;
			}
			if (duration <= 0f || !isActiveAndEnabled)
			{
				tRenderer.SetColor(targetColor);
				return;
			}
			m_Fade = StartCoroutine(Fade(tRenderer, targetColor, duration, ignoreTimeScale));
		}

		private IEnumerator Fade(CanvasRenderer aRenderer, Color aTarget, float aDuration, bool aIgnoreTimeScale)
		{
			Color tStart = aRenderer.GetColor();
			float tTime = 0f;
			while (tTime < aDuration)
			{
				tTime += aIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				aRenderer.SetColor(Color.Lerp(tStart, aTarget, tTime / aDuration));
				yield return null;
			}
			m_Fade = null;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
