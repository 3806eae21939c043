/*
 * Switches which UI panel is visible: instructions, level selection, HUD or the end-of-level
 * message. Each method turns on one panel and turns off the ones it replaces, and the HUD is
 * hidden while selection or the message is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Gamelogic;

public class GUIManager : Singleton<GUIManager>
{
    public GameObject instructions;
    public GameObject levelSelection;
    public GameObject hud;
    public GameObject message;

    public void HideInstructions()
    {
        instructions.SetActive(false);
        hud.SetActive(true);
    }

    public void ShowLevelSelection()
    {
        // Instructions are also hidden, so this works whether it is opened from the instructions
        // screen or from play.
        hud.SetActive(false);
        instructions.SetActive(false);
        levelSelection.SetActive(true);
    }

    public void HideLevelSelection()
    {
        levelSelection.SetActive(false);
        hud.SetActive(true);
    }

    public void ShowMessage()
    {
        hud.SetActive(false);
        message.SetActive(true);
    }

    public void HideMessage()
    {
        hud.SetActive(true);
        message.SetActive(false);
    }
}
