/*
 * A level-select button: setting LevelIndex also shows a one-based number on its label, and a
 * click plays the click sound and asks Main to load that level.
 */
using UnityEngine;
using UnityEngine.UI;
using Gamelogic;

public class LevelButton : MonoBehaviour
{
    public Text buttonText;

    private int levelIndex;

    public int LevelIndex
    {
        get { return levelIndex; }
        set { 
            // Index 0 is shown as "1".
            buttonText.text = (value + 1).ToString();
            levelIndex = value;
        }
    }

    public void OnClick()
    {
        Singleton<AudioManager>.Instance.PlayClickSound();
        Singleton<Main>.Instance.LoadLevel(LevelIndex);
    }
}
