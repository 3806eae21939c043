// The start: does the part that Unity, the host, does for the game's scripts. It builds the scene,
// runs the lifecycle and the clock, turns typed commands into the clicks and button presses Unity
// would deliver, and prints the screen as text.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.UI;

// Builds a scene of plain game objects, links the game's components through their public fields,
// and then plays Unity's part: OnEnable to every component, InitGrid on the three grids, then
// Start. Each typed command becomes one call on a component, after which Do advances the shared
// Engine clock in 0.3 s frames while some routine still waits. Screen reads state back out of
// components and tiles: active panels, level number, held tile, each grid row by row and the
// robots under each board. All objects live in Engine's static list, and building a new Scene
// empties it.
Scene.Run("src/Levels");

public class Scene
{
    /// <summary>
    /// Fields are included so Level's public fields are read and written, and enums go by name, so
    /// a level file holds tile names such as Goal rather than their numbers.
    /// </summary>
    private static readonly JsonSerializerOptions json = new JsonSerializerOptions
    {
        IncludeFields = true,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// Both read at construction for the level list and written by the save command.
    /// </summary>
    private readonly string folder;
    public readonly GUIManager gui;
    public readonly LevelList levelList;
    public readonly LevelEditor editor;
    public readonly Main main;
    public readonly DefaultGridBehaviour left;
    public readonly DefaultGridBehaviour right;
    public readonly InputGrid tray;

    /// <summary>
    /// Builds the scene as the Unity scene holds it, with the levels in folder, and starts it.
    /// </summary>
    public Scene(string folder)
    {
        this.folder = folder;
        // Clears Engine's static object list, routines and clock, so a second Scene in the same
        // process finds none of the first one's objects.
        Engine.NewScene();
        Application.isPlaying = true;

        gui = new GameObject("gui").AddComponent<GUIManager>();
        // Only instructions is left active; the other three panels start hidden, which is why the
        // first screen line reads "panels: instructions" before any command.
        gui.instructions = new GameObject("instructions");
        gui.levelSelection = Panel("levelSelection");
        gui.hud = Panel("hud");
        gui.message = Panel("message");

        // The AudioSource sits on the same game object as AudioManager because Component.audio
        // looks it up with GetComponent on that object.
        var audio = new GameObject("audio");
        audio.AddComponent<AudioSource>();
        var audioManager = audio.AddComponent<AudioManager>();
        audioManager.spaceshipNoise = new AudioClip { name = "spaceship" };
        audioManager.turnNoise = new AudioClip { name = "turn" };
        audioManager.teleportNoise = new AudioClip { name = "teleport" };
        audioManager.finishedNoise = new AudioClip { name = "finished" };
        audioManager.clickSound = new AudioClip { name = "click" };

        // Two hexagons of radius 2, 19 cells each, and a tray of six cells (0,0) to (5,0).
        left = Board("left");
        right = Board("right");
        tray = new GameObject("tray").AddComponent<InputGrid>();
        tray.Grid = Tiles(tray.gameObject, PointyHexGrid<SpriteCell>.Row(6));

        // A template handed to LevelList as its prefab; it is itself a scene object, so Send
        // reaches it too.
        var levelButton = new GameObject("levelButton").AddComponent<LevelButton>();
        levelButton.buttonText = Child(levelButton.gameObject, "text").AddComponent<Text>();

        levelList = new GameObject("levelList").AddComponent<LevelList>();
        // Ordinal order on the full path: "1.json", "2.json", "Mine.json" sort in that order since
        // digits come before capitals, but "10.json" would come before "2.json".
        levelList.levels = Directory.GetFiles(folder, "*.json").OrderBy(file => file, StringComparer.Ordinal).Select(Read).ToList();
        levelList.levelButtonPrefab = levelButton;
        levelList.levelMenu = Child(gui.levelSelection, "levelMenu");

        editor = new GameObject("levelEditor").AddComponent<LevelEditor>();
        // An empty folder leaves the list empty and this index throws, so the scene can't be built
        // without at least one level file.
        editor.level = levelList.levels[0];
        editor.leftGridBehaviour = left;
        editor.rightGridBehaviour = right;
        editor.inputGrid = tray;

        main = new GameObject("main").AddComponent<Main>();
        main.leftGrid = left;
        main.rightGrid = right;
        main.inputGrid = tray;
        main.robotPrefab = new GameObject("robot").AddComponent<Robot>();

        // OnEnable reaches every component first, the grids are filled next, and Start comes last,
        // so each Start sees built grids. Send takes a snapshot of the components, so objects made
        // during the call don't receive that same message.
        Engine.Send("OnEnable");
        left.InitGrid();
        right.InitGrid();
        tray.InitGrid();
        Engine.Send("Start");
    }

    private static GameObject Panel(string name)
    {
        var panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        // Parenting through the transform is what lets GetComponentsInChildren and Destroy reach
        // the child.
        child.transform.parent = parent.transform;
        return child;
    }

    private static DefaultGridBehaviour Board(string name)
    {
        var board = new GameObject(name).AddComponent<DefaultGridBehaviour>();
        // Assigned through the base type, whose Grid is the PointyHexGrid<SpriteCell> that Tiles
        // returns.
        GridBehaviour<PointyHexPoint> cells = board;
        cells.Grid = Tiles(board.gameObject, PointyHexGrid<SpriteCell>.Hexagon(2));
        // Gives each cell's centre; a spawned robot's localPosition is compared against it.
        board.Map = new PointyHexMap();
        return board;
    }

    private static PointyHexGrid<SpriteCell> Tiles(GameObject root, PointyHexGrid<SpriteCell> grid)
    {
        foreach (var point in grid)
        {
            // Each cell is a Tile on a child named by the point's record text, for example
            // "PointyHexPoint { X = -2, Y = 0 }", with its own fixedCell child.
            var tile = Child(root, point.ToString()).AddComponent<Tile>();
            tile.fixedCell = Child(tile.gameObject, "fixedCell");
            grid[point] = tile;
        }
        return grid;
    }

    private static Level Read(string file)
    {
        var level = JsonSerializer.Deserialize<Level>(File.ReadAllText(file), json);
        // The name comes from the file, not its contents: "Mine.json" gives "Mine", and save never
        // writes the name into the file.
        level.name = Path.GetFileNameWithoutExtension(file);
        return level;
    }

    /// <summary>
    /// Makes the one call Unity would make for the command, then runs game time in 0.3 s frames
    /// while a routine waits, 40 frames at the most.
    /// </summary>
    public void Do(string command)
    {
        // Runs of spaces are dropped; an empty line leaves no words, FirstOrDefault gives null and
        // the default branch reports it.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case "ok": gui.HideInstructions(); break;
                case "levels": gui.ShowLevelSelection(); break;
                case "level":
                    // A missing second word throws and is caught below; text that matches no
                    // button does nothing.
                    levelList.levelMenu.GetComponentsInChildren<LevelButton>()
                        .FirstOrDefault(button => button.buttonText.text == words[1])?.OnClick();
                    break;
                // Left clicks on the tray pick up, left clicks on the left board place, right
                // clicks on it take back.
                case "tray": Click(tray.Grid, words, tray.OnLeftClick); break;
                case "place": Click(left.Grid, words, left.OnLeftClick); break;
                case "take": Click(left.Grid, words, left.OnRightClick); break;
                case "play": main.Play(); break;
                case "reset": main.Reset(); break;
                case "next": main.LoadNevel(); break;
                case "save":
                    editor.Save();
                    var level = editor.level;
                    // Only the three grid arrays are written, under property names taken from
                    // Level's field names, to the file of the level's name, overwriting it.
                    File.WriteAllText(Path.Combine(folder, level.name + ".json"),
                        JsonSerializer.Serialize(new { level.leftGridData, level.rightGridData, level.inputGridData }, json));
                    break;
                case "load": editor.Load(); break;
                case "new":
                    editor.newName = words[1];
                    editor.NewLevel();
                    break;
                case "defaults": tray.SetDefaults(); break;
                default: Console.WriteLine("unknown command: " + command); break;
            }
        }
        catch (Exception e)
        {
            // Unity logs what a click or a menu command throws and goes on.
            Console.WriteLine("error: " + e.Message);
        }
        // At most 40 × 0.3 = 12 s of game time per command, stopping once nothing waits; a routine
        // still waiting after that carries over to the next command.
        for (var frame = 0; frame < 40 && Engine.Waiting; frame++)
            Engine.Frame(0.3f);
    }

    private static void Click<TCell>(PointyHexGrid<TCell> grid, string[] words, Action<PointyHexPoint> click)
    {
        // A word that isn't a number throws FormatException, caught in Do; a point off the grid,
        // such as (3, 0) on a radius-2 board, is ignored.
        var point = new PointyHexPoint(int.Parse(words[1]), int.Parse(words[2]));
        if (grid.Contains(point))
            click(point);
    }

    public string Screen()
    {
        var screen = new StringWriter();
        var panels = new[] { gui.instructions, gui.levelSelection, gui.hud, gui.message };
        screen.WriteLine("panels: " + string.Join(" ", panels.Where(panel => panel.activeSelf).Select(panel => panel.name)));
        // CurrentLevel counts from 0, so the first level shows as "level 1".
        screen.WriteLine("level " + (main.CurrentLevel + 1) + ", held: " + Main.CurrentTileType);
        Show(screen, "left", left.Grid, left.gameObject);
        Show(screen, "right", right.Grid, right.gameObject);
        // The tray's grid is typed by SpriteCell; CastValues casts each cell, which holds because
        // Tiles put a Tile in every one.
        Show(screen, "tray", tray.Grid.CastValues<Tile, PointyHexPoint>(), tray.gameObject);
        return screen.ToString();
    }

    private static void Show(TextWriter screen, string title, PointyHexGrid<Tile> grid, GameObject root)
    {
        screen.WriteLine(title);
        // GroupBy keeps first-seen order and the grid lists the highest Y first, so rows print top
        // to bottom; "*" marks a cell whose fixedCell is active.
        foreach (var row in grid.GroupBy(point => point.Y))
            screen.WriteLine("  " + string.Join("  ", row.Select(point =>
                point.X + "," + point.Y + ":" + grid[point].Frame + (grid[point].fixedCell.activeSelf ? "*" : ""))));
        // Robots are found as descendants of the board's object; facing is the z rotation in
        // degrees.
        foreach (var robot in root.GetComponentsInChildren<Robot>())
            screen.WriteLine("  robot " + robot.Position.X + "," + robot.Position.Y + " facing " + robot.transform.localEulerAngles.z);
    }

    /// <summary>
    /// Reads commands from standard input, one a line, and prints the screen after each.
    /// </summary>
    public static void Run(string folder)
    {
        var scene = new Scene(folder);
        Console.Write(scene.Screen());
        string command;
        // ReadLine gives null at the end of input, which ends the loop.
        while ((command = Console.ReadLine()) != null)
        {
            scene.Do(command);
            Console.Write(scene.Screen());
        }
    }
}
