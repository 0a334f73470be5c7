// Stand-in for Unity's UnityEngine.UI.Scrollbar: src/ only reaches its game object.
namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
	}
}
