// Stand-in for TextMesh Pro's TMP_LinkInfo: a <link="id">text</link> span of a laid-out text.
namespace TMPro
{
	public struct TMP_LinkInfo
	{
		public int linkTextfirstCharacterIndex;
		public int linkTextLength;
		internal string id;
		internal string linkText;

		public string GetLinkID()
		{
			return id;
		}

		public string GetLinkText()
		{
			return linkText;
		}
	}
}
