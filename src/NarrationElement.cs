/*
 * Loads the audio clip named by a node's clip attribute into the serialized AudioSource, and
 * GetClip hands that clip out. A node without a clip is done at once; otherwise DoneLoading is set
 * in the load callback.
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
        DoneLoading = string.IsNullOrEmpty(tAttrib?.Value);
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
