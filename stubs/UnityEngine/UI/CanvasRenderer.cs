// Stand-in for Unity's UnityEngine.CanvasRenderer: the color a Graphic is drawn with and its material.
using UnityEngine.UI;

namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		private Color m_Color = Color.white;

		public Color GetColor()
		{
			return m_Color;
		}

		public void SetColor(Color color)
		{
			m_Color = color;
		}

		public Material GetMaterial()
		{
			Graphic tGraphic = GetComponent<Graphic>();
			return tGraphic != null ? tGraphic.material : null;
		}
	}
}
