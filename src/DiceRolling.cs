using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DiceRolling : MonoBehaviour
{
    public int NumbOfDice = 1;
    public int MaxDice = 2;
    private int Roll;
    public PlayerMover Playermover;
    public Button RollButton;
    public TMP_Text MoveCounterText;
    private TurnManager turnManager;

    public void Start()
    {
        turnManager = FindObjectOfType<TurnManager>();
        // Setup button click listener
        if (RollButton != null)
        {
            RollButton.onClick.AddListener(RollDiceButton);
        }

        // Subscribe to PlayerMover completion
        Playermover.OnMoveCompleted += OnMoveCompleted;
    }

    private void Update()
    {
        // Keep the keyboard control (optional)
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Space toggles between one die and MaxDice dice. The roll code below handles only the
            // counts 1 and 2.
            if (NumbOfDice != MaxDice)
            {
                NumbOfDice = MaxDice;
                print("Using two dice!");
            }
            else
            {
                NumbOfDice = 1;
                print("Using one dice!");
            }
        }
    }

    public void RollDiceButton()
    {
        // Disable button during movement
        if (RollButton != null)
        {
            RollButton.interactable = false;
        }

        // Roll the dice 
        if (NumbOfDice == 1)
        {
            // Random.Range excludes its int upper bound, so this gives 1 to 6.
            Roll = Random.Range(1, 7); // Rolls a number between 1 and 6
        }
        else if (NumbOfDice == 2)
        {
            // The sum of two dice, so totals near 7 come up most often.
            Roll = Random.Range(1, 7) + Random.Range(1, 7); // Rolls for 2 dice (2-12)
        }

        print("Rolled: " + Roll);
        MoveCounterText.gameObject.SetActive(true);
        MoveCounterText.text = $"Rolled: {Roll}";

        // Pass the rolled number to the player's move script
        Playermover.PlayerMove(Roll);
    }
    
    private void OnMoveCompleted()
    {
        // Re-enable button when movement is done
        if (RollButton != null)
        {
            RollButton.interactable = true;
        }
        // Only the completion of a move advances the turn. Rolling again while a move is in
        // progress is prevented by the disabled button.
        turnManager.EndTurn();
    }
}
