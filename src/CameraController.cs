using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the camera between a follow view of the active player and an overview of the whole board.
/// Height and ground position are eased separately: zoom coroutines drive currentHeight, and Update
/// eases x/z toward the target.
/// </summary>
public class CameraController : MonoBehaviour
{
    public bool autoFollowActivePlayer = true;
    [Header("Camera Settings")]
    public GameObject[] playerObjects; // Array of player GameObjects
    public float followSpeed;
    public float zoomSpeed;
    public float overviewHeight;
    public float followHeight;
    public Vector3 followOffset;
    public float smoothTime;
    
    // Board boundaries
    [Header("Board Boundaries")]
    public Vector3 boardCenter = Vector3.zero;
    public Vector2 boardSize;
    
    private Vector3 desiredPosition;
    private Vector3 velocity = Vector3.zero;
    private float currentHeight;
    private bool isFollowingPlayer = false;
    
    // Track which player we're currently following
    private PlayerMover currentPlayerMover;
    private Camera mainCamera;
    private Transform cameraTransform;
    private Transform currentPlayerTransform;
    private Dictionary<PlayerMover, Coroutine> movementCoroutines = new Dictionary<PlayerMover, Coroutine>();
    private TurnManager turnManager;

    void Start()
    {
        mainCamera = GetComponent<Camera>();
        if (mainCamera == null)
            mainCamera = Camera.main;
            
        cameraTransform = transform;
        currentHeight = overviewHeight;
        
        // Calculate board boundaries if the size is left at 50 x 50
        if (boardSize == new Vector2(50f, 50f))
        {
            CalculateBoardBoundaries();
        }
        
        
        // The monitor only starts if a TurnManager exists when Start runs and auto-follow is on.
        turnManager = FindObjectOfType<TurnManager>();
        if (turnManager != null && autoFollowActivePlayer)
        {
            // Start monitoring the current player
            StartCoroutine(MonitorCurrentPlayer());
        }
        
        // Initial setup - compute the desired position
        SetOverviewPosition();
        
        // Track all players
        InitializePlayerTracking();
    }
    
    /// <summary>
    /// With no players assigned, every PlayerMover in the scene is used. Their order is not
    /// guaranteed to match turn order, so SetPlayerToFollowByIndex may then pick a different player
    /// than TurnManager's index.
    /// </summary>
    void InitializePlayerTracking()
    {
        // If we don't have player objects assigned, find them automatically
        if (playerObjects == null || playerObjects.Length == 0)
        {
            PlayerMover[] playerMovers = FindObjectsOfType<PlayerMover>();
            if (playerMovers.Length > 0)
            {
                playerObjects = new GameObject[playerMovers.Length];
                for (int i = 0; i < playerMovers.Length; i++)
                {
                    playerObjects[i] = playerMovers[i].gameObject;
                }
            }
        }
        
        // Set up tracking for each player
        if (playerObjects != null)
        {
            foreach (var playerObj in playerObjects)
            {
                if (playerObj != null)
                {
                    PlayerMover playerMover = playerObj.GetComponent<PlayerMover>();
                    if (playerMover != null)
                    {
                        // Register for move completed event
                        playerMover.OnMoveCompleted += HandlePlayerMoveCompleted;
                        
                        // Start monitoring this player for movement
                        Coroutine coroutine = StartCoroutine(CheckForPlayerMovement(playerMover));
                        movementCoroutines[playerMover] = coroutine;
                    }
                }
            }
        }
        
        // Find and set the first player as the initial camera target
        UpdateActivePlayer();
    }
    
    private void OnDestroy()
    {
        // Clean up coroutines and event listeners
        if (playerObjects != null)
        {
            foreach (var playerObj in playerObjects)
            {
                if (playerObj != null)
                {
                    PlayerMover playerMover = playerObj.GetComponent<PlayerMover>();
                    if (playerMover != null)
                    {
                        // Unsubscribes so movers that outlive the camera stop calling into it.
                        playerMover.OnMoveCompleted -= HandlePlayerMoveCompleted;
                    }
                }
            }
        }
        
        StopAllCoroutines();
    }

    void Update()
    {
        // The same velocity is shared by both branches, so switching target keeps the current
        // motion rather than stopping. Height always comes from currentHeight, never from the
        // player's y.
        if (isFollowingPlayer && currentPlayerTransform != null)
        {
            // Apply the followOffset to the player's position
            desiredPosition = currentPlayerTransform.position + followOffset;
            
            // Update our target position with the offset applied
            Vector3 targetPosition = new Vector3(
                desiredPosition.x,
                currentHeight,
                desiredPosition.z
            );
            
            // Use SmoothDamp for smoother transitions
            cameraTransform.position = Vector3.SmoothDamp(
                cameraTransform.position, 
                targetPosition, 
                ref velocity, 
                smoothTime
            );
        }
        else
        {
            // For overview mode, use the board center
            Vector3 targetPosition = new Vector3(
                boardCenter.x,
                currentHeight,
                boardCenter.z
            );
            
            cameraTransform.position = Vector3.SmoothDamp(
                cameraTransform.position,
                targetPosition,
                ref velocity,
                smoothTime
            );
        }
    }
    
    void LateUpdate()
    {
        // Apply offset again in LateUpdate to ensure the position
        // incorporates any final changes from the player's movement
        if (isFollowingPlayer && currentPlayerTransform != null)
        {
            desiredPosition = currentPlayerTransform.position + followOffset;
        }
    }

    // Calculate board boundaries based on waypoints
    private void CalculateBoardBoundaries()
    {
        // Leaves center, size and height unchanged when there is no BoardManager or no waypoints.
        BoardManager boardManager = FindObjectOfType<BoardManager>();
        if (boardManager != null)
        {
            Transform[] waypoints = boardManager.GetWaypoints();
            
            if (waypoints != null && waypoints.Length > 0)
            {
                // Find min and max positions to determine board boundaries
                Vector3 min = new Vector3(float.MaxValue, 0, float.MaxValue);
                Vector3 max = new Vector3(float.MinValue, 0, float.MinValue);
                
                foreach (var waypoint in waypoints)
                {
                    min.x = Mathf.Min(min.x, waypoint.position.x);
                    min.z = Mathf.Min(min.z, waypoint.position.z);
                    max.x = Mathf.Max(max.x, waypoint.position.x);
                    max.z = Mathf.Max(max.z, waypoint.position.z);
                }
                
                // Calculate board center
                boardCenter = (min + max) * 0.5f;
                
                // Calculate board size
                boardSize = new Vector2(max.x - min.x, max.z - min.z);
                
                // Add some padding around the board
                boardSize *= 1.2f;
                
                // Adjust overview height based on board size
                overviewHeight = Mathf.Max(boardSize.x, boardSize.y) * 0.8f;
            }
        }
    }

    // Move camera to overview position
    public void SetOverviewPosition()
    {
        isFollowingPlayer = false;
        
        desiredPosition = new Vector3(
            boardCenter.x,
            overviewHeight,
            boardCenter.z
        );
            
        // Use the SmoothZoomToOverviewMode coroutine instead of instant positioning
        StartCoroutine(SmoothZoomToOverviewMode());
    }
    
    // Smooth zoom from overview to follow height
    private System.Collections.IEnumerator SmoothZoomToFollowMode()
    {
        float startHeight = currentHeight;
        float timer = 0;
        
        while (timer < 1.0f)
        {
            timer += Time.deltaTime * zoomSpeed;
            currentHeight = Mathf.Lerp(startHeight, followHeight, timer);
            yield return null;
        }
        
        currentHeight = followHeight;
    }
    
    // Smooth zoom from follow height to overview
    private System.Collections.IEnumerator SmoothZoomToOverviewMode()
    {
        float startHeight = currentHeight;
        float timer = 0;
        
        while (timer < 1.0f)
        {
            timer += Time.deltaTime * zoomSpeed;
            currentHeight = Mathf.Lerp(startHeight, overviewHeight, timer);
            yield return null;
        }
        
        currentHeight = overviewHeight;
    }

    // Event handler for when a player move is completed
    private void HandlePlayerMoveCompleted()
    {
        SetOverviewPosition();
    }

    /// <summary>
    /// Polls every 0.1 s, so following can start up to 0.1 s after the move begins. It reacts only
    /// to the tracked player and only while in overview. The return to overview comes from
    /// OnMoveCompleted.
    /// </summary>
    private System.Collections.IEnumerator CheckForPlayerMovement(PlayerMover playerMover)
    {
        while (playerMover != null)
        {
            // Only respond if this is the current player
            if (playerMover.isMoving && !isFollowingPlayer && playerMover == currentPlayerMover)
            {
                currentPlayerMover = playerMover;
                currentPlayerTransform = playerMover.transform;
                isFollowingPlayer = true;
                
                // Start camera zoom to player
                StartCoroutine(SmoothZoomToFollowMode());
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
    
    
    /// <summary>
    /// Starting at -1 makes the first check always pick up the current player. The loop ends once
    /// the TurnManager is destroyed.
    /// </summary>
    private System.Collections.IEnumerator MonitorCurrentPlayer()
    {
        int lastPlayerIndex = -1;
        
        while (turnManager != null)
        {
            // Check if the current player has changed
            if (turnManager.currentPlayerIndex != lastPlayerIndex)
            {
                lastPlayerIndex = turnManager.currentPlayerIndex;
                
                // Update the active player based on the TurnManager
                UpdateActivePlayer();
            }
            
            yield return new WaitForSeconds(0.2f);
        }
    }
    
    /// <summary>
    /// Only changes the target and does not start following. An out-of-range index or null entry
    /// leaves the target as it was.
    /// </summary>
    private void UpdateActivePlayer()
    {
        if (turnManager != null && turnManager.players != null && 
            turnManager.currentPlayerIndex >= 0 && 
            turnManager.currentPlayerIndex < turnManager.players.Count)
        {
            // Get the current player from TurnManager
            PlayerMover currentActivePlayer = turnManager.players[turnManager.currentPlayerIndex];
            
            if (currentActivePlayer != null)
            {
                // Set this player as the target for camera following
                SetPlayerToFollow(currentActivePlayer.gameObject);
            }
        }
    }
    
    
    /// <summary>
    /// Does nothing until a target has been set.
    /// </summary>
    public void ForceFollowPlayer()
    {
        if (currentPlayerTransform != null)
        {
            isFollowingPlayer = true;
            StartCoroutine(SmoothZoomToFollowMode());
        }
    }
    
    /// <summary>
    /// Objects without a PlayerMover are ignored. isFollowingPlayer is left as is, so while
    /// following, the camera swings to the new target on the next Update.
    /// </summary>
    public void SetPlayerToFollow(GameObject newPlayerObject)
    {
        if (newPlayerObject == null) return;
        
        PlayerMover playerMover = newPlayerObject.GetComponent<PlayerMover>();
        if (playerMover == null) return;
        
        // Update our tracking
        currentPlayerMover = playerMover;
        currentPlayerTransform = newPlayerObject.transform;
        
    }
    
    
    public void SetPlayerToFollowByIndex(int playerIndex)
    {
        if (playerObjects != null && playerIndex >= 0 && playerIndex < playerObjects.Length)
        {
            GameObject playerObject = playerObjects[playerIndex];
            if (playerObject != null)
            {
                SetPlayerToFollow(playerObject);
            }
        }
    }
    
    
    public void FollowCurrentActivePlayer()
    {
        // The target must be updated first, or ForceFollowPlayer would zoom to the previous
        // player.
        UpdateActivePlayer();
        ForceFollowPlayer();
    }
}
