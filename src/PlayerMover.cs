using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using TMPro;

public class PlayerMover : MonoBehaviour
{
    [Header("Movement Settings")]
    public float MoveSpeed;
    [Tooltip("Pause time between waypoint movements")]
    public float MovementPauseTime;

    [Header("UI References")]
    public TMP_Text MoveCounterText;
    public TMP_Text PointsText;

    // PlayerPrefs keys and scene name
    private const string PLAYER_POSITION_KEY = "PlayerPosition";
    private const string RETURNING_FROM_MINIGAME_KEY = "ReturningFromMinigame";
    private const string BOARD_SCENE_NAME = "Board";
    private const string PLAYER_POINTS_KEY = "PlayerPoints";

    private int _points; // Private backing field for the points property
    public int CurrentWaypointIndex; // Current waypoint index
    private int MovesRemaining; // Remaining moves for the current roll
    private bool waitingForCrossroadChoice = false; // Flag to indicate if player is waiting for direction choice

    private TurnManager turnManager; // Reference to TurnManager
    private BoardManager boardManager; // Reference to BoardManager
    private Transform[] Waypoints; // Array of waypoint transforms

    public bool isMoving = false; // Tracks whether the player is currently moving

    // Delegate for when a move is completed
    public Action OnMoveCompleted;

    // Property to update points and UI
    public int Points
    {
        get => _points;
        set
        {
            _points = value;
            if (PointsText != null)
            {
                // The label uses the 1-based player number, so it shows "Player 0" when this
                // player is not in turnManager.players.
                PointsText.text = $"Player {GetPlayerNumber()}: {_points}";
            }
            Debug.Log($"Player {GetPlayerNumber()} points updated: {_points}");
        }
    }

    public void Start()
    {
        // Cache references
        turnManager = FindObjectOfType<TurnManager>();
        boardManager = FindObjectOfType<BoardManager>();

        if (boardManager == null)
        {
            Debug.LogError("BoardManager not found in scene!");
            return;
        }

        // Get waypoints from BoardManager
        Waypoints = boardManager.GetWaypoints();

        if (Waypoints.Length == 0)
        {
            Debug.LogError("No waypoints found on the board!");
            return;
        }

        // Initialize UI
        if (PointsText != null)
        {
            PointsText.text = $"Player {GetPlayerNumber()}: {_points}";
        }

        // Initialize player position
        InitializePlayerPosition();

        // Initialize UI
        MoveCounterText.gameObject.SetActive(false);
    }

    private void InitializePlayerPosition()
    {
        // GetPlayerNumber returns 0 when this player is not in turnManager.players, which makes
        // playerIndex -1 here. So TurnManager must already list this player before Start runs.
        int playerIndex = GetPlayerNumber() - 1;
        string playerPointsKey = $"{PLAYER_POINTS_KEY}_{playerIndex}";
        string playerPositionKey = $"{PLAYER_POSITION_KEY}_{playerIndex}";

        bool returningFromMinigame = DataManager.Instance.ReturningFromMinigame;
        Debug.Log($"Player {playerIndex + 1} initializing position. Returning from minigame: {returningFromMinigame}");

        // On a return trip, position and score come from DataManager. Otherwise a new game clears
        // this player's PlayerPrefs entries and starts at the board's start waypoint.
        if (returningFromMinigame)
        {
            CurrentWaypointIndex = DataManager.Instance.GetPlayerPosition(playerIndex);

            // _points is set directly, so the Points setter's log is skipped. The label is updated
            // by hand just below.
            _points = DataManager.Instance.GetPlayerScore(playerIndex);

            if (PointsText != null)
            {
                PointsText.text = $"Player {GetPlayerNumber()}: {_points}";
            }

            Debug.Log($"Player {playerIndex + 1} loaded from minigame - Position: {CurrentWaypointIndex}, Points: {_points}");
        }
        else
        {
            // Start new game at beginning of board
            CurrentWaypointIndex = boardManager.GetStartWaypointIndex();
            PlayerPrefs.DeleteKey(playerPointsKey);
            PlayerPrefs.DeleteKey(playerPositionKey);
            _points = 0;
            Debug.Log($"Player {playerIndex + 1} starting new game at position {CurrentWaypointIndex}");
        }

        // Set initial position if valid
        if (CurrentWaypointIndex < Waypoints.Length)
        {
            transform.position = Waypoints[CurrentWaypointIndex].position;
        }
        else
        {
            // Fallback to first waypoint if invalid
            CurrentWaypointIndex = 0;
            transform.position = Waypoints[0].position;
        }
    }

    public void PlayerMove(int diceRoll)
    {
        // Only the player at turnManager.currentPlayerIndex may move. Calls for any other player
        // are ignored.
        if (turnManager.players[turnManager.currentPlayerIndex] != this)
        {
            Debug.Log("It's not this player's turn.");
            return;
        }

        if (isMoving)
        {
            Debug.Log("Player is already moving.");
            return;
        }

        isMoving = true;
        MovesRemaining = diceRoll;

        // Update UI
        MoveCounterText.gameObject.SetActive(true);

        StartCoroutine(MoveAlongPath(diceRoll));
    }

    /// <summary>
    /// Walks one waypoint per step until the roll is used up or a fork needs a choice. It stops
    /// early when there is no next waypoint, so a turn can end short of the roll.
    /// </summary>
    private IEnumerator MoveAlongPath(int steps)
    {
        MovesRemaining = steps;
        int stepsMoved = 0;
        waitingForCrossroadChoice = false;

        while (MovesRemaining > 0 && !waitingForCrossroadChoice)
        {
            // Get the player's previous waypoint to avoid backtracking
            int previousWaypoint;
            // A player with no tracked previous waypoint (at the start of a game) uses -1, which
            // matches no waypoint index.
            if (!boardManager.playerPreviousWaypoints.TryGetValue(this, out previousWaypoint))
            {
                previousWaypoint = -1;
            }

            // Get all valid next waypoints using the BoardManager's path logic
            List<int> validNextWaypoints = boardManager.GetValidNextWaypoints(CurrentWaypointIndex, previousWaypoint);

            // If no valid paths, end turn
            if (validNextWaypoints.Count == 0)
            {
                Debug.Log("No valid movement available. Ending turn.");
                MovesRemaining = 0;
                break;
            }

            // If at a crossroad (multiple valid paths) and we have more than 1 step left, show choice UI
            if (validNextWaypoints.Count > 1 && MovesRemaining > 1)
            {
                // Player is at a crossroad and needs to choose a direction
                waitingForCrossroadChoice = true;
                boardManager.ShowCrossroadChoice(CurrentWaypointIndex, this, MovesRemaining);
                // isMoving stays true while the choice is pending, so PlayerMove refuses a new
                // roll. ContinueMovement starts a fresh coroutine that takes over the rest of the
                // move.
                yield break; // Exit the coroutine and wait for player to make a choice
            }

            // If only one valid path or only one step left, automatically select the first valid path
            int nextWaypointIndex = validNextWaypoints[0];

            // If there's no path, end turn
            if (nextWaypointIndex == CurrentWaypointIndex)
            {
                Debug.Log("No valid movement available. Ending turn.");
                MovesRemaining = 0;
                break;
            }

            // Store the current waypoint as previous before moving
            int currentWaypoint = CurrentWaypointIndex;

            // Check for valid waypoint index
            if (nextWaypointIndex >= 0 && nextWaypointIndex < Waypoints.Length)
            {
                // Track player's path
                boardManager.TrackPlayerMovement(this, currentWaypoint, nextWaypointIndex);

                // Update current waypoint index
                CurrentWaypointIndex = nextWaypointIndex;

                // Move to next waypoint
                Vector3 nextWaypoint = Waypoints[nextWaypointIndex].position;
                yield return StartCoroutine(MoveToPosition(nextWaypoint));
                MovesRemaining--;
                stepsMoved++;

                // Add a pause between movements for better visualization
                yield return new WaitForSeconds(MovementPauseTime);
            }
            else
            {
                Debug.LogError($"Invalid next waypoint index: {nextWaypointIndex}");
                MovesRemaining = 0;
            }
        }

        // Hide UI
        MoveCounterText.gameObject.SetActive(false);

        isMoving = false; // Reset moving flag

        // Trigger tile effects only if not waiting for a crossroad choice
        if (!waitingForCrossroadChoice)
        {
            boardManager.HandleTileEffect(CurrentWaypointIndex, this);
            OnMoveCompleted?.Invoke();
        }
    }

    private IEnumerator MoveToPosition(Vector3 targetPosition)
    {
        // The 0.05 threshold stops the loop once the piece is near the target. The snap afterwards
        // puts it exactly on the waypoint.
        while (Vector3.Distance(transform.position, targetPosition) > 0.05f)
        {
            transform.position = Vector3.MoveTowards(
                transform.position,
                targetPosition,
                MoveSpeed * Time.deltaTime
            );
            yield return null;
        }
        transform.position = targetPosition;
    }

    // Method to be called by BoardManager after player makes a choice
    public void ContinueMovement(int nextWaypointIndex, int remainingSteps)
    {
        // Make sure the waypoint index is valid
        if (nextWaypointIndex < 0 || nextWaypointIndex >= Waypoints.Length)
        {
            Debug.LogError($"Invalid waypoint index for continuation: {nextWaypointIndex}");
            isMoving = false;
            waitingForCrossroadChoice = false;
            MoveCounterText.gameObject.SetActive(false);
            OnMoveCompleted?.Invoke();
            return;
        }

        // Reset the flag
        waitingForCrossroadChoice = false;

        // Store current waypoint as previous for tracking
        int currentWaypoint = CurrentWaypointIndex;

        // Track player's path
        boardManager.TrackPlayerMovement(this, currentWaypoint, nextWaypointIndex);

        // Update current waypoint index
        CurrentWaypointIndex = nextWaypointIndex;

        // Process the immediate next move and continue with remaining steps
        StartCoroutine(MoveToNextWaypointAndContinue(remainingSteps));
    }

    /// <summary>
    /// The chosen waypoint counts as one step, so the caller should pass the steps left after it.
    /// For example, a roll of 5 at a fork with 5 left would pass 4 here.
    /// </summary>
    private IEnumerator MoveToNextWaypointAndContinue(int remainingSteps)
    {
        // Get target position for next waypoint
        Vector3 nextWaypointPosition = Waypoints[CurrentWaypointIndex].position;

        // Move to the next waypoint
        yield return StartCoroutine(MoveToPosition(nextWaypointPosition));

        // Add a small pause
        yield return new WaitForSeconds(MovementPauseTime);

        // Save remaining steps
        MovesRemaining = remainingSteps;

        // Continue with the rest of the movement
        StartCoroutine(MoveAlongPath(remainingSteps));
    }

    public void LoadMinigame(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("Cannot load minigame: Scene name is empty");
            return;
        }

        Debug.Log("Preparing to load minigame: " + sceneName);

        // Start the scene-loading coroutine
        StartCoroutine(LoadSceneAfterDelay(sceneName, 1f));
    }

    private IEnumerator LoadSceneAfterDelay(string sceneName, float delay)
    {
        // State is saved after the delay, not before it. Any points changed during that second are
        // still included.
        yield return new WaitForSeconds(delay);

        // Save player state before leaving
        SavePlayerPosition();

        Debug.Log("Loading scene: " + sceneName);
        SceneManager.LoadScene(sceneName);
    }

    private void SavePlayerPosition()
    {
        int playerIndex = GetPlayerNumber() - 1;

        // Save to DataManager
        DataManager.Instance.SetPlayerPosition(playerIndex, CurrentWaypointIndex);
        DataManager.Instance.CurrentPlayerIndex = playerIndex;

        // Update DataManager with current score
        DataManager.Instance.AddPlayerScore(playerIndex, _points - DataManager.Instance.GetPlayerScore(playerIndex));

        // Make sure all players' data is saved
        if (turnManager != null && turnManager.players != null)
        {
            // Every player's position and score is saved here, not only the one who triggered the
            // minigame. Otherwise the others would reload stale values on the way back.
            for (int i = 0; i < turnManager.players.Count; i++)
            {
                PlayerMover player = turnManager.players[i];
                if (player != null)
                {
                    DataManager.Instance.SetPlayerPosition(i, player.CurrentWaypointIndex);

                    // Get current score and update DataManager
                    int currentScore = player.Points;
                    DataManager.Instance.AddPlayerScore(i, currentScore - DataManager.Instance.GetPlayerScore(i));

                    Debug.Log($"Saved player {i + 1} position: {player.CurrentWaypointIndex}, score: {currentScore}");
                }
            }
        }

        Debug.Log($"Saved player {playerIndex + 1} position: {CurrentWaypointIndex}, Points: {_points}");
    }

    // Method for handling minigame rewards
    public void AddPoints(int amount)
{
    Points += amount;
}

    // Helper to get player number (1-based)
    private int GetPlayerNumber()
    {
        if (turnManager != null && turnManager.players != null)
        {
            for (int i = 0; i < turnManager.players.Count; i++)
            {
                if (turnManager.players[i] == this)
                {
                    return i + 1; // Return 1-based player number
                }
            }
        }
        // 0 means this player is not in turnManager.players. Callers subtract 1 to get an index.
        return 0; // Unknown player
    }
}
