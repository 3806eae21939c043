/*
 * Copies tile layouts between a Level asset and the scene's two boards and input tray. Save
 * flattens each grid's tile types, in enumeration order, into the asset's arrays; Load writes them
 * back in the same order, so both rely on the grids enumerating points the same way. Load also
 * makes board tiles editable only where they are empty, which locks pre-placed tiles. Main.Reset
 * calls Load whenever a level starts or restarts. NewLevel replaces level with a new asset named
 * from newName.
 */
using System.Linq;
using UnityEngine;
using Gamelogic.Grids;
using Gamelogic;

public class LevelEditor : Singleton<LevelEditor>
{
    public Level level;

    public DefaultGridBehaviour leftGridBehaviour;
    public DefaultGridBehaviour rightGridBehaviour;

    /// <summary>
    /// The grid on the left
    /// </summary>
    public PointyHexGrid<Tile> LeftGrid { get { return leftGridBehaviour.Grid; } }

    /// <summary>
    /// The grid on the right
    /// </summary>
    public PointyHexGrid<Tile> RightGrid { get { return rightGridBehaviour.Grid; } }

    public InputGrid inputGrid;

    /// <summary>
    /// The grid in the input tray below
    /// </summary>
    public PointyHexGrid<Tile> InputGrid
    {
        // Builds a new Tile-typed view on every access.
        get { return (PointyHexGrid<Tile>) inputGrid.Grid.CastValues<Tile, PointyHexPoint>(); }
    }

    public string newName;

    [ContextMenu("Save Level")]
    public void Save()
    {

        Debug.Log(LeftGrid);
        Debug.Log(LeftGrid.Values);
        level.leftGridData = LeftGrid.Values.Select(tile => tile.tileType).ToArray();
        level.rightGridData = RightGrid.Values.Select(tile => tile.tileType).ToArray();
        level.inputGridData = InputGrid.Values.Select(tile => tile.tileType).ToArray();

    }

    [ContextMenu("Load Level")]
    public void Load() 
    {
        var i = 0;
        foreach (var point in LeftGrid)
        {
            // If the array is shorter than the grid, the remaining board tiles keep their current
            // types; extra entries in the array are ignored.
            if (i < level.leftGridData.Length)
            {
                LeftGrid[point].tileType = level.leftGridData[i];
                // The field was set directly, so nothing is redrawn until the call on the next
                // line; the lock overlay depends on Editable being set first.
                LeftGrid[point].Editable = (LeftGrid[point].TileType == TileType.Empty);
                LeftGrid[point].__UpdatePresentation(true);
            }
            i++;
        }

        i = 0;
        foreach (var point in RightGrid)
        {
            if (i < level.rightGridData.Length)
            {
            RightGrid[point].tileType = level.rightGridData[i];
            RightGrid[point].Editable = (RightGrid[point].TileType == TileType.Empty);
            RightGrid[point].__UpdatePresentation(true);
            }
            i++;
        }

        i = 0;
        foreach (var point in InputGrid)
        {
            if (i < level.inputGridData.Length)
            {
            InputGrid[point].tileType = level.inputGridData[i];
            InputGrid[point].__UpdatePresentation(true);
            }
            else
            {
                // Unlike the boards, tray slots beyond the saved data are cleared.
                InputGrid[point].tileType = TileType.Empty;
                InputGrid[point].__UpdatePresentation(true);
            }
            i++;
        }
    }

    [ContextMenu("New Level")]
    public void NewLevel()
    {
        // CreateInstance makes an in-memory object; nothing here writes it to disk.
        var levelAsset = ScriptableObject.CreateInstance<Level>();
        levelAsset.name = newName;
        level = levelAsset;
    }


} 
