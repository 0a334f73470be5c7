/*
 * One button in the book's section list: it shows its section's name, styles itself as current or
 * inactive, and on click asks CBook.Inst to jump to that section, resuming a stopped paginator.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class CBookSectionButton : MonoBehaviour {

	[SerializeField]
	private TextMeshProUGUI _text;
	[SerializeField]
	private Image _image;

	[SerializeField]
	private FontData _currentProgressFont;
	[SerializeField]
	private FontData _disabledProgressFont;

	[SerializeField]
	private Sprite _activeSprite;
	[SerializeField]
	private Sprite _inactiveSprite;

	private int _section;
	
	public void SetSection(int aSection)
	{
		_section = aSection;
		string[] names = GlobalValues.currentUnit.section_names;
		// Default names are used when the unit has none, or too few to cover this index.
		if( names == null || names.Length <= _section )
			names = IndexPopup.GetDefaultSectionNames();
		_text.text = names[_section];
	}
	
	public void GoToSection()
	{
		Debug.Log("Clickea boton");
		CBook.Inst.GoToProgression(_section, false, true);
	}
	
    public void SetActive(bool aActive, bool aCurrent)
    {
		if( aCurrent ) {
			_currentProgressFont.Apply(_text);
		} else {
			_disabledProgressFont.Apply(_text);
		}
            

        _image.sprite = aActive ? _activeSprite : _inactiveSprite;
    }
}
