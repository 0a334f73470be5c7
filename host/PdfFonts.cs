// Does the platform's part for PDFsharp, which takes its fonts from Windows or macOS: here every family that
// PDFCreator names resolves to the Segoe WP faces shipped inside PDFsharp's own package (italic simulated).
using PdfSharp.Fonts;
using PdfSharp.WPFonts;

public class PdfFonts : IFontResolver
{
	public static void Register()
	{
		if (GlobalFontSettings.FontResolver == null)
		{
			GlobalFontSettings.FontResolver = new PdfFonts();
		}
	}

	public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
	{
		return new FontResolverInfo(isBold ? "SegoeWP-Bold" : "SegoeWP", false, isItalic);
	}

	public byte[] GetFont(string faceName)
	{
		return faceName == "SegoeWP-Bold" ? FontDataHelper.SegoeWPBold : FontDataHelper.SegoeWP;
	}
}
