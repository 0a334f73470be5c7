// Stand-in for TextMesh Pro's TMP_Dropdown: src/ only shows and hides it.
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Dropdown : Selectable
	{
	}
}
