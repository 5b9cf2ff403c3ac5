/*
 * Counts TimeLimit down each frame and shows it as mm:ss; once it reaches zero, it sets the return
 * flag and loads the Board scene a single time.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class Timer : MonoBehaviour
{
    public float TimeLimit = 15f;
    public TextMeshProUGUI timerText;

    private bool timerIsRunning;

    void Start()
    {
        timerIsRunning = true;
    }

    void Update()
    {
        if (timerIsRunning)
        {
            if (TimeLimit > 0)
            {
                // The last tick can take TimeLimit below zero, and UpdateTimerText then shows
                // 00:00 instead of a negative seconds count.
                TimeLimit -= Time.deltaTime;
                UpdateTimerText();
            }
            else
            {
                TimeLimit = 0;
                // Clearing the flag stops OnTimerEnd from running again on later frames.
                timerIsRunning = false;
                OnTimerEnd();
            }
        }
    }

    void UpdateTimerText()
    {
        // For 75.4 seconds this gives 1 and 15, shown as 01:15.
        float minutes = Mathf.FloorToInt(TimeLimit / 60);
        float seconds = Mathf.FloorToInt(TimeLimit % 60);

        timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);

        if (TimeLimit < 0)
        {
            timerText.text = "00:00";
        }
    }

    void OnTimerEnd()
    {
        Debug.Log("Timer has ended!");
        // The return flag goes to DataManager, where the board reads it. No bonus points are saved
        // when time runs out.
        DataManager.Instance.ReturningFromMinigame = true;
        Debug.Log("Set ReturningFromMinigame flag to 1");
        SceneManager.LoadScene("Board");
    }
}
