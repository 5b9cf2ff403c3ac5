/*
 * Drives the game end to end on the stub engine and checks scene names, player waypoints and
 * positions, and UI texts. The constructor resets Host and registers the scenes before every test,
 * since xUnit makes a new instance per test. Each test loads a scene and feeds clicks, keys and
 * time through Host. Click, Press and ClickOn each run one frame after their input, so that scene
 * loads and other end-of-frame work take effect. Several tests chain a board turn, a minigame and
 * the return to check that positions and points survive the trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The tests share the engine's static state
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    public GameTests()
    {
        Host.Reset();
        Scenes.Register();
    }

    static string Scene => SceneManager.GetActiveScene().name;
    static string Text(string name) => Host.Find(name).GetComponent<TMP_Text>().text;
    static PlayerMover Player(int number) => Host.Find("Player" + number).GetComponent<PlayerMover>();
    static Vector3 Waypoint(int index) => Host.Find("Waypoint" + index).transform.position;

    static void Click(string button)
    {
        // ClickButton gives null for a click that went through; the settings test shows a button
        // on a hidden canvas giving non-null, which Click turns into a failure.
        Assert.Null(Host.ClickButton(button));
        Host.Frame();
    }

    static void Press(KeyCode key)
    {
        Host.PressKey(key);
        Host.Frame();
    }

    static void ClickOn(GameObject target)
    {
        Host.ClickAt(Camera.main.WorldToScreenPoint(target.transform.position));
        Host.Frame();
    }

    static void RunUntil(Func<bool> done)
    {
        // The 2000-frame cap keeps a condition that never comes true from hanging the test; the
        // caller's later asserts then report it.
        for (int frame = 0; frame < 2000 && !done(); frame++)
        {
            Host.Frame();
        }
    }

    // Rolls for a player and waits until the move is over
    static void Move(int player, int steps)
    {
        Player(player).PlayerMove(steps);
        RunUntil(() => !Player(player).isMoving);
    }

    // Player 1 gets 5 points on waypoint 1, player 2 loses 3 on waypoint 3; then it is player 1's turn
    static void PlayOneTurnEach()
    {
        Host.LoadScene("Board");
        Move(1, 1);
        Move(2, 3);
    }

    static void AssertPlayer(int number, int waypoint, int points)
    {
        Assert.Equal(waypoint, Player(number).CurrentWaypointIndex);
        // Vector3 has no == here, so Assert.Equal uses the struct's field-by-field Equals, and the
        // player must stand exactly on the waypoint.
        Assert.Equal(Waypoint(waypoint), Player(number).transform.position);
        Assert.Equal($"Player {number}: {points}", Text("Points" + number));
    }

    [Fact]
    public void MainMenuButtonsLoadScenesAndQuit()
    {
        Host.LoadScene("MainMenu");
        Click("Options");
        Assert.Equal("OptionsMenu", Scene);
        Host.LoadScene("MainMenu");
        Click("Start");
        Assert.Equal("Board", Scene);
        Host.LoadScene("MainMenu");
        Click("Quit");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void StartAfterAMinigameBeginsANewGame()
    {
        PlayOneTurnEach();
        Press(KeyCode.Z);
        // 16 seconds is the span after which the football test finds the board back; with no goals
        // player 1 keeps 5, and Settings, Quit, Start must then reset both players.
        Host.Run(16);
        AssertPlayer(1, 1, 5);
        Click("Settings");
        Click("Quit");
        Click("Start");
        AssertPlayer(1, 0, 0);
        AssertPlayer(2, 0, 0);
    }

    [Fact]
    public void SettingsOverlayShowsHidesSetsVolumeAndQuits()
    {
        Host.LoadScene("OptionsMenu");
        Canvas canvas = Host.Find("SettingsCanvas").GetComponent<Canvas>();
        Assert.False(canvas.enabled);
        // Close on the still hidden canvas is refused, so ClickButton gives non-null.
        Assert.NotNull(Host.ClickButton("Close"));
        Click("Settings");
        Assert.True(canvas.enabled);
        // The stub slider clamps to its range before firing onValueChanged, so -30 reaches
        // BG_Music only if the scene's minValue is at most -30.
        Host.Find("Volume").GetComponent<Slider>().value = -30f;
        Assert.True(Scenes.Mixer.GetFloat("BG_Music", out float volume) && volume == -30f);
        Click("Close");
        Assert.False(canvas.enabled);
        Click("Settings");
        Click("Quit");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void RollMovesTheCurrentPlayerAndPassesTheTurnRound()
    {
        Host.LoadScene("Board");
        Click("Roll1");
        int roll = int.Parse(Text("MoveCounter").Replace("Rolled: ", ""));
        Assert.InRange(roll, 1, 6);
        Host.Run(5);
        Assert.Equal(roll, Player(1).CurrentWaypointIndex);
        Assert.Equal(Waypoint(roll), Player(1).transform.position);
        Assert.Equal("Player 2's turn", Text("TurnText"));
        Click("Roll2");
        Host.Run(5);
        Assert.NotEqual(0, Player(2).CurrentWaypointIndex);
        Assert.Equal("Player 1's turn", Text("TurnText"));
    }

    [Fact]
    public void OneDieRollsOneToSixAndSpaceSwitchesToTwoDice()
    {
        Host.LoadScene("Board");
        DiceRolling dice = Player(1).GetComponent<DiceRolling>();
        // A Func, so each call makes 300 fresh rolls through RollDiceButton; the second call
        // samples after Space.
        Func<int[]> rolls = () => Enumerable.Range(0, 300)
            .Select(i => { dice.RollDiceButton(); return int.Parse(Text("MoveCounter").Replace("Rolled: ", "")); })
            .ToArray();
        Assert.All(rolls(), roll => Assert.InRange(roll, 1, 6));
        Press(KeyCode.Space);
        int[] twoDice = rolls();
        Assert.All(twoDice, roll => Assert.InRange(roll, 2, 12));
        // With two dice of 1 to 6, a sum of 6 or less has 15 of 36 outcomes, so all 300 rolls
        // staying there has chance (15/36)^300.
        Assert.Contains(twoDice, roll => roll > 6);
    }

    [Fact]
    public void ForkShowsChoicesAndTheChosenBranchCountsAsAStep()
    {
        Host.LoadScene("Board");
        // 9 steps from 0 stop at the fork on 6 with 3 left; Choice2 then gives 10, 11, 12, the
        // entry at 10 the other fork tests also imply.
        Player(1).PlayerMove(9);
        Host.Run(5);
        Assert.Equal(6, Player(1).CurrentWaypointIndex);
        Assert.True(Host.Find("Choice1").activeSelf && Host.Find("Choice2").activeSelf);
        Click("Choice2");
        Host.Run(3);
        Assert.False(Host.Find("Choice2").activeSelf);
        Assert.Equal(12, Player(1).CurrentWaypointIndex);
        Assert.Equal("Player 2's turn", Text("TurnText"));
    }

    [Fact]
    public void PointsTilesChangePointsAndMinigameTileLoadsAfterOneSecond()
    {
        PlayOneTurnEach();
        AssertPlayer(1, 1, 5);
        AssertPlayer(2, 3, -3);
        Player(1).PlayerMove(9);
        Host.Run(4);
        Click("Choice2");
        RunUntil(() => !Player(1).isMoving);
        Assert.Equal(13, Player(1).CurrentWaypointIndex);
        // The minigame tile must not have loaded by 0.8 s after the move ends and must have loaded
        // by 1.2 s.
        Host.Run(0.8f);
        Assert.Equal("Board", Scene);
        Host.Run(0.4f);
        Assert.Equal("FootballMinigame", Scene);
    }

    [Fact]
    public void FootballGoalsScoreAndTheBoardComesBackAsItWas()
    {
        PlayOneTurnEach();
        Press(KeyCode.Z);
        Rigidbody ball = Host.Find("Ball").GetComponent<Rigidbody>();
        ball.velocity = new Vector3(10, 0, 0);
        Host.Run(2);
        ball.velocity = new Vector3(-10, 0, 0);
        Host.Run(2);
        // Two goals end with player 1 on 15, 10 more than the 5 kept with no goals in the Start
        // test.
        Assert.Equal("GOALS: 2", Text("GoalCounter"));
        Host.Run(12);
        Assert.Equal("Board", Scene);
        AssertPlayer(1, 1, 15);
        AssertPlayer(2, 3, -3);
    }

    [Fact]
    public void MinigameKeysLoadForThePlayerWhoseTurnItIs()
    {
        Host.LoadScene("Board");
        Move(1, 2);
        Press(KeyCode.Z);
        Assert.Equal("FootballMinigame", Scene);
        // After player 1's move the turn is player 2's, as the roll test checks, so index 1 counts
        // player 2 from 0.
        Assert.Equal(1, DataManager.Instance.CurrentPlayerIndex);
        Host.LoadScene("Board");
        Press(KeyCode.X);
        Assert.Equal("Library", Scene);
        Host.LoadScene("Board");
        Press(KeyCode.C);
        Assert.Equal("AppliedScience", Scene);
    }

    [Fact]
    public void CameraShowsTheBoardFollowsTheMoveAndGoesBack()
    {
        Host.LoadScene("Board");
        Host.Run(3);
        Transform camera = Camera.main.transform;
        // The board view sits near (14, 26.88, 0); during a move the camera must come within 3 of
        // the player plus (0, 10, -4).
        Assert.True(Vector3.Distance(camera.position, new Vector3(14, 26.88f, 0)) < 0.5f);
        Player(1).PlayerMove(6);
        Host.Run(2);
        Assert.True(Vector3.Distance(camera.position, Player(1).transform.position + new Vector3(0, 10, -4)) < 3f);
        Host.Run(4);
        Assert.True(Vector3.Distance(camera.position, new Vector3(14, 26.88f, 0)) < 0.5f);
    }

    /// <summary>
    /// A glowing book is the parent of a ParticleEffect(Clone) object; Instantiate copies no
    /// children, so the effect is a separate object parented to it.
    /// </summary>
    static List<GameObject> Glowing() => Host.Objects.Where(o => o.name == "ParticleEffect(Clone)").Select(o => o.transform.parent.gameObject).ToList();

    /// <summary>
    /// Each non-empty line names a book as its material name plus " Book"; Single fails if no
    /// glowing book, or more than one, matches.
    /// </summary>
    static List<GameObject> BookOrder(List<GameObject> glowing) => Text("BookOrder").Split('\n', StringSplitOptions.RemoveEmptyEntries)
        .Select(line => glowing.Single(book => line.Contains(book.GetComponent<Renderer>().material.name + " Book")))
        .ToList();

    // A click on a scenery book costs nothing; each click on a book out of turn costs a point;
    // the third one ends the round
    [Theory]
    [InlineData(0, 20)]
    [InlineData(1, 10)]
    [InlineData(2, 5)]
    [InlineData(3, 0)]
    public void LibraryScoresByWrongClicks(int wrongClicks, int points)
    {
        PlayOneTurnEach();
        Press(KeyCode.X);
        List<GameObject> glowing = Glowing();
        List<GameObject> order = BookOrder(glowing);
        ClickOn(Host.Find("SceneryBook1"));
        // By the data rows, 0 to 3 clicks on this unglowing book leave rewards of 20, 10, 5 and 0.
        GameObject plainBook = Host.Objects.First(o => o.CompareTag("Book") && !glowing.Contains(o));
        for (int i = 0; i < wrongClicks; i++)
        {
            ClickOn(plainBook);
        }
        order.ForEach(ClickOn);
        // A book clicked in turn is destroyed and so compares equal to null; after 3 wrong clicks
        // the round is already over and order[0] is left.
        Assert.Equal(wrongClicks < 3, order[0] == null);
        Host.Run(2.7f);
        Assert.Equal("Library", Scene);
        Host.Run(0.5f);
        AssertPlayer(1, 1, 5 + points);
        AssertPlayer(2, 3, -3);
    }

    // A listed book clicked out of turn is gone, and the round goes on without it
    [Fact]
    public void LibraryFinishesAfterAListedBookIsClickedOutOfTurn()
    {
        PlayOneTurnEach();
        Press(KeyCode.X);
        List<GameObject> order = BookOrder(Glowing());
        // ForEach then clicks every listed book, the destroyed one too; the final 15 is 5 plus the
        // one-wrong-click reward of 10.
        ClickOn(order[1]);
        order.ForEach(ClickOn);
        Host.Run(3.2f);
        Assert.Equal("Board", Scene);
        AssertPlayer(1, 1, 15);
    }

    [Fact]
    public void ChecklistButtonShowsAndHidesTheChecklist()
    {
        Host.LoadScene("Board");
        Press(KeyCode.X);
        Assert.False(Host.Find("Checklist").activeSelf);
        Click("ChecklistButton");
        Assert.True(Host.Find("Checklist").activeSelf);
        Click("ChecklistButton");
        Assert.False(Host.Find("Checklist").activeSelf);
    }

    [Fact]
    public void TimerCountsDownThenTheBoardComesBackAsItWas()
    {
        PlayOneTurnEach();
        // From waypoint 1, 5 steps reach the fork and the other 6 end on 15 after Choice2, which
        // loads AppliedScience.
        Player(1).PlayerMove(11);
        Host.Run(3);
        Click("Choice2");
        RunUntil(() => Scene == "AppliedScience");
        Host.Run(0.5f);
        // 0.5 s in the timer shows 00:14 and 14.9 s in 00:00; by 15.1 s the board is back with no
        // points added.
        Assert.Equal("00:14", Text("TimerText"));
        Host.Run(14.4f);
        Assert.Equal("00:00", Text("TimerText"));
        Host.Run(0.2f);
        Assert.Equal("Board", Scene);
        AssertPlayer(1, 15, 5);
        AssertPlayer(2, 3, -3);
    }

    [Fact]
    public void CopiesOfDataManagerAndTempParentAreRemoved()
    {
        Host.LoadScene("Board");
        DataManager first = DataManager.Instance;
        new GameObject("Copy").AddComponent<TempParent>();
        Host.LoadScene("Board");
        new GameObject("Copy").AddComponent<DataManager>();
        new GameObject("Copy").AddComponent<TempParent>();
        // Destroy only queues, so a frame must run before the objects are counted.
        Host.Frame();
        Assert.Same(first, Assert.Single(UnityEngine.Object.FindObjectsOfType<DataManager>()));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<TempParent>());
        Assert.Same(TempParent.Instance, Host.Find("TempParent").GetComponent<TempParent>());
    }

    [Fact]
    public void RollIsRefusedOutOfTurnAndWhileMoving()
    {
        Host.LoadScene("Board");
        // Player 2 rolls out of turn and player 1 rolls again while moving; only player 1's first
        // move of 2 may count.
        Player(2).PlayerMove(3);
        Player(1).PlayerMove(2);
        Player(1).PlayerMove(5);
        Host.Run(3);
        Assert.Equal(0, Player(2).CurrentWaypointIndex);
        Assert.Equal(2, Player(1).CurrentWaypointIndex);
    }

    [Fact]
    public void MoveEndsShortOnTheLastWaypoint()
    {
        Host.LoadScene("Board");
        // 6 of the 20 steps reach the fork; after Choice2 the rest run from 10 and stop at 16, the
        // last waypoint, instead of 23.
        Player(1).PlayerMove(20);
        Host.Run(4);
        Click("Choice2");
        Host.Run(5);
        Assert.Equal(16, Player(1).CurrentWaypointIndex);
        Assert.Equal("Player 2's turn", Text("TurnText"));
    }
}
