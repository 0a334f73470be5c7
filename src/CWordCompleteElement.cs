/*
 * Holds the word, title, description, clause, audio and extras read from a vocabulary node, and
 * hands them to the activity buttons' vocabulary popup when Show is called. Everything is read
 * synchronously, so loading is marked done immediately.
 */
using UnityEngine;
using HtmlAgilityPack;

public class CWordCompleteElement : TextElement {
    const string TITLE = "title";
    const string DESCRIPTION = "description";
    const string CLAUSE = "clause";
    const string AUDIO = "audio";
    const string EXTRA = "extra";

    Vocabulary.BaseData _data;

    public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter) {
        _data = new Vocabulary.BaseData();

        // The node's inner markup, not plain text, becomes the word shown.
        _data.Text = aNode.InnerHtml;

        HtmlAttribute tAttrib = aNode.Attributes[TITLE];
        if (tAttrib != null) {
            _data.Title = tAttrib.Value;
        }

        tAttrib = aNode.Attributes[DESCRIPTION];
        if (tAttrib != null) {
            _data.Description = tAttrib.Value;
        }

        tAttrib = aNode.Attributes[CLAUSE];
        if (tAttrib != null) {
            _data.Clause = tAttrib.Value;
        }

        tAttrib = aNode.Attributes[AUDIO];
        if (tAttrib != null) {
            _data.Audio = tAttrib.Value;
        }

        tAttrib = aNode.Attributes[EXTRA];
        if (tAttrib != null) {
            // Extras are split on commas without trimming, so spaces after commas stay in the
            // entries.
            string[] extras = tAttrib.Value.Split(',');
            for (int i = 0; i < extras.Length; i++) {
                _data.extra.Add(extras[i]);
            }
        }

        DoneLoading = true;
    }

    public void Show () {
        ActivityButtons.Inst.ShowVocabulary(_data);
    }
}
