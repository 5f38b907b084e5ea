/*
 * Drives the player cube. Each FixedUpdate turns the mode, manual play or automatic menu demo,
 * into a steering direction and a forward speed, sets the Rigidbody2D velocity from them and
 * clamps x to the track. In manual mode speed grows with distance; in auto mode the cube dodges
 * obstacles just ahead by picking a free pair of columns. Triggers collect cubes and end the run
 * on an obstacle hit, handing off to UI_Manager and SoundManagerScript.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerScript : MonoBehaviour {

    public Text distanceText, nrOfGoldenCubesText;
    public ButtonAnimation pauseButton;

    Vector3 mouse;
    Camera mainCamera;

    public bool paused;

    /// <summary>
    /// Track width and cube width in world units; x is treated as the cube's left edge, kept in
    /// 0..10.
    /// </summary>
    private readonly float SCREEN_WIDTH = 12, CUBE_WIDTH = 2;
    /// <summary>
    /// One flag per one-unit column for autoMode; index 12 is only read as cubeTargetX + 1 when the
    /// target is 11.
    /// </summary>
    private readonly bool[] paths = new bool[13];
    public bool alive = true, manual;

    public float speed;
    private int move, cubeTargetX = 5;
    private Rigidbody2D rb2D;
    /// <summary>
    /// distance0 is the y where manual play started, latched once through distanceOk; distance is
    /// the rise since then divided by 8.
    /// </summary>
    private float distance0, distance;
    private bool distanceOk;
    private int nrOfGoldenCubesCollected;
    public bool magnet, multiplier, boost, invisibility;
    public float boostSpeed;
    private Vector2 lastPosition;
    public bool playingReviveAnimation;

    private void Awake() {
        this.mainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
        this.rb2D = this.GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Runs whatever pauseStatus is, but only during a live, unpaused manual run.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        if (this.manual && this.alive && !this.paused) {
            GameObject.Find("Canvas").GetComponent<UI_Manager>().PlayAnimation("PauseButtonAnimation");
        }
    }

    private void FixedUpdate() {
        // Saved before moving, for the pull-back on a fatal hit.
        this.lastPosition = this.rb2D.position;
        if (this.alive && !this.paused) { 
            this.move = 0;
            if (this.manual) {
                if (!this.distanceOk) {
                    this.distanceOk = true;
                    this.distance0 = this.transform.position.y;
                }
                this.distance = (this.transform.position.y - this.distance0) / 8;

                // Speed rises from 5 to 6.5 over the first 2 units of distance, then more slowly
                // to 9, reached at distance 50. Both pieces give 6.5 at distance 2.
                if (this.distance <= 2) {
                    this.speed = Mathf.Clamp(0.75f * this.distance + 5, 0, 6.5f);
                }
                else {
                    this.speed = Mathf.Clamp(0.052083332f * this.distance + 6.3958335f, 6.5f, 9);
                }
                this.distanceText.text = ((int) this.distance).ToString();
                this.manualMode();
            }
            else {
                this.autoMode();
            }
            // Sideways speed is speed clamped to 5.5..7.5 and multiplied by 1.1, and forward speed
            // adds boostSpeed. Example: speed 9 with move 1 gives an x velocity of 8.25.
            this.rb2D.velocity = new Vector2(Mathf.Clamp(this.speed, 5.5f, 7.5f) * 1.1f * this.move, this.speed + this.boostSpeed);
        }
        else {
            // When dead or paused the cube stops, while the clamp below still runs.
            this.rb2D.velocity = new Vector2(0, 0);
        }

        // The 0..10 range is shifted back by 0.02 of the x velocity. Example: an x velocity of
        // 8.25 gives safe 0.165 and a range of -0.165..9.835.
        float safe = this.rb2D.velocity.x * 0.02f;
        this.rb2D.position = new Vector3(Mathf.Clamp(this.rb2D.position.x, -safe, this.SCREEN_WIDTH - this.CUBE_WIDTH - safe), this.rb2D.position.y, 0);
    }

    private void manualMode() {
        // A held pointer steers toward the half of the view it is in, unless the pause button is
        // held down. The arrow keys are checked last, so they override, and right wins when both
        // are held.
        if (Input.GetMouseButton(0) && !this.pauseButton.isClicked()) {
            this.mouse.Set(Input.mousePosition.x, Input.mousePosition.z, 0);
            this.mouse = this.mainCamera.ScreenToWorldPoint(this.mouse);
            if (this.mouse.x < this.SCREEN_WIDTH / 2) {
                this.move = -1;
            }
            else {
                this.move = 1;
            }
        }
        if (Input.GetKey(KeyCode.LeftArrow)) {
            this.move = -1;
        }
        if (Input.GetKey(KeyCode.RightArrow)) {
            this.move = +1;
        }
    }

    private void autoMode() {
        for (int i = 0; i < this.paths.Length; i++) {
            this.paths[i] = false;
        }

        foreach(GameObject obstacle in GameObject.FindGameObjectsWithTag("ObstacleTag")) {
            // Only back-layer obstacles less than 4 units ahead count; each marks its truncated x
            // column and the next one, when within 0..11.
            if (obstacle.transform.GetComponent<SpriteRenderer>().sortingLayerName == "ObstaclesBack") {
                if (obstacle.transform.position.y > this.transform.position.y) {
                    if (obstacle.transform.position.y < this.transform.position.y + 4) {
                        int x = (int)obstacle.transform.position.x;
                        if (x >= 0 && x <= 11) {
                            this.paths[x] = true;
                        }
                        x += 1;
                        if (x >= 0 && x <= 11) {
                            this.paths[x] = true;
                        }
                    }
                }
            }
        }

        // The path is blocked if either target column is marked, or the column on either side of
        // them where that column exists.
        if (this.paths[this.cubeTargetX] || this.paths[this.cubeTargetX + 1] || 
            (this.cubeTargetX > 0 && this.paths[this.cubeTargetX - 1]) || (this.cubeTargetX < 10 && this.paths[this.cubeTargetX + 2])) {

            int aux1 = this.cubeTargetX, aux2 = this.cubeTargetX;
            bool stanga = false, dreapta = false;

            while (aux1 > 1) {
                aux1--;
                if (!this.paths[aux1] && !this.paths[aux1 + 1]) {
                    stanga = true;
                    break;
                }
            }
            while (aux2 < 10) {
                aux2++;
                if (!this.paths[aux2] && !this.paths[aux2 + 1]) {
                    dreapta = true;
                    break;
                }
            }
            // Steps one more column away from the gap found on each side, the right one no further
            // than the last column that paths can check. Ties go right.
            aux1--;
            aux2 = Mathf.Min(aux2 + 1, this.paths.Length - 2);
            // Example: target 5 with columns 4..7 marked finds left gap 2 and right gap 8, stepped
            // out to 1 and 9. Both are 4 away, so the tie picks 9. With no left gap the right
            // value is taken, which is 11 if the right scan also failed.
            if (stanga) {
                if (dreapta) {
                    if (this.cubeTargetX - aux1 < aux2 - this.cubeTargetX) {
                        this.cubeTargetX = aux1;
                    }
                    else {
                        this.cubeTargetX = aux2;
                    }
                }
                else {
                    this.cubeTargetX = aux1;
                }
            }
            else {
                this.cubeTargetX = aux2;
            }
        }

        if (Mathf.Abs(this.cubeTargetX - this.transform.position.x) > 0.1f) {
            if (this.cubeTargetX < this.transform.position.x) {
                this.move = -1;
            }
            else {
                this.move = 1;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other) {
        // Golden cubes are deactivated, not destroyed, and LevelScript destroys them on its next
        // build. A multiplier doubles both the run count and the saved total.
        if (other.gameObject.tag == "GoldenCubeTag") {
            other.gameObject.SetActive(false);
            this.nrOfGoldenCubesCollected++;

            PlayerPrefs.SetInt("numberOfGoldenCubes", PlayerPrefs.GetInt("numberOfGoldenCubes", 0) + 1);
            if (this.multiplier) {
                this.nrOfGoldenCubesCollected++;
                PlayerPrefs.SetInt("numberOfGoldenCubes", PlayerPrefs.GetInt("numberOfGoldenCubes", 0) + 1);
            }
            this.nrOfGoldenCubesText.text = "x" + this.nrOfGoldenCubesCollected;
            GameObject.Find("Canvas").GetComponent<SoundManagerScript>().playGoldenCubeSound();
        }
        if (other.gameObject.tag == "MagnetCubeTag") {
            other.gameObject.SetActive(false);
            // Plays the animation named by power-up type and saved level, e.g. Magnet2 for a
            // magnet value of 2.
            this.GetComponent<Animation>().Play("Magnet" + PlayerPrefs.GetInt("magnet"));
            GameObject.Find("Canvas").GetComponent<SoundManagerScript>().PlayPowerUpSound();
        }
        if (other.gameObject.tag == "MultiplierCubeTag") {
            other.gameObject.SetActive(false);
            this.GetComponent<Animation>().Play("Multiplier" + PlayerPrefs.GetInt("multiplier"));
            GameObject.Find("Canvas").GetComponent<SoundManagerScript>().PlayPowerUpSound();
        }
        if (other.gameObject.tag == "BoostCubeTag") {
            other.gameObject.SetActive(false);
            this.GetComponent<Animation>().Play("Boost" + PlayerPrefs.GetInt("boost"));
            GameObject.Find("Canvas").GetComponent<SoundManagerScript>().PlayPowerUpSound();
        }
        if (other.gameObject.tag == "InvisibilityCubeTag") {
            other.gameObject.SetActive(false);
            this.GetComponent<Animation>().Play("Invisibility" + PlayerPrefs.GetInt("invisibility"));
            GameObject.Find("Canvas").GetComponent<SoundManagerScript>().PlayPowerUpSound();
        }

        // A fatal hit needs a live manual run, a real bounds overlap, an obstacle outside
        // ObstaclesTop, and no boost, invisibility or revive animation.
        if (other.gameObject.tag == "ObstacleTag" && this.alive && this.manual) {
            if (this.GetComponent<Collider2D>().bounds.Intersects(other.bounds) && other.gameObject.GetComponent<Renderer>().sortingLayerName != "ObstaclesTop" && !this.boost && !this.invisibility && !this.playingReviveAnimation) {     
                // Pulls the cube 40% back toward its last position. Example: y 100 with a last y
                // of 99.8 becomes 99.92.
                this.rb2D.position = this.rb2D.position * 0.6f + this.lastPosition * 0.4f;
                this.alive = false;
                GameObject.Find("Canvas").GetComponent<UI_Manager>().SetGameOverPanel();
                GameObject.Find("Canvas").GetComponent<SoundManagerScript>().playImpactSound();
            }
        }
    }

    public Rigidbody2D getRb2D() {
        return this.rb2D;
    }
    
    public float GetDistance() {
        return this.distance;
    }

    public float GetSpeed() {
        return this.speed;
    }

    public void PausePlayer() {
        this.paused = true;
        // Setting every animation state to speed 0 freezes running power-up animations;
        // ResumePlayer sets them to 1, not to any earlier speed.
        foreach (AnimationState animationState in this.GetComponent<Animation>()) { 
            animationState.speed = 0;
        }
    }

    public void ResumePlayer() {
        this.paused = false;
        foreach (AnimationState animationState in this.GetComponent<Animation>()) { 
            animationState.speed = 1;
        }
    }

    public void Revive() {
        this.alive = true;
        this.GetComponent<Animation>().Play("ReviveAnimation");
    }
    
}
