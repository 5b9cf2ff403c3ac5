using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Runs one round of the book minigame: six tagged books are picked at random, each gets a distinct
/// material and a particle effect, and must be clicked in the listed colour order.
/// </summary>
public class ClickToDestroy : MonoBehaviour
{
    [Header("Setup")]
    public List<Material> possibleMaterials;
    public GameObject particleEffectPrefab;
    public TMP_Text bookOrderText;

    private List<GameObject> selectedBooks = new List<GameObject>();
    private Dictionary<GameObject, GameObject> activeEffects = new Dictionary<GameObject, GameObject>();
    private List<GameObject> clickOrder = new List<GameObject>();
    private int currentClickIndex = 0;
    private int wrongClickCount = 0;

    // Constants for player data - match these with your main game
    private const string PLAYER_POSITION_KEY = "PlayerPosition";
    private const string PLAYER_POINTS_KEY = "PlayerPoints";
    private const string RETURNING_FROM_MINIGAME_KEY = "ReturningFromMinigame";
    private const string BOARD_SCENE_NAME = "Board"; // Name of your main board scene

    private int totalScore = 3; // Start with 3 points (all correct initially)
    [Header("Scoring")]
    private bool isGameActive = false;
    public float returnDelay = 3f; // Delay before returning to board

    private int currentPlayerIndex;

    void Start()
    {
        InitializeMinigame();
        currentPlayerIndex = DataManager.Instance.CurrentPlayerIndex;
        Debug.Log($"Minigame started for player index: {currentPlayerIndex}");

        AssignMaterialsToAllBooks();
        AssignMaterialsToAllSceneryBooks();

        // Get all books
        GameObject[] allBooks = GameObject.FindGameObjectsWithTag("Book");
        // Six books and six distinct materials are both required, because the loop below indexes
        // shuffledMaterials by the same index as the six selected books.
        if (allBooks.Length < 6 || possibleMaterials.Count < 6)
        {
            Debug.LogError("Need at least 6 books and 6 materials assigned.");
            return;
        }

        // Select 6 random books for the minigame
        selectedBooks = allBooks.OrderBy(b => Random.value).Take(6).ToList();
        // This reshuffle overrides the colours just given by AssignMaterialsToAllBooks for the six
        // chosen books, so each of them gets a different material.
        List<Material> shuffledMaterials = possibleMaterials.OrderBy(m => Random.value).ToList();

        // Assign unique materials and particle effects
        for (int i = 0; i < selectedBooks.Count; i++)
        {
            GameObject book = selectedBooks[i];
            Material mat = shuffledMaterials[i];

            // Set the material
            Renderer renderer = book.GetComponent<Renderer>();
            if (renderer != null)
                renderer.material = mat;

            // Instantiate particle effect
            GameObject effect = Instantiate(particleEffectPrefab, book.transform.position, Quaternion.identity);
            // The effect is parented to the book so that it stays attached to it in the hierarchy.
            effect.transform.SetParent(book.transform);

            // Only selected books get an entry here. Clicks on other "Book"-tagged objects still
            // cost a point but destroy nothing.
            activeEffects[book] = effect;
            clickOrder.Add(book);
        }

        // This must run after the loop, because the checklist reads each book's current renderer
        // material in click order.
        UpdateBookChecklistUI();
    }

    private void InitializeMinigame()
    {
        currentPlayerIndex = DataManager.Instance.CurrentPlayerIndex;
        Debug.Log($"Minigame started for player index: {currentPlayerIndex}");
        totalScore = 3;
        isGameActive = true;
    }

    // Calculate final score based on total points
    private int CalculateFinalScore()
    {
        // The score starts at 3 and drops by one per wrong click, so the mapping is 0 mistakes →
        // 20, 1 → 10, 2 → 5, and 3 → 0 bonus.
        switch (totalScore)
        {
            case 3:
                return 20; // Diamond
            case 2:
                return 10; // Gold
            case 1:
                return 5;  // Silver
            default:
                return 0;  // No bonus if score is 0
        }
    }

    void Update()
    {
        // Only process clicks if the game is active
        if (!isGameActive) return;

        if (Input.GetMouseButtonDown(0)) // Left-click detected
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                GameObject clickedObject = hit.collider.gameObject;

                // Check if the clicked object is the correct book in the sequence
                if (currentClickIndex < clickOrder.Count && clickedObject == clickOrder[currentClickIndex])
                {
                    Debug.Log("Correct book clicked!");

                    // Destroy particle effect and book
                    if (activeEffects.ContainsKey(clickedObject))
                    {
                        Destroy(activeEffects[clickedObject]);
                        Destroy(clickedObject);
                    }

                    currentClickIndex++;

                    // Check if all books are clicked in the correct order
                    if (currentClickIndex >= clickOrder.Count)
                    {
                        Debug.Log("All books clicked in correct order!");
                        // Clearing the flag first stops further clicks during the return delay
                        // from changing the score or starting a second return.
                        isGameActive = false;

                        // Calculate final score
                        int finalScore = CalculateFinalScore();
                        Debug.Log($"Final Score: {finalScore} / 20");

                        // Return to board with score
                        StartCoroutine(ReturnToBoard(finalScore));
                    }
                }
                else if (clickedObject.CompareTag("Book")) // Wrong book clicked
                {
                    Debug.Log("Wrong book clicked!");

                    // Destroy particle effect and book, and take it out of the order
                    if (activeEffects.ContainsKey(clickedObject))
                    {
                        Destroy(activeEffects[clickedObject]);
                        Destroy(clickedObject);
                        clickOrder.Remove(clickedObject);
                    }

                    wrongClickCount++;
                    // The score is clamped at 0. The round ends as soon as it reaches 0, so a
                    // fourth penalty is never applied.
                    totalScore = Mathf.Max(0, totalScore - 1);

                    Debug.Log($"Score penalty! Current score: {totalScore}/3");

                    if (totalScore == 0)
                    {
                        Debug.Log("Score is 0. Game Over!");
                        isGameActive = false;

                        // Return with 0 bonus points
                        int finalScore = CalculateFinalScore();
                        StartCoroutine(ReturnToBoard(finalScore));
                    }
                }
                else
                {
                    Debug.Log("Clicked on a non-book object!");
                }
            }
        }
    }

    /// <summary>
    /// Waits returnDelay seconds before saving and loading, so the player sees the result. The
    /// points are only added once this delay has passed.
    /// </summary>
    IEnumerator ReturnToBoard(int finalScore)
    {
        // Wait for the specified delay
        yield return new WaitForSeconds(returnDelay);

        // Save player's score to DataManager
        SavePlayerPoints(finalScore);

        // Load the board scene
        SceneManager.LoadScene(BOARD_SCENE_NAME);
    }

    private void SavePlayerPoints(int scoreToAdd)
    {
        // Each player has their own separate score via DataManager

        // Get the current score from DataManager
        int currentPoints = DataManager.Instance.GetPlayerScore(currentPlayerIndex);

        // Calculate new score by adding points
        DataManager.Instance.AddPlayerScore(currentPlayerIndex, scoreToAdd);
        // Set after the score is added, so the board scene sees both the new score and the return
        // flag.
        DataManager.Instance.ReturningFromMinigame = true;
        int newPoints = DataManager.Instance.GetPlayerScore(currentPlayerIndex);

        Debug.Log($"Added {scoreToAdd} points to player {currentPlayerIndex + 1}");
        Debug.Log($"Player {currentPlayerIndex + 1} score updated: {currentPoints} → {newPoints}");
    }


    void UpdateBookChecklistUI()
    {
        List<Material> clickedMaterials = GetMaterialClickOrder();
        string textOutput = "";

        for (int i = 0; i < clickedMaterials.Count; i++)
        {
            string colorName = GetMaterialColorName(clickedMaterials[i]);
            textOutput += $"{i + 1}. {colorName} Book\n";
        }

        if (bookOrderText != null)
            bookOrderText.text = textOutput;
    }

    // Returns the sequence of materials based on the click order
    public List<Material> GetMaterialClickOrder()
    {
        // Reading .material returns this renderer's own material instance. A book destroyed
        // earlier would make this lookup fail, so the method is only safe to call before any
        // clicks.
        return clickOrder.Select(book => book.GetComponent<Renderer>().material).ToList();
    }

    /// <summary>
    /// Name matching takes priority, and the exact colour comparisons are only a fallback. For
    /// example, a material named "DarkRedCover" reports "Red" whatever its actual colour is.
    /// </summary>
    string GetMaterialColorName(Material mat)
    {
        // Simple check to see if the material is a color
        if (mat.name.Contains("Red")) return "Red";
        if (mat.name.Contains("Blue")) return "Blue";
        if (mat.name.Contains("Green")) return "Green";
        if (mat.name.Contains("Yellow")) return "Yellow";
        if (mat.name.Contains("Purple")) return "Purple";
        if (mat.name.Contains("Orange")) return "Orange";

        // Or check material's color itself
        Color c = mat.color;
        if (c == Color.red) return "Red";
        if (c == Color.blue) return "Blue";
        if (c == Color.green) return "Green";
        if (c == Color.yellow) return "Yellow";
        if (c == new Color(1f, 0.5f, 0f)) return "Orange";
        if (c == new Color(0.5f, 0f, 0.5f)) return "Purple";

        return "Unknown Color";
    }

    /// <summary>
    /// Colours every "Book"-tagged object, cycling through the shuffled materials when there are
    /// more books than materials. For example, with 6 materials, book 7 reuses the first one.
    /// </summary>
    void AssignMaterialsToAllBooks()
    {
        GameObject[] books = GameObject.FindGameObjectsWithTag("Book");
        List<Material> shuffledMaterials = possibleMaterials.OrderBy(m => Random.value).ToList();

        for (int i = 0; i < books.Length; i++)
        {
            GameObject book = books[i];
            Material mat = shuffledMaterials[i % shuffledMaterials.Count];
            Renderer renderer = book.GetComponent<Renderer>();
            if (renderer != null)
                renderer.material = mat;
        }
    }

    /// <summary>
    /// Uses the same cycling as for the books, but with its own separate shuffle, so scenery
    /// colours don't follow the book colours.
    /// </summary>
    void AssignMaterialsToAllSceneryBooks()
    {
        GameObject[] books = GameObject.FindGameObjectsWithTag("Scenery Book");
        List<Material> shuffledMaterials = possibleMaterials.OrderBy(m => Random.value).ToList();

        for (int i = 0; i < books.Length; i++)
        {
            GameObject book = books[i];
            Material mat = shuffledMaterials[i % shuffledMaterials.Count];
            Renderer renderer = book.GetComponent<Renderer>();
            if (renderer != null)
                renderer.material = mat;
        }
    }
}
