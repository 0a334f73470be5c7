// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster: only switched on and off (raycasting is the host's part).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : UIBehaviour
	{
	}
}
