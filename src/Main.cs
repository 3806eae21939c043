/*
 * Runs the game flow: setup, tile placement and the turn loop. Reset loads the current Level into
 * the boards through LevelEditor, and InitGrid then turns each start tile into a robot with the
 * matching heading. Clicks from either board place the held tile on the same point of both boards
 * (portals also at -point) or send a placed tile back to the tray. Play starts UpdateTurns, which
 * steps both boards every 0.3 seconds until neither has robots left, then shows the message and
 * returns to planning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Gamelogic;
using Gamelogic.Grids;

public class Main : Singleton<Main>
{
    public DefaultGridBehaviour leftGrid;
    public DefaultGridBehaviour rightGrid;
    public InputGrid inputGrid;

    [Header("Prefabs")]
    public Robot robotPrefab;

    /// <summary>
    /// The tile type the player is holding, Empty when nothing is held. It is static so InputGrid
    /// and the static click handlers can reach it.
    /// </summary>
    public static TileType CurrentTileType { get; set; }

    public int CurrentLevel { get; set; }

    /// <summary>
    /// Play only starts turns in the Planning state; it is Active while turns are running.
    /// </summary>
    private GameState gameState;

    public void Start()
    {
        Reset();
    }

    public void Reset()
    {
        // Stops a running turn loop so it cannot step boards that are being reloaded.
        StopAllCoroutines();
        // The tray is reloaded with every tile, so the one the player was holding is let go.
        CurrentTileType = TileType.Empty;
        // Must come before InitGrid, which reads the start tiles from the freshly loaded data.
        Singleton<LevelEditor>.Instance.Load();
        InitGrid(leftGrid);
        InitGrid(rightGrid);
        gameState = GameState.Planning;
    }

    private void InitGrid(DefaultGridBehaviour grid)
    {
        grid.Reset();
        // Six blocks follow that differ only in the heading given to the robot.
        foreach (var point in grid.Grid)
        {
            var tile = grid.Grid[point];
            if (tile.tileType == TileType.StartNode_E)
            {
                var robot = GLMonoBehaviour.Instantiate(robotPrefab, grid.gameObject);
                // AddRobot comes first because it sets the Map that the Position setter needs.
                grid.AddRobot(robot);
                robot.Direction = PointyHexPoint.East;
                robot.Position = point;
                // Writing the field skips a redraw, which is not needed because Tile already draws
                // start nodes as frame 0 during play; the next Reset restores the start tile from
                // the level data.
                tile.tileType = TileType.Empty;
            }
            if (tile.tileType == TileType.StartNode_NE)
            {
                var robot = GLMonoBehaviour.Instantiate(robotPrefab, grid.gameObject);
                grid.AddRobot(robot);
                robot.Direction = PointyHexPoint.NorthEast;
                robot.Position = point;
                tile.tileType = TileType.Empty;
            }
            if (tile.tileType == TileType.StartNode_NW)
            {
                var robot = GLMonoBehaviour.Instantiate(robotPrefab, grid.gameObject);
                grid.AddRobot(robot);
                robot.Direction = PointyHexPoint.NorthWest;
                robot.Position = point;
                tile.tileType = TileType.Empty;
            }
            if (tile.tileType == TileType.StartNode_W)
            {
                var robot = GLMonoBehaviour.Instantiate(robotPrefab, grid.gameObject);
                grid.AddRobot(robot);
                robot.Direction = PointyHexPoint.West;
                robot.Position = point;
                tile.tileType = TileType.Empty;
            }
            if (tile.tileType == TileType.StartNode_SW)
            {
                var robot = GLMonoBehaviour.Instantiate(robotPrefab, grid.gameObject);
                grid.AddRobot(robot);
                robot.Direction = PointyHexPoint.SouthWest;
                robot.Position = point;
                tile.tileType = TileType.Empty;
            }
            if (tile.tileType == TileType.StartNode_SE)
            {
                var robot = GLMonoBehaviour.Instantiate(robotPrefab, grid.gameObject);
                grid.AddRobot(robot);
                robot.Direction = PointyHexPoint.SouthEast;
                robot.Position = point;
                tile.tileType = TileType.Empty;
            }
        }
    }

    public static void OnLeftClick(PointyHexPoint point)
    {
        // A static entry point, so the grid behaviours can forward clicks without holding a
        // reference to Main.
        Singleton<Main>.Instance.OnLeftClickImpl(point);
    }

    public static void OnRightClick(PointyHexPoint point)
    {
        Singleton<Main>.Instance.OnRightClickImpl(point);
    }

    private void OnRightClickImpl(PointyHexPoint point)
    {
        // Returns a placed tile to the tray and clears it from both boards, with a portal's
        // partner at -point; this requires the point to be editable on both.
        if (leftGrid.Grid[point].Editable && rightGrid.Grid[point].Editable)
        {
            // Both boards hold the same type at this point, so the left board's tile is returned
            // to the tray.
            inputGrid.FirstEmptyTile().TileType = leftGrid.Grid[point].TileType;
            if (leftGrid.Grid[point].TileType == TileType.Portal)
            {
                // Also clears the portal's partner on both boards.
                rightGrid.Grid[-point].TileType = TileType.Empty;
                leftGrid.Grid[-point].TileType = TileType.Empty;
            }
            leftGrid.Grid[point].TileType = TileType.Empty;
            rightGrid.Grid[point].TileType = TileType.Empty;
        }
    }

    private void OnLeftClickImpl(PointyHexPoint point)
    {
        // A tile can be placed only on a point that is empty and editable on both boards; a
        // portal needs its partner point -point so too.
        if (leftGrid.Grid[point].TileType == TileType.Empty &&
            rightGrid.Grid[point].TileType == TileType.Empty &&
            leftGrid.Grid[point].Editable &&
            rightGrid.Grid[point].Editable &&
            (CurrentTileType != TileType.Portal ||
             (leftGrid.Grid[-point].TileType == TileType.Empty &&
              rightGrid.Grid[-point].TileType == TileType.Empty &&
              leftGrid.Grid[-point].Editable &&
              rightGrid.Grid[-point].Editable)))
        {
            if (rightGrid.Grid[point].TileType == TileType.Portal)
            {
                rightGrid.Grid[-point].TileType = TileType.Empty;
                leftGrid.Grid[-point].TileType = TileType.Empty;
            }

            // The same type goes onto both boards, which keeps the two layouts mirrored.
            rightGrid.Grid[point].TileType = CurrentTileType;
            leftGrid.Grid[point].TileType = CurrentTileType;

            if (CurrentTileType == TileType.Portal)
            {
                // The partner is the negated point, for example (2, 1) pairs with (-2, -1).
                rightGrid.Grid[-point].TileType = CurrentTileType;
                leftGrid.Grid[-point].TileType = CurrentTileType;
            }

            Singleton<AudioManager>.Instance.PlayClickSound();

            // The held tile is used up; with nothing held, Empty is written onto an empty point
            // and only the sound plays.
            CurrentTileType = TileType.Empty;
        }
    }

    public void Play()
    {
        // Calls made while turns are already running are ignored.
        if (gameState == GameState.Planning)
        {
            AudioManager.PlayTurnNoise();
            gameState = GameState.Active;
            StartCoroutine(UpdateTurns());
        }
    }

    public void LoadLevel(int n)
    {
        Singleton<GUIManager>.Instance.HideLevelSelection();
        // Wraps around, so with five levels, LoadLevel(5) loads level 0.
        CurrentLevel = n % Singleton<LevelList>.Instance.levels.Count;
        var level = Singleton<LevelList>.Instance.levels[CurrentLevel];
        Singleton<LevelEditor>.Instance.level = level;
        Reset();
    }

    public void LoadNevel()
    {
        Singleton<GUIManager>.Instance.HideMessage();
        // Moves on to the next level, with the wrap-around described in LoadLevel.
        LoadLevel(CurrentLevel + 1);
    }

    private IEnumerator UpdateTurns()
    {
        while (true)
        {
            // The left board moves before the right one; within each board, robots move in the
            // order they were added.
            leftGrid.UpdateMove();
            rightGrid.UpdateMove();

            if (leftGrid.IsClear && rightGrid.IsClear)
            {
                // This also stops the coroutine itself, so the loop ends at the yield below.
                StopAllCoroutines();
                gameState = GameState.Planning;
                Singleton<GUIManager>.Instance.ShowMessage();
                AudioManager.PlayFinishedNoise();
            }

            yield return new WaitForSeconds(0.3f); 
        }
    }
}
