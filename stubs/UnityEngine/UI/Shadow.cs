// Stand-in for Unity's UnityEngine.UI.Shadow: its effect color (no rendering).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Shadow : UIBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
	}
}
