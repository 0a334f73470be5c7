using System;
using UnityEngine;
using MigraDoc.DocumentObjectModel;

using Font = MigraDoc.DocumentObjectModel.Font;
using Color = MigraDoc.DocumentObjectModel.Color;
using MigraDoc.DocumentObjectModel.Shapes;
using HtmlAgilityPack;
using MigraDoc.Rendering;
using System.IO;
using PdfSharp.Drawing;

public class PDFCreator
{
    private const double PAGE_WIDTH = 595;
    private const double PAGE_HEIGHT = 842;

    private const double MARGIN = 20;
    private const double PAR_MARGIN = 20;

    private const int BASE_FONT = 16;
    private const int TITLE_FONT = 30;

    private const string SANS_FONT = "sans";
    private const string SERIF_FONT = "serif";
    private const string DYSLEXIC_FONT = "dyslexic";

#if UNITY_STANDALONE_OSX || UNITY_STANDALONE_WIN
    private const string SANS_FAMILY = "Arial";
    private const string SERIF_FAMILY = "Times new roman";
    private const string DYSLEXIC_FAMILY = "Times new roman";
#else
    private const string SANS_FAMILY = "Arial";
    private const string SERIF_FAMILY = "Times new roman";
    private const string DYSLEXIC_FAMILY = "Times new roman";
#endif

    private Document _doc;
    private Section _curPage;
    private ParagraphFormat _titleFormat;
    private ParagraphFormat _paragraphFormat;

    private string _fontFamily;

    public int ElementsInPage
    {
        get; private set;
    }

    public PDFCreator(string aTitle, string aAuthor)
    {
        
        _doc = new Document();
        _curPage = _doc.AddSection();
        _curPage.PageSetup.PageWidth = PAGE_WIDTH;
        _curPage.PageSetup.PageHeight = PAGE_HEIGHT;
        _curPage.PageSetup.MirrorMargins = true;
        _curPage.PageSetup.BottomMargin = MARGIN;
        _curPage.PageSetup.LeftMargin = MARGIN;
        _curPage.PageSetup.RightMargin = MARGIN;
        _curPage.PageSetup.TopMargin = MARGIN;
        ElementsInPage = 0;
      
        _fontFamily = SERIF_FAMILY;

        if (SaveData.Inst.font == SANS_FONT)
        {
            _fontFamily = SANS_FAMILY;
        }
        else if (SaveData.Inst.font == SERIF_FONT)
            _fontFamily = SERIF_FAMILY;
        else if (SaveData.Inst.font == DYSLEXIC_FONT)
            _fontFamily = DYSLEXIC_FAMILY;

        var titleFont = new Font(_fontFamily);
        titleFont.Bold = true;
        titleFont.Color = new Color( 255, 0x3b, 0xac, 0xff);
        titleFont.Size = TITLE_FONT + SaveData.Inst.fontSizeMod;

        _titleFormat = new ParagraphFormat
        {
            Font = titleFont,
            SpaceAfter = PAR_MARGIN
        };

        _paragraphFormat = new ParagraphFormat
        {
            Font = GetParagraphFont(false, false),
            FirstLineIndent = 5,
            SpaceAfter = PAR_MARGIN
        };

    }

    private Font GetParagraphFont(bool aBold, bool aItalic)
    {
        var font = new Font(_fontFamily);
        font.Bold = aBold;
        font.Italic = aItalic;
        font.Color = new Color(255, 0, 0, 0);
        font.Size = BASE_FONT + SaveData.Inst.fontSizeMod;
        return font;
    }

    public void NewPage()
    {
        _curPage.AddPageBreak();
        ElementsInPage = 0;
    }

    public void AddText(string aText, ParagraphFormat aFormat)
    {
        if (aText == null || aText.Trim() == "")
            return;

        var paragraph = _curPage.AddParagraph();
        paragraph.Format = aFormat.Clone();

        HtmlDocument doc = new HtmlDocument();
        doc.LoadHtml(aText);

        var textNodes = doc.DocumentNode.SelectNodes("./text()[normalize-space()]");
        if (textNodes != null)
        {
            foreach (HtmlNode node in textNodes)
            {
                HtmlNode p = doc.CreateElement("p");
                p.AppendChild(doc.CreateTextNode(node.InnerText));
                node.ParentNode.ReplaceChild(p, node);
            }
        }

        foreach (HtmlNode node in doc.DocumentNode.ChildNodes)
        {
            TextFormat tf = 0;
            if (node.Name == "b")
            {
                tf |= TextFormat.Bold;
            }else
            if (node.Name == "i")
            {
                tf |= TextFormat.Italic;
            }
            paragraph.AddFormattedText(node.InnerText, tf);
        }
        

        ElementsInPage++;
    }

    public void AddTitle(string aText)
    {
        AddText(aText, _titleFormat);
    }

    public void AddParagraph(string aText)
    {
        AddText(aText, _paragraphFormat);
    }

    public void AddImage(string aURL, bool isInStreamingAssets = false)
    {

        string archive;

        if (!isInStreamingAssets)
        {
            archive = Application.persistentDataPath;
        }
        else
        {
           archive = Application.streamingAssetsPath;
        }

        string imagePath;
        int pWidth, pHeight;

        try
        {
            imagePath = archive + "/assets/" + aURL;

            using (XImage img = XImage.FromFile(imagePath))
            {
                pWidth = img.PixelWidth;
                pHeight = img.PixelHeight;
            }
        }catch (FileNotFoundException e) { 
            Debug.Log("1° try - No se encontró imagen: " + e);
                try
                {
                    imagePath =archive + "/" + aURL;
                    using (XImage img = XImage.FromFile(imagePath))
                    {
                        pWidth = img.PixelWidth;
                        pHeight = img.PixelHeight;
                    }
                }
                catch (FileNotFoundException ev)
                {
                    Debug.Log("2° try - No se encontró imagen: " + ev);

                    imagePath = Application.streamingAssetsPath + "/Default/missing.jpg";
                    using (XImage img = XImage.FromFile(imagePath))
                    {
                        pWidth = img.PixelWidth;
                        pHeight = img.PixelHeight;
                    }
                }

        }

        var paragraph = _curPage.AddParagraph();
        paragraph.Format = _paragraphFormat.Clone();
        paragraph.Format.Alignment = ParagraphAlignment.Center;

        var image = paragraph.AddImage(imagePath);
        image.LockAspectRatio = true;

        if (pWidth > 555 && pWidth * 802 >= pHeight * 555)//ancho supera el limite de la hoja en mayor proporcion que el largo
        {
            image.Width = 555;


        }
        else if (pHeight > 802)//largo supera limites de la hoja
        {
            image.Height = 802;


        }

        ElementsInPage++;

    }

    

    public bool CurrentPageIsEmpty()
    {
        return ElementsInPage == 0;
    }

    public void CreatePDF(string aFilename)
    {
        var pdfRenderer = new PdfDocumentRenderer();
        pdfRenderer.Document = _doc.Clone();
        pdfRenderer.RenderDocument();
        pdfRenderer.PdfDocument.Save(aFilename);
    }
}
