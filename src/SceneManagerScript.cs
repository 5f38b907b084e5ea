/*
 * Persistent music and ads object. It initializes Unity Ads if needed and shows a video ad on
 * every fifth Start, counted across all instances by the static cnt. It disables its AudioSource
 * when the music preference is 0, and destroys any later duplicate of itself.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class SceneManagerScript : MonoBehaviour {
    private static SceneManagerScript instance = null;
    public bool playRestartAnimation;
    private static int cnt;

    void Start() {
        if (!Advertisement.isInitialized) {
            Advertisement.Initialize("YOUR_GAME_ID");
        }
        cnt++;
        if (cnt % 5 == 0) {
            Advertisement.Show("video");
        }
        if (PlayerPrefs.GetInt("music", 1) == 0) {
            this.GetComponent<AudioSource>().enabled = false;
        }
        if (instance == null) { 
            instance = this;
        }
        else if (instance != this) { 
            Destroy(this.gameObject);
        }   
        DontDestroyOnLoad(this);
    }
    
}
