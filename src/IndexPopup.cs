/*
 * Fills and opens the popup that lists a unit's sections, and shares the default section names
 * with the Index singleton and the unit's data.
 */
using DoozyUI;
using TMPro;
using UnityEngine;

public class IndexPopup : MonoBehaviour
{
	[SerializeField] private static string[] _defaultSectionNames = new string[] { "Introducción", "Experimento", "Para pensar", "Actividades", "Desafíos" };

	[SerializeField] private UnitStars _stars;
	[SerializeField] private TextMeshProUGUI _unitNumText;
	[SerializeField] private TextMeshProUGUI _unitTitle;

	[SerializeField] private CSectionButton[] _buttons;

	private UIElement _uiElement;

	public static string[] GetDefaultSectionNames()
	{
		return _defaultSectionNames;
	}

	void Awake()
	{
		_uiElement = GetComponent<UIElement>();
        // Awake copies the static names into the Index singleton, so Index sees them once any
        // IndexPopup exists.
        Index.Inst._defaultSectionNames = _defaultSectionNames;
    }

    public void Show(int aUnit, CCourse.Unit aData, bool containsOnlyOneSection)
    {
        gameObject.SetActive(true);
        // The show animation is deferred through GlobalValues instead of running in this call.
        if(!containsOnlyOneSection)
            GlobalValues.ExecuteNextFrame(() => { _uiElement.Show(false); }, 1);

        aData.SetSectionNames(_defaultSectionNames);
        _unitNumText.text = UnitButton.GetUnitNumber(aUnit);
        _unitTitle.text = aData.title;
        _stars.Unit = aUnit;

        // A unit with a single section skips the popup and loads part 0 of the book directly.
        if (containsOnlyOneSection)
        {
            MainMenu.Inst.LoadBookAtPart(0);
        }
    }
}
