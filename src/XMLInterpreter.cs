/*
 * Turns an HTML-like string into Unity UI elements. ReadText parses the string and rewrites it
 * into TextMesh Pro rich text: em and strong become i and b, span tags are removed with their
 * contents kept, links and font colors become link and color tags, and nested images are hoisted
 * to the top level. It then walks the tree and instantiates one prefab for each node whose tag
 * XMLTagData maps. GetText runs the same rewrite but returns plain text. ReadText must run before
 * DoneLoading, Elements or SendMsg are used, because it creates the element list.
 */
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using UnityEngine;

public class XMLInterpreter : MonoBehaviour
{
    [SerializeField]
    private XMLTagData _xmlData;

    private Transform _root;
    public Transform Root => _root;

    private List<TextElement> _elements;
    public List<TextElement> Elements => _elements;

    private TemplateBase _page;
    public TemplateBase Page => _page;

    public bool DoneLoading
    {
        get
        {
            // True only when every created element reports loaded; an empty list counts as loaded.
            for (int i = 0; i < _elements.Count; i++)
            {
                if (!_elements[i].DoneLoading)
                    return false;
            }

            return true;
        }
    }

    private static readonly string[] REMOVE = { "span" };

    /// <summary>
    /// TAGS and REPLACE are paired by index, so em becomes i and strong becomes b.
    /// </summary>
    private static readonly string[] TAGS = { "em", "strong" };

    private static readonly string[] REPLACE = { "i", "b" };

    private void ProcessNode(HtmlNode aNode)
    {
        // A node whose tag has a prefab becomes one element, and the whole node goes to that
        // element through SetText rather than being walked here. A node with no prefab only acts
        // as a container, and its children are searched recursively.
        GameObject element = _xmlData.GetTagPref(aNode.Name);

        if (element != null)
        {
            Transform part = Instantiate(element, _root).transform;
            part.localScale = Vector3.one;
            part.localRotation = Quaternion.identity;

            TextElement text = part.GetComponent<TextElement>();
            text.SetText(aNode, this);

            if (text.ActivateOnShow)
                _page.ActivateOnShow(text.transform as RectTransform);

            if (_page is BasicContent)
                text.SetContainer(_page as BasicContent);

            _elements.Add(text);
        }
        else
        {
            if (!aNode.HasChildNodes)
                return;

            for (int i = 0; i < aNode.ChildNodes.Count; i++)
                ProcessNode(aNode.ChildNodes[i]);
        }
    }

    public void ReadText(string aText, Transform aRoot, TemplateBase aPage)
    {
        _root = aRoot;

        HtmlDocument doc = new HtmlDocument();
        // Entities are decoded before parsing, so encoded markup in the text is parsed as real
        // tags.
        doc.LoadHtml(HtmlEntity.DeEntitize(aText));

        // Order matters: tags are renamed and spans removed before links and colors are flattened
        // into text nodes. After flattening, their markup is plain text and can no longer be
        // selected.
        for (int i = 0; i < TAGS.Length; i++)
            ReplaceTag(ref doc, TAGS[i], REPLACE[i]);

        for (int i = 0; i < REMOVE.Length; i++)
            RemoveTag(ref doc, REMOVE[i]);

        ReplaceLinks(ref doc);
        ReplaceColors(ref doc);
        StripImages(ref doc);

        // A new list is made on each call, so elements from an earlier call leave the list but are
        // not destroyed here.
        _elements = new List<TextElement>();
        _page = aPage;
        ProcessNode(doc.DocumentNode);
    }

    public string GetText(string aText)
    {
        HtmlDocument doc = new HtmlDocument();
        doc.LoadHtml(HtmlEntity.DeEntitize(aText));

        for (int i = 0; i < TAGS.Length; i++)
            ReplaceTag(ref doc, TAGS[i], REPLACE[i]);

        for (int i = 0; i < REMOVE.Length; i++)
            RemoveTag(ref doc, REMOVE[i]);

        ReplaceLinks(ref doc);
        ReplaceColors(ref doc);
        StripImages(ref doc);

        // InnerText strips the remaining HTML tags, while the generated link and color tags stay
        // because they now live inside text nodes.
        return doc.DocumentNode.InnerText;
    }

    public void SendMsg(string aMsg)
    {
        // DontRequireReceiver lets elements without a matching method ignore the message instead
        // of logging an error.
        for (int i = 0; i < _elements.Count; i++)
            _elements[i].SendMessage(aMsg, SendMessageOptions.DontRequireReceiver);
    }

    public static void ReplaceLinks(ref HtmlDocument aDoc)
    {
        HtmlNodeCollection all = aDoc.DocumentNode.SelectNodes("//a");

        if (all == null)
            return;

        foreach (HtmlNode node in all)
        {
            // Each anchor becomes one text node, e.g. <a href="x">Go</a> becomes
            // <color=#1B73D9><link="x">Go</link></color>. Without an href, only
            // <color=#1B73D9></color> remains.
            string color = "<color=#1B73D9>";
            if (node.Attributes["href"] != null)
                color += "<link=\"" + node.Attributes["href"].Value + "\">" + node.InnerHtml + "</link>";
            color += "</color>";

            HtmlTextNode newNode = aDoc.CreateTextNode(color);
            node.ParentNode.ReplaceChild(newNode, node);
        }
    }

    public static void StripImages(ref HtmlDocument aDoc)
    {
        List<HtmlNode> imageParents = new List<HtmlNode>();

        HtmlNodeCollection all = aDoc.DocumentNode.SelectNodes("//img");

        if (all == null)
            return;

        foreach (HtmlNode node in all)
        {
            // Top-level images are left alone. A nested image is moved in front of its outermost
            // ancestor, so ProcessNode reaches it at the top level.
            if (node.ParentNode != aDoc.DocumentNode && node.ParentNode != null)
            {
                HtmlNode top = GetTopParent(node);
                HtmlNode parent = node.ParentNode;
                aDoc.DocumentNode.InsertBefore(node, top);
                parent.RemoveChild(node);

                if (!imageParents.Contains(top))
                    imageParents.Add(top);
            }
        }
    }

    /// <summary>
    /// Climbs to the ancestor directly under the document root: an img inside a p inside a div
    /// yields the div. Returns null when the node is already top-level or has no parent.
    /// </summary>
    private static HtmlNode GetTopParent(HtmlNode aNode)
    {
        HtmlNode tempNode = aNode.ParentNode;

        if (tempNode == aNode.OwnerDocument.DocumentNode || tempNode == null)
            return null;

        while (true)
        {
            if (tempNode.ParentNode == aNode.OwnerDocument.DocumentNode || tempNode.ParentNode == null)
                return tempNode;
            
            tempNode = tempNode.ParentNode;
        }
    }

    /// <summary>
    /// String overload: it parses without decoding entities and returns the inner HTML with anchors
    /// rewritten.
    /// </summary>
    public static string ReplaceLinks(string aText)
    {
        HtmlDocument doc = new HtmlDocument();
        doc.LoadHtml(aText);

        ReplaceLinks(ref doc);

        return doc.DocumentNode.InnerHtml;
    }

    public static void ReplaceColors(ref HtmlDocument aDoc)
    {
        HtmlNodeCollection all = aDoc.DocumentNode.SelectNodes("//font");

        if (all == null)
            return;

        // the inner ones first, so an outer one takes their colors as text
        foreach (HtmlNode node in all.Reverse())
        {
            HtmlAttribute colorAttribute = node.Attributes["color"];
            // Font tags without a color attribute stay as they are.
            if (colorAttribute != null)
            {
                // The color value is copied unchanged, e.g. color="red" gives
                // <color=red>…</color>.
                HtmlTextNode newNode = aDoc.CreateTextNode("<color=" + colorAttribute.Value + ">" + node.InnerHtml + "</color>");
                node.ParentNode.ReplaceChild(newNode, node);
            }
        }
    }

    public static void ReplaceTag(ref HtmlDocument aDoc, string aTag, string aReplace)
    {
        // aTag is placed into an XPath, so it must be a plain tag name.
        HtmlNodeCollection all = aDoc.DocumentNode.SelectNodes("//" + aTag);

        if (all == null)
            return;

        foreach (HtmlNode node in all)
        {
            // Renaming in place keeps the node's attributes and children.
            node.Name = aReplace;
        }
    }

    public static void RemoveTag(ref HtmlDocument aDoc, string aTag)
    {
        HtmlNodeCollection all = aDoc.DocumentNode.SelectNodes("//" + aTag);

        if (all == null)
            return;

        foreach (HtmlNode node in all)
        {
            // Passing true keeps the removed tag's children in its place, so <span>hi</span>
            // leaves hi.
            node.ParentNode.RemoveChild(node, true);
        }
    }
}
