using UnityEngine;

/// <summary>
/// Plays the background music, and answers whether sound is muted. The first one is kept across
/// scenes, as AdController is.
/// </summary>
public class MusicController : MonoBehaviour {

    public static MusicController instance;
    public AudioSource music;

    void Awake() {
        DontDestroyOnLoad(this);

        if (FindObjectsOfType(GetType()).Length > 1) {
            // A scene loaded after a loss starts the kept music again.
            instance.PlayMusic();
            Destroy(gameObject);
        } else {
            instance = this;
        }
    }

    void Start() {
        PlayMusic();
    }

    private void PlayMusic() {
        if (!IsSoundMuted() && !music.isPlaying) {
            music.Play();
        }
    }

    public static bool IsSoundMuted() {
        return PlayerPrefs.HasKey("soundMuted");
    }

    public static void Lose() {
        if (instance != null) {
            instance.music.Stop();
        }
    }
}
