/*
 * Shows a two-choice dialog in the Content/OptionPopUp layout, with a header, a body, a label for
 * each of the positive and negative buttons and an optional close button. UIPopUpComponents closes
 * it with PositiveButton, NegativeButton or CloseButton, and listeners read that trigger from
 * OnPopUpClose.
 */
using UnityEngine;
using TMPro;

public class OptionsPopUp : UIPopUp
{

    public string header;
    public string body;
    public string optionPositive;
    public string optionNegative;
    public bool buttonCloseActive;

    public override Vector2 Size
    {
        get
        {
            return new Vector2(395.5f, 256);
        }
    }

    /// <summary>
    /// The negative label comes before the positive one in the parameter list, the reverse of the
    /// field order.
    /// </summary>
    public OptionsPopUp(string header, string body, string optionNegative, string optionPositive, bool buttonCloseActive)
    {
        this.header = header;
        this.body = body;
        this.optionPositive = optionPositive;
        this.optionNegative = optionNegative;
        this.buttonCloseActive = buttonCloseActive;
    }

    public override void UpdateContent()
    {
        target.popUpContainer.sizeDelta = Size;
        Transform tPopUp = target.popUpContainer.transform.Find("Content/OptionPopUp");
        tPopUp.gameObject.SetActive(true);
        tPopUp.transform.Find("Container/TMPHeader").GetComponent<TextMeshProUGUI>().text = header;
        tPopUp.transform.Find("Container/TMPBody").GetComponent<TextMeshProUGUI>().text = body;
        tPopUp.transform.Find("ContainerButtons/ButtonPositive/TMPText").GetComponent<TextMeshProUGUI>().text = optionPositive;
        tPopUp.transform.Find("ContainerButtons/ButtonNegative/TMPText").GetComponent<TextMeshProUGUI>().text = optionNegative;
        // With buttonCloseActive false the close button is hidden, leaving only the two options to
        // dismiss the dialog.
        tPopUp.transform.Find("ButtonClose").gameObject.SetActive(buttonCloseActive);
    }

    protected override void AfterClosing()
    {
        target.popUpContainer.transform.Find("Content/OptionPopUp").gameObject.SetActive(false);
    }
}
