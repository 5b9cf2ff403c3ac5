using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the board: its waypoints, the links of forks and joins, the tile effects and the
/// crossroad choice buttons.
/// </summary>
public class BoardManager : MonoBehaviour
{
    [System.Serializable]
    public class WaypointLink
    {
        public int fromWaypoint;
        public int[] toWaypoints;
    }

    [System.Serializable]
    public class TileEffect
    {
        public int waypointIndex;
        public int points; // A negative amount takes points
        public string minigameSceneName; // Optional minigame loaded on landing
    }

    [Header("Board Layout")]
    public Transform[] waypoints; // In index order
    public int startWaypointIndex = 0;
    [Tooltip("Forks and joins; a waypoint without a link leads to the next index")]
    public List<WaypointLink> links = new List<WaypointLink>();

    [Header("Tiles")]
    public List<TileEffect> tileEffects = new List<TileEffect>();

    [Header("Crossroad UI")]
    public Button[] choiceButtons; // One per branch, hidden until a choice is needed

    // Each player's previous waypoint, so a move never goes back
    public Dictionary<PlayerMover, int> playerPreviousWaypoints = new Dictionary<PlayerMover, int>();

    private PlayerMover choosingPlayer;
    private int choiceMovesRemaining;
    private List<int> choiceWaypoints = new List<int>();

    public Transform[] GetWaypoints()
    {
        return waypoints;
    }

    public int GetStartWaypointIndex()
    {
        return startWaypointIndex;
    }

    public void TrackPlayerMovement(PlayerMover player, int fromWaypoint, int toWaypoint)
    {
        playerPreviousWaypoints[player] = fromWaypoint;
    }

    public List<int> GetValidNextWaypoints(int currentWaypoint, int previousWaypoint)
    {
        List<int> nextWaypoints = new List<int>();
        WaypointLink link = links.Find(l => l.fromWaypoint == currentWaypoint);
        if (link != null)
        {
            nextWaypoints.AddRange(link.toWaypoints);
        }
        else if (currentWaypoint + 1 < waypoints.Length)
        {
            // The last waypoint leads nowhere
            nextWaypoints.Add(currentWaypoint + 1);
        }
        nextWaypoints.Remove(previousWaypoint);
        return nextWaypoints;
    }

    public void ShowCrossroadChoice(int waypointIndex, PlayerMover player, int movesRemaining)
    {
        int previousWaypoint;
        if (!playerPreviousWaypoints.TryGetValue(player, out previousWaypoint))
        {
            previousWaypoint = -1;
        }

        choosingPlayer = player;
        choiceMovesRemaining = movesRemaining;
        choiceWaypoints = GetValidNextWaypoints(waypointIndex, previousWaypoint);

        // Show one button per branch
        for (int i = 0; i < choiceButtons.Length; i++)
        {
            choiceButtons[i].gameObject.SetActive(i < choiceWaypoints.Count);
        }
        Debug.Log($"Crossroad at waypoint {waypointIndex}: choose a direction");
    }

    // Called by the choice buttons
    public void ChooseDirection(int choice)
    {
        foreach (Button button in choiceButtons)
        {
            button.gameObject.SetActive(false);
        }

        // The chosen waypoint is the first of the remaining steps
        Debug.Log($"Direction chosen: waypoint {choiceWaypoints[choice]}");
        choosingPlayer.ContinueMovement(choiceWaypoints[choice], choiceMovesRemaining - 1);
    }

    public void HandleTileEffect(int waypointIndex, PlayerMover player)
    {
        foreach (TileEffect tile in tileEffects)
        {
            if (tile.waypointIndex != waypointIndex)
            {
                continue;
            }

            if (tile.points != 0)
            {
                Debug.Log($"Points tile: {tile.points}");
                player.AddPoints(tile.points);
            }

            if (!string.IsNullOrEmpty(tile.minigameSceneName))
            {
                player.LoadMinigame(tile.minigameSceneName);
            }
        }
    }
}
