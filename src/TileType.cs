/// <summary>
/// What a cell holds; the value is the frame the tile shows.
/// </summary>
public enum TileType
{
    Empty,
    Wall_0, Wall_1, Wall_2, Wall_3, Wall_4, Wall_5,
    ChangeDirection_E, ChangeDirection_NE, ChangeDirection_NW, ChangeDirection_W, ChangeDirection_SW, ChangeDirection_SE,
    Rotate_CW, Rotate_ACW,
    Portal,
    Goal,
    StartNode_E, StartNode_NE, StartNode_NW, StartNode_W, StartNode_SW, StartNode_SE
}
