using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MinigameLoader : MonoBehaviour
{
    [System.Serializable]
    public class KeyMinigamePair
    {
        public KeyCode key;
        public string minigameSceneName;
        public string description; // Optional description for each minigame
    }

    [Header("Minigame Key Bindings")]
    [Tooltip("Define which keys load which minigames")]
    public List<KeyMinigamePair> minigameBindings = new List<KeyMinigamePair>
    {
        new KeyMinigamePair
        {
            key = KeyCode.Z,
            minigameSceneName = "FootballMinigame",
            description = "Football Minigame"
        },
        new KeyMinigamePair
        {
            key = KeyCode.X,
            minigameSceneName = "Library",
            description = "Library Minigame"
        },
        new KeyMinigamePair
        {
            key = KeyCode.C,
            minigameSceneName = "AppliedScience",
            description = "Science Minigame"
        }
    };

    [Header("Settings")]
    [Tooltip("Should the player's position be saved when loading a minigame?")]
    public bool savePlayerPositionOnLoad = true;

    [Tooltip("Show debug messages in console")]
    public bool showDebugMessages = true;

    // Private reference to track current state
    private bool isCurrentlyOnBoardScene = false;
    private PlayerMover activePlayer = null;

    void Start()
    {
        // Check if we're on the board scene
        isCurrentlyOnBoardScene = SceneManager.GetActiveScene().name == "Board";
    }

    void Update()
    {
        // Only check for key presses if we're on the board scene
        if (!isCurrentlyOnBoardScene) return;

        // Check each key binding
        foreach (KeyMinigamePair binding in minigameBindings)
        {
            if (Input.GetKeyDown(binding.key))
            {
                if (showDebugMessages)
                {
                    Debug.Log($"Loading minigame: {binding.description} ({binding.minigameSceneName})");
                }

                LoadMinigame(binding.minigameSceneName);
                // Only one minigame loads per frame, even if several bound keys are pressed
                // together.
                break; // Skip checking other keys after a match is found
            }
        }
    }

    void LoadMinigame(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("Cannot load minigame: Scene name is empty");
            return;
        }

        // Find the mover of the player whose turn it is now
        TurnManager turnManager = FindObjectOfType<TurnManager>();
        // If the index is out of range or there is no TurnManager, activePlayer stays null.
        // GetPlayerIndex then falls back to player 0.
        if (turnManager != null && turnManager.currentPlayerIndex >= 0 &&
            turnManager.players != null && turnManager.players.Count > turnManager.currentPlayerIndex)
        {
            activePlayer = turnManager.players[turnManager.currentPlayerIndex];
        }

        // Set current player index in DataManager
        DataManager.Instance.CurrentPlayerIndex = GetPlayerIndex(activePlayer);

        // Save player position and score before leaving
        DataManager.Instance.ReturningFromMinigame = true;
        if (turnManager != null && turnManager.players != null)
        {
            for (int i = 0; i < turnManager.players.Count; i++)
            {
                PlayerMover player = turnManager.players[i];
                if (player != null)
                {
                    // Save position
                    DataManager.Instance.SetPlayerPosition(i, player.CurrentWaypointIndex);

                    // Save score
                    int playerScore = player.Points;
                    // Adds the difference between the stored score and the mover's Points, so
                    // after this call the stored score equals player.Points.
                    DataManager.Instance.AddPlayerScore(i, playerScore - DataManager.Instance.GetPlayerScore(i));

                    if (showDebugMessages)
                    {
                        Debug.Log($"Saved player {i + 1} position: {player.CurrentWaypointIndex}, score: {playerScore}");
                    }
                }
            }
        }

        // Load the minigame scene
        SceneManager.LoadScene(sceneName);
    }

    // Helper method to get the player index from a player mover
    int GetPlayerIndex(PlayerMover player)
    {
        TurnManager turnManager = FindObjectOfType<TurnManager>();
        if (turnManager != null && turnManager.players != null)
        {
            for (int i = 0; i < turnManager.players.Count; i++)
            {
                if (turnManager.players[i] == player)
                {
                    return i;
                }
            }
        }
        // Player 0 is the fallback when the player is not found or is null.
        return 0;
    }
}
