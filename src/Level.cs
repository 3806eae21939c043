/*
 * Stores a level as tile types for both boards and the tray.
 */
using UnityEngine;

public class Level : ScriptableObject {

    public TileType[] leftGridData;

    public TileType[] rightGridData;

    public TileType[] inputGridData;

}
