/*
 * Keeps one hex board's tiles and robots and moves every robot one step each time UpdateMove is
 * called. Main makes robots on start tiles and registers them through AddRobot, which gives them
 * the map used to place them on screen. UpdateMove then moves each robot, applies the tile it
 * lands on (wall reflections, fixed headings, rotations, portals), and removes and destroys robots
 * that stand on a goal. Clicks are passed on to Main's static handlers. The robots list is created
 * only in Reset, which InitGrid calls, so Reset must run before AddRobot, UpdateMove or IsClear.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Gamelogic.Grids;

[ExecuteInEditMode]
public class DefaultGridBehaviour : GridBehaviour<PointyHexPoint> 
{
    /// <summary>
    /// Stays null until Reset first runs.
    /// </summary>
    private List<Robot> robots;

    /// <summary>
    /// A Tile-typed view that hides the base class's untyped Grid; it is assigned in OnEnable.
    /// </summary>
    public PointyHexGrid<Tile> Grid { get; private set; }

    /// <summary>
    /// Main ends the turn loop once both boards report true here.
    /// </summary>
    public bool IsClear { get { return !robots.Any(); } }

    /// <summary>
    /// Numbers headings anticlockwise from east, from 0 to 5.
    /// </summary>
    private readonly Dictionary<PointyHexPoint, int> directionIndeces = new Dictionary<PointyHexPoint, int>
    {
        {PointyHexPoint.East, 0}, 
        {PointyHexPoint.NorthEast, 1}, 
        {PointyHexPoint.NorthWest, 2}, 
        {PointyHexPoint.West, 3}, 
        {PointyHexPoint.SouthWest, 4}, 
        {PointyHexPoint.SouthEast, 5} 
    };

    /// <summary>
    /// Listed clockwise, unlike the anticlockwise numbering above, so directions[(i + k) % 6] is
    /// the heading with anticlockwise number (6 - i - k) mod 6. This is a mirror image of the
    /// incoming heading, and the wall cases below rely on it.
    /// </summary>
    private readonly PointyHexPoint[] directions = new[]
    {
        PointyHexPoint.East , 
        PointyHexPoint.SouthEast , 
        PointyHexPoint.SouthWest , 
        PointyHexPoint.West , 
        PointyHexPoint.NorthWest , 
        PointyHexPoint.NorthEast , 
    };

    public void OnEnable()
    {
        // CastValues exposes the base grid's cells as Tile; because of "as", Grid is null if the
        // result is not a PointyHexGrid<Tile>.
        Grid = base.Grid.CastValues<Tile, PointyHexPoint>() as PointyHexGrid<Tile>;
    }

    public override void InitGrid()
    {
        // Calling Reset here makes sure the robot list exists once the grid is set up.
        Reset();
    }

    public void Reset()
    {
        if (robots == null)
            robots = new List<Robot>();

        // Unity's Destroy takes effect after the current frame, so it does not disturb this loop;
        // the list is cleared afterwards.
        foreach (var robot in robots)
            Destroy(robot.gameObject);

        robots.Clear();
    }

    public void OnLeftClick(PointyHexPoint point)
    {
        Main.OnLeftClick(point);
    }

    public void OnRightClick(PointyHexPoint point)
    {
        Main.OnRightClick(point);
        
    }

    public bool CanAddRobot(PointyHexPoint point)
    {
        // Only an Empty tile accepts a robot.
        return (Grid[point].TileType == TileType.Empty);
    }

    public void AddRobot(Robot robot)
    {
        robots.Add(robot);
        // Robot.Position uses this map to find its screen position, so Map must be set before
        // Position, which is the order Main.InitGrid follows.
        robot.Map = Map;
    }

    public void RemoveRobot(Robot robot)
    {
        robots.Remove(robot);
    }

    public void UpdateMove()
    {
        // The list is not changed inside this loop; goal removals wait until every robot has
        // moved.
        foreach (var robot in robots)
        {
            // One hex step along the current heading.
            var target = robot.Position + robot.Direction;

            if (Grid.Contains(target))
            {
                // The robot moves first, so the effect belongs to the tile it has just entered.
                robot.Position = target;
                var index = -1;
                switch (Grid[target].TileType)
                {
                    case TileType.Wall_0:
                        // Mirrors the heading across the east–west line: NE (index 1) gives
                        // directions[1] = SE, while E and W stay unchanged.
                        index = (directionIndeces[robot.Direction] + 0) % 6;
                        robot.Direction = directions[index];
                        AudioManager.PlayTurnNoise();
                        break;

                    case TileType.Wall_1:
                        // For example, NE (1) gives (1 + 5) % 6 = 0, which is East, and E (0)
                        // gives directions[5] = NE, so the two headings swap.
                        index = (directionIndeces[robot.Direction] + 5) % 6;
                        robot.Direction = directions[index];
                        AudioManager.PlayTurnNoise();
                        break;

                    case TileType.Wall_2:
                        index = (directionIndeces[robot.Direction] + 4) % 6;
                        robot.Direction = directions[index];
                        AudioManager.PlayTurnNoise();
                        break;

                    case TileType.Wall_3: 
                        // Turns the heading back on itself along east–west: E (0) gives
                        // directions[3] = W, W (3) gives 6 % 6 = 0, which is E, and NE (1) gives
                        // directions[4] = NW.
                        index = (directionIndeces[robot.Direction] + 3) % 6;
                        robot.Direction = directions[index];
                        AudioManager.PlayTurnNoise();
                        break;

                    case TileType.Wall_4:
                        index = (directionIndeces[robot.Direction] + 2) % 6;
                        robot.Direction = directions[index];
                        AudioManager.PlayTurnNoise();
                        break;

                    case TileType.Wall_5: 
                        index = (directionIndeces[robot.Direction] + 1) % 6;
                        robot.Direction = directions[index];
                        AudioManager.PlayTurnNoise();
                        break;

                    case TileType.ChangeDirection_E:
                        robot.Direction = PointyHexPoint.East;
                        AudioManager.PlayTurnNoise();
                        break;
                    case TileType.ChangeDirection_NE:
                        robot.Direction = PointyHexPoint.NorthEast;
                        AudioManager.PlayTurnNoise();
                        break;
                    case TileType.ChangeDirection_NW:
                        robot.Direction = PointyHexPoint.NorthWest;
                        AudioManager.PlayTurnNoise();
                        break;
                    case TileType.ChangeDirection_W:
                        robot.Direction = PointyHexPoint.West;
                        AudioManager.PlayTurnNoise();
                        break;
                    case TileType.ChangeDirection_SW:
                        robot.Direction = PointyHexPoint.SouthWest;
                        AudioManager.PlayTurnNoise();
                        break;
                    case TileType.ChangeDirection_SE:
                        robot.Direction = PointyHexPoint.SouthEast;
                        AudioManager.PlayTurnNoise();
                        break;

                    case TileType.Rotate_CW:
                        // Rotate300 and Rotate60 below turn the heading by one hex step in
                        // opposite directions.
                        robot.Direction = robot.Direction.Rotate300();
                        AudioManager.PlayTurnNoise();
                        break;
                    case TileType.Rotate_ACW:
                        robot.Direction = robot.Direction.Rotate60();
                        AudioManager.PlayTurnNoise();
                        break;

                    case TileType.Portal:
                        // Reflects the point through the origin. Main always places portals at
                        // both point and -point, so the robot lands on the partner portal; that
                        // tile's effect is not applied this step.
                        robot.Position = -robot.Position;
                        AudioManager.PlayTeleportNoise();
                        break;
                }
            }
            else
            {
                // When the next cell is off the board, the robot stays where it is and reverses,
                // for example from East to West.
                robot.Direction = robot.Direction * -1;
            }
        }

        //Remove all robots on a goal tile and destroy their gameObjects
        var removed = robots.Where(robot => Grid[robot.Position].TileType == TileType.Goal).ToList();
        // Same predicate as the line above; the list is captured first so the removed robots'
        // objects can still be destroyed.
        robots.RemoveAll(robot => Grid[robot.Position].TileType == TileType.Goal);
        foreach (var robot in removed)
        {
            Destroy(robot.gameObject);
        }
    }
}
