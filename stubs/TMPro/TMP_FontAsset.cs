// Stand-in for TextMesh Pro's TMP_FontAsset: a font asset reference (no glyphs).
using UnityEngine;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject
	{
	}
}
