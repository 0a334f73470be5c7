/*
 * Shows a header-and-body message in the Content/InfoPopUp layout of the shared container, sized
 * 395.5 by 222.5; the layout stays active until AfterClosing runs at the end of the closing
 * animation.
 */
using UnityEngine;
using TMPro;

public class InfoPopUp : UIPopUp
{

    public string header;
    public string body;

    public override Vector2 Size
    {
        get
        {
            return new Vector2(395.5f, 222.5f);
        }
    }

    public InfoPopUp(string header, string body)
    {
        this.header = header;
        this.body = body;
    }

    public override void UpdateContent()
    {
        target.popUpContainer.sizeDelta = Size;
        Transform tPopUp = target.popUpContainer.transform.Find("Content/InfoPopUp");
        // The Find paths are relative to the layout, so its children must keep the
        // Container/TMPHeader and Container/TMPBody names.
        tPopUp.gameObject.SetActive(true);
        tPopUp.transform.Find("Container/TMPHeader").GetComponent<TextMeshProUGUI>().text = header;
        tPopUp.transform.Find("Container/TMPBody").GetComponent<TextMeshProUGUI>().text = body;
    }

    protected override void AfterClosing()
    {
        target.popUpContainer.transform.Find("Content/InfoPopUp").gameObject.SetActive(false);
    }
}
