// Stand-in for Unity's UnityEngine.UI.LayoutElement and ILayoutElement: preferred and flexible sizes (-1: not set).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		float preferredWidth { get; }
		float preferredHeight { get; }
	}

	public class LayoutElement : UIBehaviour, ILayoutElement
	{
		[SerializeField] private float m_PreferredWidth = -1f;
		[SerializeField] private float m_PreferredHeight = -1f;
		public float flexibleWidth = -1f;
		public float flexibleHeight = -1f;

		public float preferredWidth
		{
			get { return m_PreferredWidth; }
			// Only stores the value; Unity's setter also marks the layout for rebuild.
			set { m_PreferredWidth = value; }
		}

		public float preferredHeight
		{
			get { return m_PreferredHeight; }
			set { m_PreferredHeight = value; }
		}
	}
}
