/*
 * Counts collisions with colliders tagged "Player" as goals and rewrites the goalCounter text
 * every frame, so the display keeps up with the count.
 */
using UnityEngine;
using TMPro;

public class BallCollision : MonoBehaviour
{
    public int goals;

    [SerializeField] public TMP_Text goalCounter;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        goalCounter.text = "GOALS: " + goals.ToString();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Player")
        {
            goals += 1;
            Debug.Log($"Goals: {goals}");
        }
    }
}
