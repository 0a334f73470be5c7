/*
 * Shows a credits dialog by reusing the info dialog's header-and-body layout under
 * Content/InfoPopUp, in a taller 283 by 365 container; AfterClosing hides that layout again.
 */
using UnityEngine;
using TMPro;

public class CreditsPopUp : UIPopUp
{

    public string header;
    public string body;

    public override Vector2 Size
    {
        get
        {
            return new Vector2(283, 365);
        }
    }

    public CreditsPopUp(string header, string body)
    {
        this.header = header;
        this.body = body;
    }

    public override void UpdateContent()
    {
        // The size is written before the layout is shown, since the container is shared with every
        // other dialog.
        target.popUpContainer.sizeDelta = Size;
        Transform tPopUp = target.popUpContainer.transform.Find("Content/InfoPopUp");
        tPopUp.gameObject.SetActive(true);
        tPopUp.transform.Find("Container/TMPHeader").GetComponent<TextMeshProUGUI>().text = header;
        tPopUp.transform.Find("Container/TMPBody").GetComponent<TextMeshProUGUI>().text = body;
    }

    protected override void AfterClosing()
    {
        target.popUpContainer.transform.Find("Content/InfoPopUp").gameObject.SetActive(false);
    }
}
