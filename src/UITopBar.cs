/*
 * Drives the app's top navigation bar. Initialize wires the buttons and the search field once,
 * then a set of showing flags records which panel is open; every panel change asks
 * UIPanelController to switch panels and refreshes the button sprites and group-label colors.
 * Group data comes from the Session singleton: SetContent makes sure a group is selected, then
 * shows the controls for the user's role, the short selected-group name, and a dropdown of group
 * buttons cloned from a template. Picking a group updates the session, raises
 * onChangedSelectedGroup and closes the dropdown.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITopBar : MonoBehaviour
{
	/// <summary>
	/// Raised after the session holds the new group and the bar label is refreshed, so subscribers
	/// read the new selection.
	/// </summary>
	public event Action onChangedSelectedGroup;

	//Buttons
	public Button buttonHome;
	public Button buttonControlPanel;
	public Button buttonGroup;
	public Button buttonPlay;
	public Button buttonSettings;
	public Button buttonExit;
	public Button buttonIndex;

	//Search
	public TMP_InputField inputFieldSearch;
	/// <summary>
	/// Started when the search field gains text and cancelled when the field becomes empty again.
	/// </summary>
	public SearchMenu searchMenu;
	
	//PanelNotQuick 
	public GameObject userNameShowPanel;

	//Buttons groups menu
	public GameObject prefabMenuGroupsGroupButton;
	/// <summary>
	/// Dropdown container; group entries are clones of the template button, placed under the
	/// template's own parent.
	/// </summary>
	public GameObject menuGroups;
	public Image imgGroupsMenuButtonArrow;

	//Sprites
	public Sprite spriteButtonHomeActive;
	public Sprite spriteButtonControlPanelActive;
	public Sprite spriteButtonSettingsActive;
	public Sprite spriteButtonIndexActive;

	//Colors
	public Color colorButtonGroupActive;

	//Top bar state
	[Header("Top bar state")]
	[SerializeField] private bool showingGroupsMenu;
	/// <summary>
	/// Home, control panel, settings and index flags are set by the Show methods so that exactly
	/// one of them is true.
	/// </summary>
	[SerializeField] private bool showingHome;
	[SerializeField] private bool showingControlPanel;
	[SerializeField] private bool showingSettings;
	[SerializeField] private bool showingSearch;
	[SerializeField] private bool showingIndex;
	
	/// <summary>
	/// Idle sprites are captured in Initialize so UpdateButtonsStates can restore the look the
	/// scene started with.
	/// </summary>
	private Sprite spriteButtonHomeIdle;
	private Sprite spriteButtonControlPanelIdle;
	private Sprite spriteButtonSettingsIdle;
	private Sprite spriteButtonIndexIdle;

	/// <summary>
	/// Original color of the group button's name label; also used as the idle color for the second
	/// label and for unselected dropdown entries.
	/// </summary>
	private Color colorButtonGroupIdle;

	/// <summary>
	/// Null until the first UpdateMenuGroups call; after that it is cleared and refilled on every
	/// rebuild.
	/// </summary>
	private List<Button> menuGroupsGroupButtonInstances;

	/// <summary>
	/// Previous search text, used to detect the change from non-empty to empty.
	/// </summary>
	private string lastInputString;

	#region Methods

	/// <summary>
	/// Call once before any Show method; calling it again adds every listener again, so each click
	/// would run its handler twice.
	/// </summary>
	public void Initialize()
	{
		buttonGroup.onClick.AddListener(OnButtonGroupsMenu);
		buttonHome.onClick.AddListener(OnButtonHome);
		buttonControlPanel.onClick.AddListener(OnButtonControlPanel);
		buttonPlay.onClick.AddListener(OnButtonPlay);
		buttonSettings.onClick.AddListener(OnButtonSettings);
		buttonExit.onClick.AddListener(OnButtonExit);
		inputFieldSearch.onValueChanged.AddListener(OnInputSearchChange);
		buttonIndex.onClick.AddListener(OnButtonIndex);
		
		// The casts require each button's target graphic to be an Image; the sprites are read
		// before any state refresh overwrites them.
		spriteButtonHomeIdle = ((Image)buttonHome.targetGraphic).sprite;
		spriteButtonSettingsIdle = ((Image)buttonSettings.targetGraphic).sprite;
		spriteButtonControlPanelIdle = ((Image)buttonControlPanel.targetGraphic).sprite;
		spriteButtonIndexIdle = ((Image)buttonIndex.targetGraphic).sprite;
		// Read here, before ShowHome calls UpdateButtonsStates and recolors the label.
		colorButtonGroupIdle = buttonGroup.transform.Find("TMPGroupName").GetComponent<TextMeshProUGUI>().color;
		
		// Content is built before ShowHome, so the first button-state refresh sees the final
		// permissions and group list.
		SetContent();
		ShowHome();
	}

	public void SetContent()
	{	
		// Without a logged-in user the session is not read and the bar keeps its scene state.
		if (!Session.Instance.IsLoggedIn()) return;

		if (Session.Instance.GetSelectedGroup() == null)
		{
			Debug.LogWarning("BOKI WARNING: There is no selected group!. Setting default selected group.");
			// A selection must exist before UpdateUserPermissions, which reads the selected
			// group's Title for students, teachers and admins.
			Session.Instance.SetDefaultSelectedGroup();
		}

		UpdateUserPermissions();
		UpdateSelectedGroup();
		UpdateMenuGroups();

	}

	/// <summary>
	/// The dropdown is not rebuilt here; ShowGroupsMenu rebuilds it on every open, so the highlight
	/// catches up then.
	/// </summary>
	public void SwitchSelectedGroup(int id)
	{
		Session.Instance.SetSelectedGroup(id);
		UpdateSelectedGroup();

		onChangedSelectedGroup?.Invoke();
	}

	//Groups menu
	public void ShowGroupsMenu()
	{
		menuGroups.SetActive(true);
		// Rebuilt on each open so the highlighted entry matches the current session selection.
		UpdateMenuGroups();
		imgGroupsMenuButtonArrow.gameObject.SetActive(false);
		showingGroupsMenu = true;
		UpdateButtonsStates();
	}

	public void HideGroupsMenu()
	{

		menuGroups.SetActive(false);
		imgGroupsMenuButtonArrow.gameObject.SetActive(false);
		showingGroupsMenu = false;
		UpdateButtonsStates();
	}

	//Panels
	public void ShowHome()
	{
		// Each panel method follows the same steps: switch the panel, close an open groups menu,
		// then set the flags so only this panel's button looks active.
		UIPanelController.Instance.ShowPanel("Home");
		
		if(showingGroupsMenu)
			HideGroupsMenu();

		showingHome = true;
		showingSettings = false;
		showingControlPanel = false;
		showingIndex = false;

		UpdateButtonsStates();
	}

	public void ShowControlPanel()
	{
		UIPanelController.Instance.ShowPanel("ControlPanel");

		if (showingGroupsMenu)
			HideGroupsMenu();

		showingHome = false;
		showingSettings = false;
		showingControlPanel = true;
		showingIndex = false;

		UpdateButtonsStates();
	}

	public void HideControlPanel()
	{
		// Hiding a panel always returns to Home.
		ShowHome();
	}

	public void ShowSettings()
	{
		UIPanelController.Instance.ShowPanel("Settings");

		if (showingGroupsMenu)
			HideGroupsMenu();

		showingHome = false;
		showingSettings = true;
		showingControlPanel = false;
		showingIndex = false;

		UpdateButtonsStates();
	}

	public void HideSettings()
	{
		ShowHome();
	}

	public void ShowSearch()
	{
		UIPanelController.Instance.ShowPanel("Search");

		if (showingGroupsMenu)
			HideGroupsMenu();

		// Runs on every non-empty keystroke, because OnInputSearchChange calls ShowSearch each
		// time.
		searchMenu.StartSearchCourses();

		showingHome = false;
		showingSettings = false;
		showingControlPanel = false;
		showingSearch = true;
		showingIndex = false;

		UpdateButtonsStates();
	}

	public void ShowIndex()
	{
		// Unlike the other panel methods, this leaves an open groups menu open.
		UIPanelController.Instance.ShowPanel("Index");
		showingHome = false;
		showingSettings = false;
		showingControlPanel = false;
		showingIndex = true;

		UpdateButtonsStates();
	}

	public void HideSearch()
	{
		// The search is cancelled before switching back to Home.
		searchMenu.CancelSearchCourses();
		ShowHome();
	}

	//Buttons
	private void OnButtonGroupsMenu()
	{
		if (!showingGroupsMenu)
			ShowGroupsMenu();
		else
			HideGroupsMenu();
	}

	private void OnButtonIndex()
	{
		// A second click on Index does nothing; leaving Index takes another button.
		if (!showingIndex)
			ShowIndex();
	}

	private void OnButtonHome()
	{
		// Clicks on Home are ignored while Home is already shown.
		if (showingHome) return;

		ShowHome();
	}

	private void OnButtonControlPanel()
	{
		// Control panel and settings toggle: a second click returns to Home.
		if (showingControlPanel)
			HideControlPanel();
		else
			ShowControlPanel();
	}

	private void OnButtonPlay()
	{
		// OnLoadCardGameLoadingStarts is passed as the loader's callback, and that callback
		// switches to the game scene; the loader text is set right after Start.
		UILoader.Start(UILoaderComponents.PanelType.Fullscreen, UILoaderComponents.ContentType.Wheel, OnLoadCardGameLoadingStarts);
		UILoader.UpdateText("Cargando juego de cartas.");
	}

	private void OnLoadCardGameLoadingStarts()
	{
		ScenesManagement.Instance.GoToGame();
	}

	private void OnButtonSettings()
	{
		if (showingSettings)            
			HideSettings();
		else
			ShowSettings();
	}

	private void OnInputSearchChange(string value)
	{
		// Example: typing "a" shows Search; deleting it passes "" while lastInputString is "a", so
		// HideSearch runs.
		if (value.Length > 0) ShowSearch();
		else if (lastInputString.Length > 0) HideSearch();
		lastInputString = value;
	}

	private void OnButtonExit()
	{
		OptionsPopUp optionsPopUp = new OptionsPopUp(
			"Cerrar aplicación",
			$"¿Está seguro que desea cerrar Boki?",
			"No",
			"Si",
			false
		);

		// Subscribed before Open so the close event is not missed.
		optionsPopUp.OnPopUpClose += OnExitPopUpClose;
		optionsPopUp.Open();
	}

	private void OnExitPopUpClose(UIPopUp.PopUpCloseTrigger trigger)
	{
		// Every close trigger other than the positive button leaves the app running.
		if (trigger != UIPopUp.PopUpCloseTrigger.PositiveButton) return;

		GlobalValues.Quit();
	}

	//Visuals
	private void UpdateButtonsStates()
	{
		((Image)buttonHome.targetGraphic).sprite = showingHome ? spriteButtonHomeActive : spriteButtonHomeIdle;
		((Image)buttonSettings.targetGraphic).sprite = showingSettings ? spriteButtonSettingsActive : spriteButtonSettingsIdle;
		((Image)buttonControlPanel.targetGraphic).sprite = showingControlPanel ? spriteButtonControlPanelActive : spriteButtonControlPanelIdle;
		((Image)buttonIndex.targetGraphic).sprite = showingIndex ? spriteButtonIndexActive : spriteButtonIndexIdle;

		// Both labels are looked up by child name on each call and share the active and idle
		// colors, driven by showingGroupsMenu.
		buttonGroup.transform.Find("TMPGroupName").GetComponent<TextMeshProUGUI>().color = showingGroupsMenu ? colorButtonGroupActive : colorButtonGroupIdle;
	
		buttonGroup.transform.Find("TMPGroup").GetComponent<TextMeshProUGUI>().color = showingGroupsMenu ? colorButtonGroupActive : colorButtonGroupIdle;

	}

	private void UpdateMenuGroups()
	{

		// Earlier clones are destroyed before new ones are made, so rebuilding never duplicates
		// entries.
		if (menuGroupsGroupButtonInstances == null)
		{
			menuGroupsGroupButtonInstances = new List<Button>();
		}
		else
		{
			for (int i = 0; i < menuGroupsGroupButtonInstances.Count; i++)
			{
				Destroy(menuGroupsGroupButtonInstances[i].gameObject);
			}
			menuGroupsGroupButtonInstances.Clear();
		}

		//Load from session
		var groups = Session.Instance.GetAllUserGroups();
		// With no groups the old clones are already gone, so the dropdown is left empty, and the
		// return also skips deactivating the template.
		if (groups == null || groups.Count == 0)
		{
			Debug.LogWarning("BOKI WARNING: There is no groups to load!");
			return;
		}

		var selectedGroup = Session.Instance.GetSelectedGroup();
		// If there is no selected group, isSelected stays false, so no entry is highlighted.
		bool isSelected = false;

		for (int i = 0; i < groups.Count; i++)
		{
			if (selectedGroup != null)
				isSelected = groups[i].id == selectedGroup.id;
			
			// Cloning under the template's parent keeps the entries in the same layout as the
			// template.
			GameObject instance = Instantiate(prefabMenuGroupsGroupButton, prefabMenuGroupsGroupButton.transform.parent);
			
			TextMeshProUGUI text = instance.transform.Find("TMPGroupName").GetComponent<TextMeshProUGUI>();
			text.text = groups[i].Title;
			text.color = isSelected ? colorButtonGroupActive : colorButtonGroupIdle;
			// The selected entry is bold and uppercase; the others are uppercase only.
			text.fontStyle = (isSelected ? FontStyles.Bold | FontStyles.UpperCase : FontStyles.UpperCase);

			// The id is copied into a local on each pass, so every lambda captures its own group's
			// id and not the loop variable.
			int groupID = groups[i].id;
			instance.GetComponent<Button>().onClick.AddListener(() => PressMenuGroupsGroupButton(groupID));

			menuGroupsGroupButtonInstances.Add(instance.GetComponent<Button>());
			// Each clone is activated explicitly, so it shows no matter what active state the
			// template has.
			instance.SetActive(true);
		}

		//Make it inactive
		prefabMenuGroupsGroupButton.SetActive(false);
	}

	private void UpdateSelectedGroup()
	{
		//Get the selected group
		var selected = Session.Instance.GetSelectedGroup();
		// With no selection the label keeps its current text.
		if (selected == null) return;
		
		//Update the name and reference
		string selectedTittle = selected.Title != null ? (selected.Title.Length > 3 ? selected.Title.Substring(0, 3) : selected.Title) : "";
		buttonGroup.transform.Find("TMPGroupName").GetComponent<TextMeshProUGUI>().text = selectedTittle;

	}

	//Menu groups actions
	private void PressMenuGroupsGroupButton(int id)
	{
		// The session is updated and the event raised before the dropdown closes.
		SwitchSelectedGroup(id);
		HideGroupsMenu();
	}

	/// <summary>
	/// Each session type toggles the buttons' parent containers (the group button itself is toggled
	/// directly) and fills the name panel; a type not listed changes nothing. Example name: first
	/// "ana", last "Perez" gives "A. Perez"; an empty first name gives ". Perez".
	/// </summary>
	public void UpdateUserPermissions()
	{       
		Session.SessionType sesType = Session.Instance.GetSessionType();
		var user = Session.Instance.GetLoggedUser(); 
		var group = Session.Instance.GetSelectedGroup();
		string username; string groupname;

		//Teacher can edit group Settings and countrols the cards, the rest of the users can see the cards
		switch (sesType)
		{
			// With no session the control panel, group and play buttons and the name panel are
			// hidden, while Home and Settings stay visible.
			case Session.SessionType.Null:
				buttonControlPanel.transform.parent.gameObject.SetActive(false);
				buttonGroup.transform.gameObject.SetActive(false);
				buttonHome.transform.parent.gameObject.SetActive(true);
				buttonPlay.transform.parent.gameObject.SetActive(false);
				buttonSettings.transform.parent.gameObject.SetActive(true);
				userNameShowPanel.SetActive(false);
				break;
			case Session.SessionType.Student:
				buttonControlPanel.transform.parent.gameObject.SetActive(false);
				buttonGroup.transform.gameObject.SetActive(false);
				// Students get the group button both hidden and non-interactable.
				buttonGroup.interactable = false;
				buttonHome.transform.parent.gameObject.SetActive(true);
				buttonPlay.transform.parent.gameObject.SetActive(true);
				buttonSettings.transform.parent.gameObject.SetActive(true);
				userNameShowPanel.SetActive(true);
				// The student name drops commas from the last name, and the group label shows the
				// group title in uppercase after "Grupo ".
				username = (user.first_name.Length > 0 ? user.first_name.Substring(0, 1).ToUpper() : "") + ". " + user.last_name.Replace(",", "");
				groupname = group.Title;
				userNameShowPanel.transform.Find("TMPUserFullname").GetComponent<TextMeshProUGUI>().text = username;
				userNameShowPanel.transform.Find("TMPGroup").GetComponent<TextMeshProUGUI>().text = "Grupo " + groupname.ToUpper();
				break;

			case Session.SessionType.Teacher:
				buttonControlPanel.transform.parent.gameObject.SetActive(true);
				buttonGroup.transform.gameObject.SetActive(true);
				buttonGroup.interactable = true;
				buttonHome.transform.parent.gameObject.SetActive(true);
				buttonPlay.transform.parent.gameObject.SetActive(true);
				buttonSettings.transform.parent.gameObject.SetActive(true);
				userNameShowPanel.SetActive(true);
				username = (user.first_name.Length > 0 ? user.first_name.Substring(0, 1).ToUpper() : "") + ". " + user.last_name;
				groupname = Session.Instance.GetSelectedGroup().Title;
				userNameShowPanel.transform.Find("TMPUserFullname").GetComponent<TextMeshProUGUI>().text = username;
				// Teachers and admins see a role label here instead of a group name.
				userNameShowPanel.transform.Find("TMPGroup").GetComponent<TextMeshProUGUI>().text = "Docente";
				break;
			case Session.SessionType.Admin:
				buttonControlPanel.transform.parent.gameObject.SetActive(true);
				buttonGroup.transform.gameObject.SetActive(true);
				buttonGroup.interactable = true;
				buttonHome.transform.parent.gameObject.SetActive(true);
				buttonPlay.transform.parent.gameObject.SetActive(true);
				buttonSettings.transform.parent.gameObject.SetActive(true);
				userNameShowPanel.SetActive(true);
				username = (user.first_name.Length > 0 ? user.first_name.Substring(0, 1).ToUpper() : "") + ". " + user.last_name;
				groupname = Session.Instance.GetSelectedGroup().Title;
				userNameShowPanel.transform.Find("TMPUserFullname").GetComponent<TextMeshProUGUI>().text = username;
				userNameShowPanel.transform.Find("TMPGroup").GetComponent<TextMeshProUGUI>().text = "Administrador";
				break;
			
		}

	}

	#endregion
}
