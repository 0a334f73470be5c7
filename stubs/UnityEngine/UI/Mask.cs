// Stand-in for Unity's UnityEngine.UI.Mask: only switched on and off (no rendering).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Mask : UIBehaviour
	{
	}
}
