/*
 * Plays sound effects through one AudioSource fetched from the same object at startup. Each public
 * method first checks the saved "sounds" preference, so one stored setting mutes every effect
 * without changing callers.
 */
using UnityEngine;

public class SoundManagerScript : MonoBehaviour {

    /// <summary>
    /// Every play method shares this source, so starting a new effect replaces its clip and cuts
    /// off whichever effect is still playing.
    /// </summary>
    AudioSource audioSource;
    public AudioClip buttonSound;
    public AudioClip pauseButtonSound;
    public AudioClip goldenCubeSound;
    public AudioClip impactSound;
    public AudioClip powerUpSound;
    public AudioClip storeSound1;
    public AudioClip storeSound2;

    void Start () {

        // The field stays null until Start runs, so a play call made earlier has no source to use.
        audioSource = GetComponent<AudioSource>();
    }

    public void playButtonSound() {

        // A missing key counts as 1, so sound is on by default; any other stored value silences
        // this and every other effect.
        if (PlayerPrefs.GetInt("sounds", 1) == 1) {

            audioSource.clip = buttonSound;
            audioSource.Play();
        }
    }

    public void playPauseButtonSound() {

        if (PlayerPrefs.GetInt("sounds", 1) == 1) {

            audioSource.clip = pauseButtonSound;
            audioSource.Play();
        }
    }

    public void playGoldenCubeSound() {

        if (PlayerPrefs.GetInt("sounds", 1) == 1) {

            audioSource.clip = goldenCubeSound;
            audioSource.Play();
        }
    }

    public void playImpactSound() {

        if (PlayerPrefs.GetInt("sounds", 1) == 1) {

            audioSource.clip = impactSound;
            audioSource.Play();
        }
    }

    public void PlayPowerUpSound() {

        if (PlayerPrefs.GetInt("sounds", 1) == 1) {

            audioSource.clip = powerUpSound;
            audioSource.Play();
        }
    }

    public void PlayStoreSound1() {

        if (PlayerPrefs.GetInt("sounds", 1) == 1) {

            audioSource.clip = storeSound1;
            audioSource.Play();
        }
    }

    public void PlayStoreSound2() {

        if (PlayerPrefs.GetInt("sounds", 1) == 1) {

            audioSource.clip = storeSound2;
            audioSource.Play();
        }
    }

}
