// Stand-in for TextMesh Pro's TMP_CharacterInfo: one laid-out character, corners in the text's local space.
using UnityEngine;

namespace TMPro
{
	public struct TMP_CharacterInfo
	{
		public char character;
		public int index;
		public int lineNumber;
		public bool isVisible;
		public Vector3 bottomLeft;
		public Vector3 topLeft;
		public Vector3 topRight;
		public Vector3 bottomRight;
	}
}
