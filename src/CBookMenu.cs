/*
 * The book's menu of a page's extra contents (teacher guide, deepen, curiosity...). It holds one
 * CBookMenuButton per content type; each page clears it, asks for the buttons of its contents
 * (which shows them) and sorts them. The menu's own button opens it and can be disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CBookMenu : MonoBehaviour
{
	[Serializable]
	public class TypeButton
	{
		public string type;
		public CBookMenuButton button;
	}

	public static CBookMenu Inst { get; private set; }

	//The buttons of the content types, in the order they are shown.
	[SerializeField] private TypeButton[] _buttons;
	//The button that opens the menu; hidden while the page has no contents.
	[SerializeField] private Button _menuButton;

	private void Awake()
	{
		Inst = this;
	}

	public void Clear()
	{
		foreach (TypeButton tEntry in _buttons)
		{
			tEntry.button.SetCallback(null);
			tEntry.button.gameObject.SetActive(false);
		}
	}

	// Shows and returns the button of a content type that opens a popup; null for other types or if the menu has none.
	public CBookMenuButton GetButton(string aType)
	{
		foreach (TypeButton tEntry in _buttons)
		{
			if (tEntry.type == aType && ListUtils.Contains(CCourse.POPUPS, aType))
			{
				tEntry.button.gameObject.SetActive(true);
				return tEntry.button;
			}
		}
		return null;
	}

	// Puts the shown buttons first, in the order of _buttons, and shows the menu only if any is shown.
	public void SortContent()
	{
		int tShown = 0;
		foreach (TypeButton tEntry in _buttons)
		{
			if (tEntry.button.gameObject.activeSelf)
				tEntry.button.transform.SetSiblingIndex(tShown++);
		}
		_menuButton.gameObject.SetActive(tShown > 0);
	}

	public void DisableMenuButton()
	{
		_menuButton.interactable = false;
	}

	public void EnableMenuButton()
	{
		_menuButton.interactable = true;
	}
}
