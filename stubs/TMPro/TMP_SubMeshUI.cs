// Stand-in for TextMesh Pro's TMP_SubMeshUI: a child graphic holding a fallback font's part of a text.
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_SubMeshUI : MaskableGraphic
	{
		public TMP_FontAsset fontAsset;

		public void RefreshMaterial()
		{
			// No glyph meshes here: the font asset carries no material to take over.
		}
	}
}
