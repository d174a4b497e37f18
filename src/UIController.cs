using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game screen's texts and panels, reached through the static methods.
/// </summary>
public class UIController : MonoBehaviour {

    public static UIController instance;

    public Text scoreText;
    public Text scoreAdditionText;
    public Text scoreMultiplierText;
    public Text highScoreText;
    public GameObject newHighScoreBadge;
    public GameObject losePanel;
    public GameObject loseElements;
    public GameObject menuButton;
    public GameObject menu;

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// The addition has gone into the score, so its text is cleared.
    /// </summary>
    public static void SetScore(int score) {
        instance.scoreText.text = score.ToString();
        instance.scoreAdditionText.text = "";
    }

    public static void SetScoreAddition(int scoreAddition) {
        instance.scoreAdditionText.text = "+" + scoreAddition;
    }

    /// <summary>
    /// 1 is a single track and 0 clears, so only a real bonus shows.
    /// </summary>
    public static void SetScoreMultiplier(int scoreMultiplier) {
        instance.scoreMultiplierText.text = scoreMultiplier > 1 ? "×" + scoreMultiplier : "";
    }

    public static void SetHighScore(int highScore, bool isNew) {
        instance.highScoreText.text = highScore.ToString();
        instance.newHighScoreBadge.SetActive(isNew);
    }

    public static void Lose() {
        instance.losePanel.SetActive(true);
    }

    public static void EnableLoseElements() {
        instance.loseElements.SetActive(true);
    }

    public static void DisableMenu() {
        instance.menuButton.SetActive(false);
        instance.menu.SetActive(false);
    }

    public static void CloseMenu() {
        instance.menu.SetActive(false);
    }
}
