/*
 * A board or tray cell whose sprite frame follows its tile type, with the enum value used as the
 * frame index. The TileType property changes the type and redraws, while writes straight to the
 * tileType field need a call to __UpdatePresentation afterwards. The fixedCell overlay is shown
 * whenever the tile is not Editable.
 */
using UnityEngine;
using Gamelogic.Grids;

[SelectionBase]
public class Tile : SpriteCell
{
    public TileType tileType;
    
    public GameObject fixedCell;

    public bool Editable { get; set; }

    public TileType TileType
    {
        get { return tileType; }
        set
        {
            tileType = value;
            // __UpdatePresentation recomputes frameIndex anyway, so this assignment is overridden
            // by the next call.
            FrameIndex = (int) tileType;
            __UpdatePresentation (true);
        }
    }

    public override void __UpdatePresentation (bool forceUpdate)
    {
        frameIndex = (int) tileType;

        // Start nodes stay visible in the editor so levels can be built; during play they are
        // drawn as frame 0, because robots take their place.
        if ((tileType == TileType.StartNode_E ||
            tileType == TileType.StartNode_NE ||
            tileType == TileType.StartNode_NW ||
            tileType == TileType.StartNode_W ||
            tileType == TileType.StartNode_SW ||
            tileType == TileType.StartNode_SE) && Application.isPlaying)
            frameIndex = 0;

        // Marks tiles that LevelEditor.Load locked because they held a pre-placed tile.
        fixedCell.SetActive(!Editable);

        base.__UpdatePresentation (forceUpdate);
    }
}
