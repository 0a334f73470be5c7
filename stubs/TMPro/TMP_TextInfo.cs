// Stand-in for TextMesh Pro's TMP_TextInfo: the characters and links of the last layout of a TMP_Text.
namespace TMPro
{
	public class TMP_TextInfo
	{
		public int linkCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
	}
}
