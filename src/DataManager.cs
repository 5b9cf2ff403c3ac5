using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persists positions, scores and the turn index across scene loads.
/// </summary>
public class DataManager : MonoBehaviour
{
    public static DataManager Instance { get; private set; }

    // Dictionary to store player positions using player index as the key
    private Dictionary<int, int> playerPositions = new Dictionary<int, int>();
    
    // Store player scores
    private Dictionary<int, int> playerScores = new Dictionary<int, int>();
    
    // Flag to indicate if we're returning to the board from a minigame
    public bool ReturningFromMinigame { get; set; }
    
    // Current player index that should be restored when returning from minigame
    public int CurrentPlayerIndex { get; set; }

    void Awake()
    {
        // The first instance survives every load. Copies that come with a reloaded scene are
        // destroyed, so stored data is never replaced.
        if (Instance == null)
        {
            Instance = this; // Set the singleton instance
            DontDestroyOnLoad(gameObject); // Prevent this object from being destroyed
        }
        else
        {
            Destroy(gameObject); // Destroy duplicate instances
        }
    }

    // Get a player's position by index
    public int GetPlayerPosition(int playerIndex)
    {
        if (playerPositions.ContainsKey(playerIndex))
        {
            return playerPositions[playerIndex];
        }
        // A missing key reads as 0, so an unset player starts at position 0.
        return 0; // Default position if the player doesn't exist in the dictionary
    }

    // Set a player's position by index
    public void SetPlayerPosition(int playerIndex, int position)
    {
        playerPositions[playerIndex] = position;
    }
    
    // Get a player's score
    public int GetPlayerScore(int playerIndex)
    {
        if (playerScores.ContainsKey(playerIndex))
        {
            return playerScores[playerIndex];
        }
        return 0; // Default score if the player doesn't exist
    }
    
    // Add points to a player's score
    public void AddPlayerScore(int playerIndex, int pointsToAdd)
    {
        // Creates the entry on first use. Negative points lower the score, and the sum wraps on
        // int overflow.
        if (!playerScores.ContainsKey(playerIndex))
        {
            playerScores[playerIndex] = 0;
        }
        
        playerScores[playerIndex] += pointsToAdd;
    }
    
    // Reset all data (e.g., when starting a new game)
    public void ResetAllData()
    {
        playerPositions.Clear();
        playerScores.Clear();
        ReturningFromMinigame = false;
        // The turn goes back to the first player.
        CurrentPlayerIndex = 0;
    }
}
