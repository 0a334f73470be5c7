// Stand-in for TextMesh Pro's TMP_TextUtilities: finds the link under a screen point (screen = the text's world space).
using UnityEngine;

namespace TMPro
{
	public static class TMP_TextUtilities
	{
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			TMP_TextInfo info = text.textInfo;
			for (int i = 0; i < info.linkCount; i++)
			{
				TMP_LinkInfo link = info.linkInfo[i];
				for (int c = link.linkTextfirstCharacterIndex; c < link.linkTextfirstCharacterIndex + link.linkTextLength; c++)
				{
					Vector3 a = text.transform.TransformPoint(info.characterInfo[c].bottomLeft);
					Vector3 b = text.transform.TransformPoint(info.characterInfo[c].topRight);
					if (position.x >= Mathf.Min(a.x, b.x) && position.x <= Mathf.Max(a.x, b.x) && position.y >= Mathf.Min(a.y, b.y) && position.y <= Mathf.Max(a.y, b.y))
					{
						return i;
					}
				}
			}
			return -1;
		}
	}
}
