using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TurnManager : MonoBehaviour
{
    public List<PlayerMover> players; // Assign all player objects here
    public int currentPlayerIndex = 0;
    public DiceRolling[] diceRollers; // Assign all DiceRolling scripts here
    public TextMeshProUGUI currentPlayerText; // UI Text to display current player's turn

    void Start()
    {
        // Start with Player 1
        SetActivePlayer(currentPlayerIndex);
    }

    public void EndTurn()
    {
        // Move to the next player
        currentPlayerIndex = (currentPlayerIndex + 1) % players.Count;
        SetActivePlayer(currentPlayerIndex);
    }

    /// <summary>
    /// The diceRollers array must have the same order and length as players, because one index
    /// selects both.
    /// </summary>
    void SetActivePlayer(int playerIndex)
    {
        // Disable dice rolling for all players
        for (int i = 0; i < diceRollers.Length; i++)
        {
            diceRollers[i].enabled = false;
        }

        // Enable only the current player's rolling
        players[playerIndex].gameObject.SetActive(true);
        diceRollers[playerIndex].enabled = true;

        // Update the UI to show whose turn it is
        currentPlayerText.text = $"Player {playerIndex + 1}'s turn";
    }
}
