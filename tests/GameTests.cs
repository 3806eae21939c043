/*
 * Each test gets its own temporary copy of the level files, sends console output to a StringWriter
 * and builds a Scene, which runs OnEnable, InitGrid and Start before the test body. Tests drive it
 * with the same commands the start reads, or call components and Engine.Frame directly to control
 * the clock, then check tiles, robots, panels and printed sound lines. Dispose deletes the copy.
 * Engine's object list, its clock and Main.CurrentTileType are static, so the tests run one at a
 * time.
 */
using System;
using System.IO;
using System.Linq;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;

// The scene and the engine's clock are one per process, as in Unity.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    private readonly StringWriter output = new StringWriter();
    /// <summary>
    /// xUnit makes a new instance per test, so every test gets a fresh random folder and scene.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly Scene scene;

    public GameTests()
    {
        // The scene reads and writes a copy of the levels, so src/Levels stays as it is.
        Directory.CreateDirectory(folder);
        // The level folder is found four directories above the test binary's folder.
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "../../../../src/Levels")))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        // Redirected before the scene is built, so every sound and error line lands in output and
        // can be compared exactly.
        Console.SetOut(output);
        scene = new Scene(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    private void Do(params string[] commands)
    {
        foreach (var command in commands)
            scene.Do(command);
    }

    private string Panels()
    {
        return scene.Screen().Split('\n')[0];
    }

    private Tile Left(int x, int y)
    {
        return scene.left.Grid[new PointyHexPoint(x, y)];
    }

    private Tile Right(int x, int y)
    {
        return scene.right.Grid[new PointyHexPoint(x, y)];
    }

    private Tile Tray(int x)
    {
        // The tray's grid is typed by SpriteCell, so its cell needs a cast to Tile.
        return (Tile) scene.tray.Grid[new PointyHexPoint(x, 0)];
    }

    private static Robot[] Robots(DefaultGridBehaviour board)
    {
        return board.gameObject.GetComponentsInChildren<Robot>();
    }

    [Fact]
    public void StartLoadsTheFirstLevelAndSpawnsItsRobots()
    {
        Assert.Equal("panels: instructions", Panels());
        Assert.Equal((int) TileType.Goal, Left(-1, 2).Frame);
        Assert.True(Left(-1, 2).fixedCell.activeSelf);
        Assert.False(Left(0, 0).fixedCell.activeSelf);
        Assert.Equal(0, Left(-2, 0).Frame);
        Assert.Equal((int) TileType.ChangeDirection_SW, Tray(0).Frame);
        var robot = Assert.Single(Robots(scene.left));
        // Level 1's left robot starts at (-2,0) facing East.
        Assert.Equal((new PointyHexPoint(-2, 0), PointyHexPoint.East), (robot.Position, robot.Direction));
        Assert.Equal(new PointyHexMap()[robot.Position], robot.transform.localPosition);
        Assert.Equal(180f, Assert.Single(Robots(scene.right)).transform.localEulerAngles.z);
    }

    [Fact]
    public void PanelsSwitch()
    {
        Do("ok");
        Assert.Equal("panels: hud", Panels());
        Do("levels");
        Assert.Equal("panels: levelSelection", Panels());
    }

    [Fact]
    public void LevelSelectionHasAButtonALevelAndLoadsTheClickedOne()
    {
        Do("levels");
        var buttons = scene.levelList.levelMenu.GetComponentsInChildren<LevelButton>();
        Assert.Equal(new[] { "1", "2" }, buttons.Select(button => button.buttonText.text));
        Do("level 2");
        Assert.Equal("panels: hud", Panels());
        Assert.Equal(1, scene.main.CurrentLevel);
        Assert.Equal((int) TileType.Goal, Left(2, -1).Frame);
        Assert.Equal(new PointyHexPoint(1, -2), Assert.Single(Robots(scene.right)).Position);
    }

    [Fact]
    public void TrayClickTakesATileAndPutsTheHeldOneInTheFirstFreeSlot()
    {
        Do("tray 0 0");
        Assert.Equal(TileType.ChangeDirection_SW, Main.CurrentTileType);
        Assert.Equal(TileType.Empty, Tray(0).TileType);
        Do("tray 1 0");
        Assert.Equal(TileType.ChangeDirection_NE, Main.CurrentTileType);
        Assert.Equal(TileType.ChangeDirection_SW, Tray(0).TileType);
    }

    [Fact]
    public void PlacingPutsTheHeldTileOnBothBoards()
    {
        Do("tray 1 0", "place -1 0");
        Assert.Equal((int) TileType.ChangeDirection_NE, Left(-1, 0).Frame);
        Assert.Equal((int) TileType.ChangeDirection_NE, Right(-1, 0).Frame);
        Assert.Equal(TileType.Empty, Main.CurrentTileType);
        // The two commands print exactly two click lines and nothing more.
        Assert.Equal("sound: click\nsound: click\n", output.ToString());
    }

    [Fact]
    public void PlacingIsRefusedOnFixedOrOccupiedCellsAndPortalsGoInPairs()
    {
        // (1,-2) is Empty on the left but Goal on the right, and the placement is refused on both
        // boards.
        Do("tray 1 0", "place 1 -2");
        Assert.Equal(TileType.Empty, Left(1, -2).TileType);
        Assert.Equal(TileType.Goal, Right(1, -2).TileType);
        // The first place puts the still-held NorthEast tile down; the second is refused because
        // (0,0) is taken, so SouthWest stays held.
        Do("place 0 0", "tray 0 0", "place 0 0");
        Assert.Equal(TileType.ChangeDirection_NE, Left(0, 0).TileType);
        Assert.Equal(TileType.ChangeDirection_SW, Main.CurrentTileType);
        Do("place 1 -1");
        Main.CurrentTileType = TileType.Portal;
        // Portals pair with the negated point: (1,1) pairs with (-1,-1), so (-1,1) would pair with
        // (1,-1), which now holds the SouthWest tile.
        Do("place -1 1");
        Assert.Equal(TileType.ChangeDirection_SW, Left(1, -1).TileType);
        Assert.Equal(TileType.Empty, Right(-1, 1).TileType);
        Do("place 1 1");
        Assert.Equal(TileType.Portal, Left(-1, -1).TileType);
        Assert.Equal(TileType.Portal, Right(-1, -1).TileType);
    }

    [Fact]
    public void RightClickReturnsAPlacedTileToTheTray()
    {
        // Slot 0 still holds SouthWest, so the taken tile goes back to slot 1; taking the fixed
        // Goal at (-1,2) does nothing.
        Do("tray 1 0", "place -1 0", "take -1 0", "take -1 2");
        Assert.Equal(TileType.ChangeDirection_NE, Tray(1).TileType);
        Assert.Equal(TileType.Empty, Tray(2).TileType);
        Assert.Equal(TileType.Empty, Left(-1, 0).TileType);
        Assert.Equal(TileType.Empty, Right(-1, 0).TileType);
        Assert.Equal(TileType.Goal, Left(-1, 2).TileType);
        Main.CurrentTileType = TileType.Portal;
        // Taking one portal clears its partner at (1,1) as well.
        Do("place 1 1", "take -1 -1");
        Assert.Equal(TileType.Empty, Left(1, 1).TileType);
        Assert.Equal(TileType.Empty, Right(1, 1).TileType);
    }

    [Fact]
    public void PlayMovesEveryThreeTenthsUntilBothBoardsAreClearAndIgnoresAnotherPlay()
    {
        // Trace: the robot starts at (-2,0) facing East; NorthEast waits at (-1,0), SouthWest at
        // (1,0).
        Do("ok", "tray 0 0", "place 1 0", "tray 1 0", "place -1 0");
        scene.main.Play();
        scene.main.Play();
        // Play makes the first move at once; the second Play before any frame made no second move,
        // so it is one step, at (-1,0).
        Assert.Equal(new PointyHexPoint(-1, 0), Robots(scene.left).Single().Position);
        Engine.Frame(0.3f);
        // The NorthEast tile turned it, so one frame takes it to (-1,1); the next reaches the Goal
        // at (-1,2).
        Assert.Equal(new PointyHexPoint(-1, 1), Robots(scene.left).Single().Position);
        Engine.Frame(0.3f);
        Assert.Empty(Robots(scene.left));
        Assert.Empty(Robots(scene.right));
        Assert.Equal("panels: message", Panels());
        Assert.False(Engine.Waiting);
        scene.main.Play();
        // n matches split the text into n + 1 parts.
        Assert.Equal(2, output.ToString().Split("sound: finished").Length - 1);
    }

    [Fact]
    public void ResetStopsTheLoopAndReloadsTheLevel()
    {
        Do("tray 0 0", "place 1 0", "tray 1 0");
        scene.main.Play();
        // Play left the turn loop waiting; reset must stop it as well as reload the tiles and the
        // robot.
        Do("reset");
        Assert.Equal(TileType.Empty, Main.CurrentTileType);
        Assert.False(Engine.Waiting);
        Assert.Equal(TileType.Empty, Left(1, 0).TileType);
        Assert.Equal(TileType.ChangeDirection_SW, Tray(0).TileType);
        Assert.Equal(new PointyHexPoint(-2, 0), Assert.Single(Robots(scene.left)).Position);
    }

    [Fact]
    public void NextHidesTheMessageAndLoadsTheNextLevelTheFirstAfterTheLast()
    {
        Do("ok");
        // Called directly to put the message panel up without finishing a level.
        scene.gui.ShowMessage();
        Do("next");
        Assert.Equal("panels: hud", Panels());
        Assert.Equal(1, scene.main.CurrentLevel);
        Do("next");
        // After the second of the two levels, next wraps to the first.
        Assert.Equal(0, scene.main.CurrentLevel);
        Assert.Equal(new PointyHexPoint(-2, 0), Assert.Single(Robots(scene.left)).Position);
    }

    [Fact]
    public void SoundsPlayThroughTheAudioSource()
    {
        AudioManager.PlayTurnNoise();
        AudioManager.PlayTeleportNoise();
        AudioManager.PlayFinishedNoise();
        AudioManager.Instance.PlayClickSound();
        Assert.Equal("sound: turn\nsound: teleport\nsound: finished\nsound: click\n", output.ToString());
    }

    /// <summary>
    /// Leaves one robot on the left board, on from facing NorthEast with ahead on the cell it
    /// faces, and runs one move; null when the robot is gone.
    /// </summary>
    private Robot Move(PointyHexPoint from, TileType ahead)
    {
        // Every cell is cleared, fixed ones too; Save copies the grids into the level, Reset
        // rebuilds from it, and UpdateMove makes exactly one step.
        var grid = scene.left.Grid;
        foreach (var point in grid)
            grid[point].tileType = TileType.Empty;
        grid[from].tileType = TileType.StartNode_NE;
        if (grid.Contains(from + PointyHexPoint.NorthEast))
            grid[from + PointyHexPoint.NorthEast].tileType = ahead;
        scene.editor.Save();
        scene.main.Reset();
        scene.left.UpdateMove();
        return Robots(scene.left).SingleOrDefault();
    }

    [Fact]
    public void UpdateMoveAppliesTheTileTheRobotLandsOn()
    {
        var start = new PointyHexPoint(0, -1);
        // Each robot lands on (0,0). Rotate_CW turns NorthEast (0,1) to East (1,0), Rotate_ACW
        // turns it to NorthWest (-1,1).
        Assert.Equal(PointyHexPoint.NorthWest, Move(start, TileType.Wall_3).Direction);
        Assert.Equal(PointyHexPoint.SouthWest, Move(start, TileType.ChangeDirection_SW).Direction);
        Assert.Equal(PointyHexPoint.East, Move(start, TileType.Rotate_CW).Direction);
        Assert.Equal(PointyHexPoint.NorthWest, Move(start, TileType.Rotate_ACW).Direction);
        // From (0,-2) it lands on the portal at (0,-1) and leaves at its negation, (0,1).
        Assert.Equal(new PointyHexPoint(0, 1), Move(new PointyHexPoint(0, -2), TileType.Portal).Position);
        Assert.Contains("sound: teleport", output.ToString());
        Assert.Null(Move(start, TileType.Goal));
        // From (0,2) the cell ahead, (0,3), is off the radius-2 board: the robot stays and turns
        // to SouthWest, the reverse of NorthEast.
        var edge = Move(new PointyHexPoint(0, 2), TileType.Empty);
        Assert.Equal((new PointyHexPoint(0, 2), PointyHexPoint.SouthWest), (edge.Position, edge.Direction));
    }

    [Fact]
    public void SaveThenLoadGivesTheGridsBack()
    {
        // Save keeps the tray as well, so after load slot 0 is still empty, its tile having been
        // held when saving.
        Do("tray 0 0", "place 1 0", "save", "take 1 0", "load");
        Assert.Equal(TileType.ChangeDirection_SW, Left(1, 0).TileType);
        Assert.Equal(TileType.ChangeDirection_SW, Right(1, 0).TileType);
        Assert.Equal(TileType.Empty, Tray(0).TileType);
        // A one-entry tray array fills slot 0 and leaves slot 1 empty, frame 0.
        scene.editor.level.inputGridData = new[] { TileType.Rotate_CW };
        Do("load");
        Assert.Equal(0, Tray(1).Frame);
    }

    [Fact]
    public void NewLevelThenSaveWritesTheNamedFileThatAFreshSceneLists()
    {
        Do("new Mine", "tray 0 0", "place 1 0", "save");
        Assert.True(File.Exists(Path.Combine(folder, "Mine.json")));
        // A fresh Scene empties Engine's objects and re-reads the folder; ordinal order puts Mine
        // third, after "1" and "2".
        var fresh = new Scene(folder);
        fresh.Do("levels");
        fresh.Do("level 3");
        Assert.Equal(TileType.ChangeDirection_SW, fresh.left.Grid[new PointyHexPoint(1, 0)].TileType);
    }

    [Fact]
    public void SetDefaultsShowsTheTileTypesInOrder()
    {
        Do("defaults");
        // The first six TileType values, Empty to Wall_4, one per slot.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, scene.tray.Grid.Values.Select(cell => cell.Frame));
    }

    [Fact]
    public void TheStartPlaysLevelOneFromACommandScript()
    {
        // Run reads until this reader runs out, then returns, so the test ends.
        Console.SetIn(new StringReader("ok\ntray 0 0\nplace 1 0\ntray 1 0\nplace -1 0\nplay\n"));
        Scene.Run(folder);
        Assert.Contains("sound: finished\npanels: message\n", output.ToString());
    }
}
