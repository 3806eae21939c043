/*
 * Builds the level-select menu at start: one LevelButton for each entry in levels, placed under
 * levelMenu and numbered by its list position, which Main.LoadLevel then uses as an index.
 */
using System.Collections.Generic;
using UnityEngine;
using Gamelogic;

public class LevelList : Singleton<LevelList>
{
    public List<Level> levels;

    public LevelButton levelButtonPrefab;

    public GameObject levelMenu;
    
    public void Start()
    {
        var i = 0;
        foreach (var level in levels)
        {
            var levelButton = GLMonoBehaviour.Instantiate(levelButtonPrefab);
            levelButton.transform.parent = levelMenu.transform;
            levelButton.LevelIndex = i;
            i++;
        }
    }
}
