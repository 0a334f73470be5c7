// Stand-in for Unity's UnityEngine.UI.Text: the legacy text component's text and style settings; no rendering.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		public Font font;
		public FontStyle fontStyle;
		public int fontSize = 14;
		public float lineSpacing = 1f;
		public bool supportRichText = true;
		public TextAnchor alignment;
		public bool alignByGeometry;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize = 10;
		public int resizeTextMaxSize = 40;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
