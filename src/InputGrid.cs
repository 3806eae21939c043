/*
 * The tray of tiles the player picks from. A left click swaps tiles: the tile held in
 * Main.CurrentTileType goes into the first empty slot, the clicked slot's tile becomes the held
 * one, and that slot is cleared. SetDefaults is an editor menu action that fills the slots with
 * tile types in enum order.
 */
using System.Linq;
using UnityEngine;
using Gamelogic.Grids;
using Gamelogic;

public class InputGrid : GridBehaviour<PointyHexPoint>
{
    [ContextMenu("Set Defaults")]
    public void SetDefaults()
    {
        var i = 0;
        foreach (var point in Grid)
        {
            var tile = (Tile) Grid[point];
            // The slot at enumeration position i gets the enum value i.
            tile.tileType = (TileType) i;
            tile.__UpdatePresentation(true);
            i++;
        }
    }

    public void OnLeftClick(PointyHexPoint point)
    {
        if (Main.CurrentTileType != TileType.Empty)
            FirstEmptyTile().TileType = Main.CurrentTileType;

        // This is read after the held tile was put back. If the clicked slot was itself the first
        // empty slot, the held tile goes there and is picked straight back up, so the player keeps
        // holding it.
        Main.CurrentTileType = ((Tile)Grid[point]).tileType;
        Singleton<AudioManager>.Instance.PlayClickSound();
        ((Tile)Grid[point]).TileType = TileType.Empty;
    }

    public Tile FirstEmptyTile()
    {
        // Searches in grid enumeration order and returns null when no slot is Empty.
        return Grid.Select(point => (Tile) Grid[point])
            .FirstOrDefault(cell => cell.TileType == TileType.Empty);
    }
}
