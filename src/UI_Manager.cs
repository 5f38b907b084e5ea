/*
 * Drives the game's canvas: it plays canvas animations, forwards button presses to the
 * PlayerScript on the object named "Player", and saves settings, high score, golden cubes and
 * upgrade levels through PlayerPrefs. A game over runs through SetGameOverPanel, which records the
 * distance and may start the continue timer. Pressing continue calls ShowAd, and its callback
 * HandleShowResult revives the player only after a finished rewarded video. The store reads
 * upgrade levels 0 to 5, prices them through the prices table and redraws with SetStorePanel after
 * each purchase. Most objects are looked up by name with GameObject.Find on every call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class UI_Manager : MonoBehaviour {

	public GameObject newBest;
	public GameObject distanceTextGameOver;
	public GameObject bestTextGameOver;
	public GameObject bestPanel;
	public GameObject settingsPanel;
	public GameObject soundsButton, musicButton;
	public GameObject storePanel;
	public GameObject numberOfGoldenCubesStore;
	public GameObject magnet, multiplier, boost, invisibility;
	public Button continueButton;

	public float saturationAmount = 1f;
	private Animation canvasAnimation;
	/// <summary>
	/// The price of the next level, indexed by the current upgrade level 0 to 5. Index 5 is the
	/// maxed level, and its 0 entry is never charged because purchases stop at 5.
	/// </summary>
	int[] prices = new int[]{100, 200, 300,400,500,0};

	// Use this for initialization
	void Start () {
		// Cached here for PlayAnimation, SetGameOverPanel and HandleShowResult, which assume Start
		// has already run.
		canvasAnimation = GetComponent<Animation> ();
	}

	public void PlayAnimation(string animationName){
		// A request made while any clip is still playing is dropped, not queued.
		if (!canvasAnimation.isPlaying) {
			canvasAnimation.Play (animationName);
		}
	}

	public void ActivateManualPlayer(){
		GameObject.Find ("Player").GetComponent<PlayerScript> ().manual = true;
	}


	public void PausePlayer(){
		GameObject.Find("Player").GetComponent<PlayerScript>().PausePlayer();
	}

	public void ResumePlayer(){
		GameObject.Find("Player").GetComponent<PlayerScript>().ResumePlayer();
	}

	public void RevivePlayer(){
		GameObject.Find ("Player").GetComponent<PlayerScript> ().Revive ();
	}


	//BUTTON EVENTS
	public void HowToPlayPanelEvent(){
		// On the first call only, this marks the game as played and shows the tutorial without
		// enabling manual control. Later calls go straight to manual control.
		if (PlayerPrefs.GetInt ("hasPlayedBefore", 0) == 0) {
			PlayerPrefs.SetInt ("hasPlayedBefore", 1);
			GetComponent<Animation> ().Play ("HowToPlayAnimation");
		} else {
			ActivateManualPlayer ();
		}
	}


	public void RestartEvent(){
		// Set before the reload so RestartIntroAnimationEvent can play the restart intro once and
		// then clear the flag.
		GameObject.Find ("SceneManager").GetComponent<SceneManagerScript> ().playRestartAnimation = true;
		UnityEngine.SceneManagement.SceneManager.LoadScene ("GameScene");
	}

	public void RestartIntroAnimationEvent(){		
		if (GameObject.Find ("SceneManager").GetComponent<SceneManagerScript> ().playRestartAnimation) {
			GetComponent<Animation> ().Play ("RestartIntroAnimation");
			GameObject.Find ("SceneManager").GetComponent<SceneManagerScript> ().playRestartAnimation = false;
		}
	}

	public void NewSceneEvent(){
		UnityEngine.SceneManagement.SceneManager.LoadScene ("GameScene");
	}



	//////
	public void SetGameOverPanel(){
		// The distance is truncated to an int before it is compared and stored, so 120.9 becomes
		// 120.
		int currentDistance = (int)GameObject.Find ("Player").GetComponent<PlayerScript> ().GetDistance ();
		distanceTextGameOver.GetComponent<Text> ().text = currentDistance.ToString();
		// Only a strictly lower distance keeps the old best. A tie, such as 120 against a stored
		// 120, takes the new-best branch and writes the same value again.
		if (currentDistance < PlayerPrefs.GetInt ("highscore", 0)) {
			bestTextGameOver.GetComponent<Text> ().text = PlayerPrefs.GetInt ("highscore", 0).ToString ();
		} else {
			bestPanel.SetActive (false);
			newBest.SetActive (true);
			PlayerPrefs.SetInt ("highscore", currentDistance);
		}

		// Once HandleShowResult has set interactable to false, this branch keeps the continue
		// option off, so the button offers a rewarded revive only once while it keeps that state.
		if (Advertisement.IsReady ("rewardedVideo") && continueButton.interactable){
			continueButton.GetComponent<Animation>().Play("TimerAnimation");
		} else{
			continueButton.interactable = false;
		}

		canvasAnimation.Play ("GameOverAnimation");
	}

	void ActivateSaturation(){
		GameObject.Find ("MainCamera").GetComponent<RenderImage> ().enabled = true;
	}
	void DeactivateSaturation(){
		GameObject.Find ("MainCamera").GetComponent<RenderImage> ().enabled = false;
	}

	///////
	public void SoundsButtonPressed(){
		// The default of 1 means sounds are on. Turning them back on restores full opacity, and
		// the dimming while they are off is left to LateUpdate.
		if (PlayerPrefs.GetInt ("sounds", 1) == 0) {
			PlayerPrefs.SetInt ("sounds", 1);
			soundsButton.GetComponent<Text> ().color = new Color (0, 0, 0, 1);
		} else {
			PlayerPrefs.SetInt ("sounds", 0);
		}
	}
	public void MusicButtonPressed(){
		if (PlayerPrefs.GetInt ("music", 1) == 0) {
			PlayerPrefs.SetInt ("music", 1);
			musicButton.GetComponent<Text> ().color = new Color (0, 0, 0, 1);
			// Music also switches the AudioSource on the SceneManager object on or off.
			GameObject.Find ("SceneManager").GetComponent<AudioSource> ().enabled = true;
		} else {
			PlayerPrefs.SetInt ("music", 0);
			GameObject.Find ("SceneManager").GetComponent<AudioSource> ().enabled = false;
		}
	}

	public void ResetButtonPressed(){
		// Erases every saved key, including high score, golden cubes and upgrade levels, then
		// restores the on-state label colours and music that the defaults imply.
		PlayerPrefs.DeleteAll ();
		soundsButton.GetComponent<Text> ().color = new Color (0, 0, 0, 1);
		musicButton.GetComponent<Text> ().color = new Color (0, 0, 0, 1);
		GameObject.Find ("SceneManager").GetComponent<AudioSource> ().enabled = true;
	}

	void LateUpdate(){
		if (settingsPanel.activeInHierarchy){
			if (PlayerPrefs.GetInt ("sounds", 1) == 0) {
				// While a setting is off, alpha is capped at 0.5 every frame so the label looks
				// dimmed. An alpha that is already lower is kept.
				soundsButton.GetComponent<Text> ().color = new Color (0, 0, 0, Mathf.Clamp(soundsButton.GetComponent<Text> ().color.a,0f,0.5f));
			}
			if (PlayerPrefs.GetInt ("music", 1) == 0) {
				musicButton.GetComponent<Text> ().color = new Color (0, 0, 0, Mathf.Clamp(musicButton.GetComponent<Text> ().color.a,0f,0.5f));
			}
		}
	}

	/////STORE
	public void SetStorePanel(){
		numberOfGoldenCubesStore.GetComponent<Text> ().text = "x" + PlayerPrefs.GetInt ("numberOfGoldenCubes", 0).ToString ();

		//Magnet
		magnet.transform.GetChild (1).GetChild (0).GetComponent<RectTransform> ().sizeDelta = new Vector2 (PlayerPrefs.GetInt ("magnet", 0) * 129, 55);
		// The bar width set just before is the level times 129, so level 3 gives 387. This label
		// shows the next price, for example prices[3] = 400, and it is hidden at the maximum level
		// 5.
		magnet.transform.GetChild (1).GetChild (2).GetComponent<Text> ().text = "x" + prices[PlayerPrefs.GetInt ("magnet", 0)];
		if (PlayerPrefs.GetInt ("magnet", 0) == 5) {
			magnet.transform.GetChild (1).GetChild (2).gameObject.SetActive (false);
		} else {
			magnet.transform.GetChild (1).GetChild (2).gameObject.SetActive (true);
		}

		//Multiplier
		multiplier.transform.GetChild (1).GetChild (0).GetComponent<RectTransform> ().sizeDelta = new Vector2 (PlayerPrefs.GetInt ("multiplier", 0) * 129, 55);
		// Multiplier, boost and invisibility repeat the same layout: child 1 holds the bar at
		// index 0 and the price label at index 2.
		multiplier.transform.GetChild (1).GetChild (2).GetComponent<Text> ().text = "x" + prices[PlayerPrefs.GetInt ("multiplier", 0)];
		if (PlayerPrefs.GetInt ("multiplier", 0) == 5) {
			multiplier.transform.GetChild (1).GetChild (2).gameObject.SetActive (false);
		} else {
			multiplier.transform.GetChild (1).GetChild (2).gameObject.SetActive (true);
		}

		//Boost
		boost.transform.GetChild (1).GetChild (0).GetComponent<RectTransform> ().sizeDelta = new Vector2 (PlayerPrefs.GetInt ("boost", 0) * 129, 55);
		boost.transform.GetChild (1).GetChild (2).GetComponent<Text> ().text = "x" + prices[PlayerPrefs.GetInt ("boost", 0)];
		if (PlayerPrefs.GetInt ("boost", 0) == 5) {
			boost.transform.GetChild (1).GetChild (2).gameObject.SetActive (false);
		} else {
			boost.transform.GetChild (1).GetChild (2).gameObject.SetActive (true);
		}

		//Invisibility
		invisibility.transform.GetChild (1).GetChild (0).GetComponent<RectTransform> ().sizeDelta = new Vector2 (PlayerPrefs.GetInt ("invisibility", 0) * 129, 55);
		invisibility.transform.GetChild (1).GetChild (2).GetComponent<Text> ().text = "x" + prices[PlayerPrefs.GetInt ("invisibility", 0)];
		if (PlayerPrefs.GetInt ("invisibility", 0) == 5) {
			invisibility.transform.GetChild (1).GetChild (2).gameObject.SetActive (false);
		} else {
			invisibility.transform.GetChild (1).GetChild (2).gameObject.SetActive (true);
		}
	}

	public void StoreButtonPressed(string storeButtonName){
		// The argument is used directly as the PlayerPrefs key of the upgrade level. At level 2
		// with 350 cubes, the price of 300 is paid, leaving 50 cubes and raising the level to 3.
		// At level 5, or with too few cubes, only the failure sound plays.
		if (PlayerPrefs.GetInt (storeButtonName, 0) != 5 &&
		    PlayerPrefs.GetInt ("numberOfGoldenCubes", 0) >= prices[PlayerPrefs.GetInt (storeButtonName, 0)]) {
			PlayerPrefs.SetInt ("numberOfGoldenCubes", PlayerPrefs.GetInt ("numberOfGoldenCubes", 0) - prices[PlayerPrefs.GetInt (storeButtonName, 0)]);
			PlayerPrefs.SetInt (storeButtonName, PlayerPrefs.GetInt (storeButtonName, 0) + 1);
			GetComponent<SoundManagerScript> ().PlayStoreSound1 ();
			// Redraws the cube count, bars and prices from the newly saved values.
			SetStorePanel ();
		} else {
			GetComponent<SoundManagerScript> ().PlayStoreSound2 ();
		}


	}

	public void RateButtonPressed(){
		Application.OpenURL ("market://details?id=com.example.cube");
	}



	public void ShowAd () {
		string zoneId = "rewardedVideo";
		ShowOptions options = new ShowOptions ();
		// The result arrives later, in HandleShowResult.
		options.resultCallback = HandleShowResult;
		Advertisement.Show (zoneId, options);
	}

	void HandleShowResult(ShowResult result){
		// A skipped or failed video leaves the player dead and changes nothing.
		if (result == ShowResult.Finished) {
			canvasAnimation.Play ("RevivePlayerAnimation");
			GameObject.Find ("Player").GetComponent<PlayerScript> ().Revive ();
			// After the revive, the magnet and multiplier power-ups are cleared and the Player's
			// first two children are hidden.
			GameObject.Find ("Player").GetComponent<PlayerScript> ().magnet = false;
			GameObject.Find ("Player").GetComponent<PlayerScript> ().multiplier = false;
			GameObject.Find ("Player").transform.GetChild (0).gameObject.SetActive (false);
			GameObject.Find ("Player").transform.GetChild (1).gameObject.SetActive (false);
			continueButton.GetComponent<Animation> ().Stop ();
			// The timer animation is stopped, its time is zeroed and the button is disabled, so
			// SetGameOverPanel will not offer another revive while the button stays
			// non-interactable.
			continueButton.transform.GetChild (0).GetComponent<ContinueButtonTimerScript> ().timerTime = 0;
			continueButton.interactable = false;
			GameObject.Find ("MainCamera").GetComponent<MainCameraScript> ().ResetShakeAnimation ();
		}
	}

}
