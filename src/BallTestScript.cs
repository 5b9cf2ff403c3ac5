using UnityEngine;
using UnityEngine.SceneManagement; // Need this for scene management

public class BallTestScript : MonoBehaviour
{
    private GameObject _ball;

    public int pointsPerGoal = 5;

    private float _gameOpenTime;
    private float _timeSinceGameOpened;
    private bool holding;
    private Rigidbody rb;

    private int currentPlayerIndex;
    private const string BOARD_SCENE_NAME = "Board";
    private BallCollision ballCollision; 
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // Requires a DataManager carried over from the board scene. The player index is captured
        // once here.
        currentPlayerIndex = DataManager.Instance.CurrentPlayerIndex;
        _gameOpenTime = Time.time;
        SetupBall();
        
        // Find the BallCollision component which contains goals
        ballCollision = FindObjectOfType<BallCollision>();
        if (ballCollision != null)
        {
            Debug.Log("Goal counter found: " + ballCollision.gameObject.name);
        }
        else
        {
            Debug.LogWarning("Goal counter object not found!");
        }
    }

    private void SetupBall()
    {
        // Requires an object tagged Player with a Rigidbody.
        _ball = GameObject.FindGameObjectWithTag("Player");
        rb = _ball.GetComponent<Rigidbody>();
        ResetBall();
    }

    private void PickupBall()
    {
        Vector3 mousePos = Input.mousePosition;

        mousePos.z = Camera.main.nearClipPlane * 10f;
    }

    private void ResetBall()
    {
        holding = false;
        rb.velocity = Vector3.zero;
        // With gravity off, the ball stays where it is until something moves it.
        rb.useGravity = false;
    }

    // Update is called once per frame
    void Update()
    {
        _timeSinceGameOpened = Time.time - _gameOpenTime;

        // The round ends 15 seconds after Start.
        if (_timeSinceGameOpened > 15f)
        {
            AwardPointsAndReturnToBoard();
        }
    }

    private void AwardPointsAndReturnToBoard()
    {
        // Get goals from BallCollision
        int goalCount = 0;
        if (ballCollision != null)
        {
            goalCount = ballCollision.goals;
        }
    
        // Calculate total points
        int pointsToAdd = goalCount * pointsPerGoal;
        
        // Award points to current player
        DataManager.Instance.AddPlayerScore(currentPlayerIndex, pointsToAdd);
        
        // Set flag for BoardController to know we're returning
        DataManager.Instance.ReturningFromMinigame = true;
        
        // Log for debugging
        Debug.Log($"Saved player {currentPlayerIndex+1} score: {DataManager.Instance.GetPlayerScore(currentPlayerIndex)}");
        
        // Return to board
        SceneManager.LoadScene(BOARD_SCENE_NAME);
    }
}
