/*
 * Holds a robot's grid position and heading and keeps both in sync with its transform. Setting
 * Direction rotates the robot around Z to the angle in directionAngles, and setting Position moves
 * it to the point's local coordinates from Map, so Map must be assigned before Position is set.
 */
using System.Collections.Generic;
using UnityEngine;
using Gamelogic;
using Gamelogic.Grids;

public class Robot : MonoBehaviour
{
    private PointyHexPoint position;
    private PointyHexPoint direction;

    /// <summary>
    /// Angles run anticlockwise from east in 60-degree steps; a heading missing from this table
    /// makes the Direction setter throw KeyNotFoundException.
    /// </summary>
    public Dictionary<PointyHexPoint, float> directionAngles = new Dictionary<PointyHexPoint, float>
    {
        {PointyHexPoint.East, 0f}, 
        {PointyHexPoint.NorthEast, 60f}, 
        {PointyHexPoint.NorthWest, 120f}, 
        {PointyHexPoint.West, 180f}, 
        {PointyHexPoint.SouthWest, 240}, 
        {PointyHexPoint.SouthEast, 300} 
    };

    public IMap3D<PointyHexPoint> Map { get; set; }

    public PointyHexPoint Direction
    {
        get { return direction; }
        set {
            direction = value;
            transform.SetLocalRotationZ(directionAngles[direction]);
        }
    }

    public PointyHexPoint Position
    {
        get { return position; } 
        set { position = value;
            transform.localPosition = Map[position];
        }
    }
}
