/*
 * Submits scores to one leaderboard and opens the platform's leaderboard screen through Unity's
 * Social API; SubmitScore takes the id from the instance that Awake stores, so Awake must run
 * first.
 */
using UnityEngine;

/// <summary>
/// The game's leaderboard, through the engine's Social API.
/// </summary>
public class SocialController : MonoBehaviour {

    public static SocialController instance;
    public string leaderboardId = "YOUR_LEADERBOARD_ID";

    void Awake() {
        instance = this;
    }

    public static void SubmitScore(int score) {
        Social.ReportScore(score, instance.leaderboardId, success => {
            if (!success) {
                Debug.Log("Failed to report score " + score);
            }
        });
    }

    public static void ShowHighScores() {
        Social.ShowLeaderboardUI();
    }
}
