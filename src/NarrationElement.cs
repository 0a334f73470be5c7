/*
 * Loads the audio clip named by a node's clip attribute into the serialized AudioSource, and
 * GetClip hands that clip out. DoneLoading is set only in the load callback, so a node without a
 * clip leaves it untouched here.
 */
using UnityEngine;
using HtmlAgilityPack;

public class NarrationElement : TextElement
{
    const string CLIP = "clip";

    [SerializeField]
    AudioSource audiosource;
    protected override void Start()
    {
        base.Start();
    }

    public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter)
    {
        _interpreter = aInterpreter;
        var tAttrib = aNode.Attributes[CLIP];
        if (tAttrib != null)
        {
            string tClip = "";
            if (tAttrib != null)
            {
                tClip = tAttrib.Value;
            }

            if (!string.IsNullOrEmpty(tClip))
            {
                StartCoroutine(GlobalValues.GetAudioRoutine(tClip, (AudioClip aAudioClip) =>
                {
                    // Errors from the assignment are swallowed so loading is still marked done.
                    try
                    {
                        audiosource.clip = aAudioClip;
                    }
                    catch
                    {

                    }
                    DoneLoading = true;
                }));
            }
        }

    }

    public AudioClip GetClip()
    {
        return audiosource.clip;
    }
}
