/*
 * Keeps exactly one settings menu button selected. At start it gathers every
 * SettingsButtonViewEventHandler under ButtonsContainer and subscribes to their clicks. On a click
 * it deselects all buttons, selects the sender and asks the scroll layout to resize for the newly
 * shown content.
 */
using System;
using System.Collections.Generic;
using UI.Settings;
using UnityEngine;

public class SelectedInfoManager : MonoBehaviour
{
    public GameObject ButtonsContainer;
    public SettingsScrollLayoutManager SettingsScrollLayoutManager;

    public List<GameObject> AvailableMenus;

    readonly List<SettingsButtonViewEventHandler> infoPageButtons = new List<SettingsButtonViewEventHandler>();

    void Start()
    {
        infoPageButtons.Clear();
        infoPageButtons.AddRange(ButtonsContainer.GetComponentsInChildren<SettingsButtonViewEventHandler>());

        infoPageButtons.ForEach(button =>
        {
            button.MenuItemClicked += OnMenuItemClicked;
        });
    }

    void OnMenuItemClicked(object sender, EventArgs e)
    {
        // Deselecting all first hides every other content panel before the sender's panel is
        // shown.
        infoPageButtons.ForEach(b => b.Deselect());
        ((SettingsButtonViewEventHandler)sender).Select();

        SettingsScrollLayoutManager.UpdateLayout();
    }
}
