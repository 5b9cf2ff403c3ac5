/*
 * Builds each scene as live objects: Register maps scene names to builder methods, and
 * Host.LoadScene runs a builder after destroying the previous scene's objects. Builders make named
 * objects through Child, under an optional parent, and add components. They set public fields
 * directly and private ones through Set, and hook buttons' onClick to component methods. Parenting
 * matters because Host.Visible treats an object as hidden when any ancestor is inactive or has a
 * disabled Canvas. The static Mixer outlives scene loads, so every settings overlay drives the
 * same BG_Music value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Builds each scene of the game from the project's classes, setting their fields as the scene's
/// inspector would and wiring buttons as their OnClick lists would.
/// </summary>
public static class Scenes
{
    // A project asset, shared by the scenes that use it
    public static readonly AudioMixer Mixer = new AudioMixer();

    public static void Register()
    {
        // BG_Music starts at 0, the slider's maximum, before any scene loads.
        Mixer.SetFloat("BG_Music", 0f);
        Host.RegisterScene("MainMenu", BuildMainMenu);
        // OptionsMenu is the overlay alone; BuildBoard adds the same overlay inside the board
        // scene.
        Host.RegisterScene("OptionsMenu", AddSettingsOverlay);
        Host.RegisterScene("Board", BuildBoard);
        Host.RegisterScene("FootballMinigame", BuildFootball);
        Host.RegisterScene("Library", BuildLibrary);
        Host.RegisterScene("AppliedScience", BuildAppliedScience);
    }

    static void BuildMainMenu()
    {
        MainMenuManager menu = new GameObject("MainMenuManager").AddComponent<MainMenuManager>();
        AddButton("Start", null, menu.StartGame);
        AddButton("Options", null, menu.OptionsMenu);
        AddButton("Quit", null, menu.QuitGame);
    }

    static void AddSettingsOverlay()
    {
        GameObject canvasObject = new GameObject("SettingsCanvas");
        SettingsManager settings = new GameObject("SettingsManager").AddComponent<SettingsManager>();
        // The slider is a child of the canvas object, so disabling that Canvas hides it and
        // Program's slide command then refuses it.
        Slider volume = Child("Volume", canvasObject).AddComponent<Slider>();
        volume.minValue = -80f;
        volume.maxValue = 0f;
        // The listener discards the new value and only calls ChangeVolume.
        volume.onValueChanged.AddListener(value => settings.ChangeVolume());
        // _volumeSlider is assigned directly, while the two private fields below go through Set.
        settings._volumeSlider = volume;
        Set(settings, "_audioMixer", Mixer);
        Set(settings, "_canvas", canvasObject.AddComponent<Canvas>());
        // Settings sits at the root and stays clickable while the canvas is disabled; Close and
        // Quit are under the canvas, so ClickButton refuses them until it is shown.
        AddButton("Settings", null, settings.ShowMenu);
        AddButton("Close", canvasObject, settings.HideMenu);
        AddButton("Quit", canvasObject, settings.Quit);
    }

    static void BuildBoard()
    {
        new GameObject("DataManager").AddComponent<DataManager>();
        new GameObject("TempParent").AddComponent<TempParent>();
        // TurnManager's object comes first: its Start runs first, so player 2's dice start on its first turn
        GameObject turnObject = new GameObject("TurnManager");
        AddSettingsOverlay();

        // Waypoints: a fork at 6 whose branches (7-9 and 10-11) join at 12, and the end at 16
        float[,] layout =
        {
            { 0, 0 }, { 2, 0 }, { 4, 0 }, { 6, 0 }, { 8, 0 }, { 10, 0 }, { 12, 0 },
            { 14, 3 }, { 16, 3 }, { 18, 3 }, { 15, -3 }, { 18, -3 },
            { 20, 0 }, { 22, 0 }, { 24, 0 }, { 26, 0 }, { 28, 0 }
        };
        // Seventeen waypoints, 0 to 16; the layout's second column becomes z, and y stays 0.
        Transform[] waypoints = new Transform[layout.GetLength(0)];
        for (int i = 0; i < waypoints.Length; i++)
        {
            waypoints[i] = new GameObject("Waypoint" + i).transform;
            waypoints[i].position = new Vector3(layout[i, 0], 0, layout[i, 1]);
        }

        BoardManager board = new GameObject("BoardManager").AddComponent<BoardManager>();
        board.waypoints = waypoints;
        // The fork lists 7 before 10, so choice 0 (Upper path, z = 3) goes to 7 and choice 1
        // (Lower path, z = -3) goes to 10.
        board.links.Add(new BoardManager.WaypointLink { fromWaypoint = 6, toWaypoints = new[] { 7, 10 } });
        // Only the upper branch needs a link: 11 has none, so it leads to 11 + 1 = 12 by index, as
        // 7 leads to 8 and 10 to 11.
        board.links.Add(new BoardManager.WaypointLink { fromWaypoint = 9, toWaypoints = new[] { 12 } });
        // Landing on 1 gives 5 points and landing on 3 takes 3; 13 to 15 each load a minigame
        // scene.
        board.tileEffects.Add(new BoardManager.TileEffect { waypointIndex = 1, points = 5 });
        board.tileEffects.Add(new BoardManager.TileEffect { waypointIndex = 3, points = -3 });
        board.tileEffects.Add(new BoardManager.TileEffect { waypointIndex = 13, minigameSceneName = "FootballMinigame" });
        board.tileEffects.Add(new BoardManager.TileEffect { waypointIndex = 14, minigameSceneName = "Library" });
        board.tileEffects.Add(new BoardManager.TileEffect { waypointIndex = 15, minigameSceneName = "AppliedScience" });
        board.choiceButtons = new[]
        {
            AddChoiceButton("Choice1", "Upper path", () => board.ChooseDirection(0)),
            AddChoiceButton("Choice2", "Lower path", () => board.ChooseDirection(1))
        };

        // One move counter text is shared by both players and both dice.
        TMP_Text moveCounter = AddText("MoveCounter", null);
        TurnManager turns = turnObject.AddComponent<TurnManager>();
        turns.players = new List<PlayerMover>();
        // players and diceRollers are filled in the same loop, so index i of each belongs to the
        // same player object.
        turns.diceRollers = new DiceRolling[2];
        turns.currentPlayerText = AddText("TurnText", null);
        for (int i = 0; i < 2; i++)
        {
            GameObject playerObject = new GameObject("Player" + (i + 1));
            PlayerMover mover = playerObject.AddComponent<PlayerMover>();
            mover.MoveSpeed = 10f;
            mover.MovementPauseTime = 0.3f;
            mover.MoveCounterText = moveCounter;
            mover.PointsText = AddText("Points" + (i + 1), null);
            DiceRolling dice = playerObject.AddComponent<DiceRolling>();
            dice.Playermover = mover;
            dice.MoveCounterText = moveCounter;
            // The roll buttons get no listener here; each DiceRolling only receives its button.
            dice.RollButton = AddButton("Roll" + (i + 1), null, null);
            turns.players.Add(mover);
            turns.diceRollers[i] = dice;
        }

        // The camera starts at height 30, equal to overviewHeight, and AddMainCamera tags it so
        // Camera.main finds it.
        CameraController cameraController = AddMainCamera(new Vector3(0, 30, -10)).gameObject.AddComponent<CameraController>();
        cameraController.followSpeed = 5f;
        cameraController.zoomSpeed = 2f;
        cameraController.overviewHeight = 30f;
        cameraController.followHeight = 10f;
        cameraController.followOffset = new Vector3(0, 0, -4);
        cameraController.smoothTime = 0.3f;
        cameraController.boardSize = new Vector2(50f, 50f);

        new GameObject("MinigameLoader").AddComponent<MinigameLoader>();
    }

    static void BuildFootball()
    {
        GameObject ball = new GameObject("Ball") { tag = "Player" };
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<Collider>();
        ball.AddComponent<BallScript>();
        GameObject goal = new GameObject("Goal");
        goal.transform.position = new Vector3(8, 0, 0);
        // With the ball's default 1 x 1 x 1 box at the origin, the boxes touch once the ball's x
        // passes 7 (reach (1 + 1) / 2 = 1 on x); pushed at 10 units per second, the ball gains 0.2
        // per frame and gets there after about 35 frames.
        goal.AddComponent<Collider>().size = new Vector3(1, 3, 3);
        goal.AddComponent<BallCollision>().goalCounter = AddText("GoalCounter", null);
        new GameObject("BallTestScript").AddComponent<BallTestScript>();
        AddMainCamera(new Vector3(0, 1, -10));
    }

    static void BuildLibrary()
    {
        // Eleven books, indices 0 to 7 for the game and 8 to 10 as scenery.
        for (int i = 0; i < 11; i++)
        {
            // Eight books for the game on the lower shelf, three scenery books above
            GameObject book = new GameObject(i < 8 ? "Book" + (i + 1) : "SceneryBook" + (i - 7));
            book.tag = i < 8 ? "Book" : "Scenery Book";
            // Game books run from x = -5.25 to 5.25 in steps of 1.5 (i = 7 gives 5.25); scenery
            // books sit at x = -1.5, 0 and 1.5 on y = 2, so no two boxes overlap.
            book.transform.position = i < 8 ? new Vector3(-5.25f + 1.5f * i, 0, 0) : new Vector3(-1.5f + 1.5f * (i - 8), 2, 0);
            book.AddComponent<Renderer>();
            book.AddComponent<Collider>();
        }

        ClickToDestroy game = new GameObject("ClickToDestroy").AddComponent<ClickToDestroy>();
        // Six colours; Show prints a book's colour through its material name.
        game.possibleMaterials = new List<Material>
        {
            new Material { name = "Red", color = Color.red },
            new Material { name = "Blue", color = Color.blue },
            new Material { name = "Green", color = Color.green },
            new Material { name = "Yellow", color = Color.yellow },
            new Material { name = "Purple", color = new Color(0.5f, 0f, 0.5f) },
            new Material { name = "Orange", color = new Color(1f, 0.5f, 0f) }
        };
        // A bare scene object named ParticleEffect serves as the prefab.
        game.particleEffectPrefab = new GameObject("ParticleEffect");
        game.bookOrderText = AddText("BookOrder", null);

        ButtonHideShow checklist = new GameObject("ButtonHideShow").AddComponent<ButtonHideShow>();
        // Show reports this object's activeSelf as the checklist state.
        checklist.ChecklistImage = new GameObject("Checklist").AddComponent<Image>();
        checklist.ShowHideButton = AddButton("ChecklistButton", null, null);
        AddMainCamera(new Vector3(0, 1, -10));
    }

    static void BuildAppliedScience()
    {
        // This scene has only the timer and no camera.
        new GameObject("Timer").AddComponent<Timer>().timerText = AddText("TimerText", null);
    }

    static Camera AddMainCamera(Vector3 position)
    {
        GameObject cameraObject = new GameObject("MainCamera") { tag = "MainCamera" };
        cameraObject.transform.position = position;
        return cameraObject.AddComponent<Camera>();
    }

    static Button AddButton(string name, GameObject parent, Action onClick)
    {
        Button button = Child(name, parent).AddComponent<Button>();
        // A null onClick leaves the button with no listener, as the roll and checklist buttons are
        // built.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    // Hidden until the board needs a choice; its label names the branch
    static Button AddChoiceButton(string name, string label, Action onClick)
    {
        Button button = AddButton(name, null, onClick);
        // The label is a child of the button, so deactivating the button hides its label too.
        AddText(name + "Label", button.gameObject).text = label;
        // Both choice buttons start inactive; ShowCrossroadChoice activates one per branch.
        button.gameObject.SetActive(false);
        return button;
    }

    static TextMeshProUGUI AddText(string name, GameObject parent)
    {
        return Child(name, parent).AddComponent<TextMeshProUGUI>();
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        // A null parent leaves the object at the root.
        child.transform.SetParent(parent?.transform);
        return child;
    }

    // A private [SerializeField] field, as the inspector sets it
    static void Set(object target, string field, object value)
    {
        // GetField finds only non-public instance fields declared on the target's own type; a
        // private field of a base class is not found.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
