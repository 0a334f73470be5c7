/*
 * Switches screen panels so that only one panel per layer is visible. Panels are looked up by id
 * or by name, and showing one hides every other panel on the same layer. At startup the panels
 * named in listStartPanels are shown in order. Then the TopBar, Home, ControlPanel and
 * ControlPanelDetails panels are found by name and initialized.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPanelController : SingletonMonoBehaviour<UIPanelController> {

    public UIPanel[] listPanels;
    public string[] listStartPanels;

    private Dictionary<int, UIPanel> dictionaryPanels;

    protected override void Awake()
    {
        base.Awake();
        dictionaryPanels = new Dictionary<int, UIPanel>();
        for (int i = 0; i < listPanels.Length; i++)
        {
            // Dictionary.Add throws on a repeated key, so each panel id must be unique.
            dictionaryPanels.Add(listPanels[i].id, listPanels[i]);
        }
    }

    private void Start()
    {
        // Start runs after every Awake, so the dictionary is already filled when the start panels
        // are shown.
        SetDefaultState();
        InitializeElements();
    }

    private void InitializeElements()
    {
        GetPanelByName("TopBar").GetComponent<UITopBar>().Initialize();
        GetPanelByName("Home").GetComponent<UIHome>().Initialize();
        GetPanelByName("ControlPanel").GetComponent<UIControlPanel>().Initialize();
        GetPanelByName("ControlPanelDetails").GetComponent<UIControlPanelDetails>().Initialize();
    }

    public void ShowPanel(int id)
    {
        var panel = dictionaryPanels[id];
        if (panel != null)
        {
            ShowPanel(panel);
        }
    }

    public void ShowPanel(string name)
    {
        int panelID = GetPanelIDByName(name);
        var panel = dictionaryPanels[panelID];
        if (panel != null)
        {
            ShowPanel(panel);
        }
    }

    public void SetDefaultState()
    {
        for (int i = 0; i < listStartPanels.Length; i++)
        {
            ShowPanel(listStartPanels[i]);
        }

    }

    private void ShowPanel(UIPanel panel)
    {
        for (int i = 0; i < listPanels.Length; i++)
        {
            // For example, with A and B both on layer 2, showing B hides A and leaves panels on
            // other layers as they are; Hide runs even on panels already hidden, so their OnHide
            // fires again.
            if (listPanels[i].layer == panel.layer && listPanels[i] != panel)
            {
                listPanels[i].Hide();
            }
        }

        panel.Show();
    }

    private int GetPanelIDByName(string name)
    {
        for (int i = 0; i < listPanels.Length; i++)
        {
            if (listPanels[i].name == name)
            {
                return listPanels[i].id;
            }
        }

        return -1;
    }

    public UIPanel GetPanelByName(string panelName)
    {
        for (int i = 0; i < listPanels.Length; i++)
        {
            if (listPanels[i].name == panelName)
            {
                return listPanels[i];
            }
        }
        return null;
    }
}
