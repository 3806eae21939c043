/*
 * Declares a pointy-hex grid behaviour with no members of its own.
 */
using Gamelogic.Grids;

public class InputGridBehaviour : GridBehaviour<PointyHexPoint>
{
}
