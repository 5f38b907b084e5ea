/*
 * Fills one of two stacked background sections with a random obstacle layer and, during manual
 * play, with golden cubes and an occasional power-up cube. Each section watches the player in
 * FixedUpdate. Once the player has passed it, the section jumps two section heights up, over its
 * partner, and rebuilds itself, so the two sections leapfrog endlessly. Cubes go to random grid
 * cells, redrawn until their sprite overlaps no obstacle or golden cube. The partner's
 * hasPowerUpCube keeps both sections from holding a power-up at once.
 */
using UnityEngine;

public class LevelScript : MonoBehaviour {

    private LevelManagerScript levelManagerScript;
    private PlayerScript playerScript;

    private GameObject obstaclesLayer;
    /// <summary>
    /// Sized for the most cubes one build places, since Random.Range(3, 5) yields 3 or 4.
    /// </summary>
    private readonly GameObject[] goldenCubes = new GameObject[5];
    private GameObject powerUpCube;
    /// <summary>
    /// How many entries of goldenCubes the last build filled, so the next build destroys exactly
    /// those.
    /// </summary>
    private int numberOfGoldenCubes;
    public LevelScript otherLevel;
    private bool hasPowerUpCube;
    /// <summary>
    /// Height of one section in world units; the recycle jump is twice this.
    /// </summary>
    private readonly float BG_HEIGHT = 26f;

    private void Awake() {
        this.levelManagerScript = GameObject.Find("LevelManager").GetComponent<LevelManagerScript>();
        this.playerScript = GameObject.Find("Player").GetComponent<PlayerScript>();
        // Only the section named Level2 builds at startup; any other waits until FixedUpdate
        // recycles it.
        if (this.transform.name == "Level2") {
            this.initLevel();
        }
    }

    private void FixedUpdate() {
        // Example: a section at y 0 with the player at y 27.5 gives 0 + 26 < 26.5, so the section
        // moves to y 52, above its partner.
        if (this.transform.position.y + this.BG_HEIGHT < this.playerScript.getRb2D().position.y - 1) {
            this.transform.position = new Vector3(0, this.transform.position.y + this.BG_HEIGHT * 2);
            this.initLevel();
        }
        
    }

    public void initLevel() {
        // The obstacle layer is rebuilt in every mode. Destroy takes effect at the end of the
        // frame, so the old layer and cubes, still parented here and moved with the section, are
        // still found by the tag searches below.
        if (this.obstaclesLayer != null) {
            Destroy(this.obstaclesLayer);
        }
        this.obstaclesLayer = Instantiate(this.levelManagerScript.getObstaclesLayer());
        this.obstaclesLayer.transform.SetParent(this.transform);
        this.obstaclesLayer.transform.localPosition = Vector3.zero;
        if (this.playerScript.manual) {
            for (int i = 0; i < this.numberOfGoldenCubes; i++) {
                // PlayerScript only deactivates collected cubes, so they are removed here.
                Destroy(this.goldenCubes[i]);
            }
            if (this.powerUpCube != null) {
                Destroy(this.powerUpCube);
            }
            this.numberOfGoldenCubes = Random.Range(3, 5);
            for (int j = 0; j < this.numberOfGoldenCubes; j++) {
                this.goldenCubes[j] = Instantiate(this.levelManagerScript.goldenCube);
                this.goldenCubes[j].transform.SetParent(this.transform);

                float x, y, xPosition, yPosition;

                bool follow = false;
                while (!follow) {
                    // Draws a row from 0..45 into float y. Odd rows use columns 0..5 at x * 2 +
                    // 0.55; even rows use columns 0..4 shifted one unit right, giving a staggered
                    // grid. Example: y 3, x 2 gives (4.55, 2.78); y 4, x 2 gives (5.55, 3.28).
                    y = Random.Range(0, 46);
                    if (y % 2 == 1) {
                        x = Random.Range(0, 6);
                    }
                    else {
                        x = Random.Range(0, 5);
                    }
                    xPosition = (x * 2 + 0.55f);
                    if (y % 2 == 0) {
                        xPosition++;
                    }
                    yPosition = (y * 0.5f + 1.28f);

                    this.goldenCubes[j].transform.localPosition = new Vector3(xPosition, yPosition, 0);
                    // The cell is accepted unless its sprite bounds intersect an obstacle or
                    // another golden cube, in either section; otherwise another cell is drawn,
                    // until one passes.
                    follow = true;
                    foreach (GameObject obstacle in GameObject.FindGameObjectsWithTag("ObstacleTag")) {
                        Bounds bounds = obstacle.GetComponent<SpriteRenderer>().bounds;
                        if (bounds.Intersects(this.goldenCubes[j].GetComponent<SpriteRenderer>().bounds)) {
                            follow = false;
                        }
                    }
                    foreach (GameObject goldenCube in GameObject.FindGameObjectsWithTag("GoldenCubeTag")) {
                        // The cube being placed is excluded so it does not count as overlapping
                        // itself.
                        if (goldenCube != this.goldenCubes[j]) {
                            Bounds bounds = goldenCube.GetComponent<SpriteRenderer>().bounds;
                            if (bounds.Intersects(this.goldenCubes[j].GetComponent<SpriteRenderer>().bounds)) {
                                follow = false;
                            }
                        }
                    }
                }
            }

            // Reset before the roll so the partner sees false while this section holds no
            // power-up.
            this.hasPowerUpCube = false;
            this.powerUpCube = null;
            // One chance in 12, and only if the partner holds none and the player's Animation is
            // not playing.
            if (Random.Range(0, 12) == 0 && !this.otherLevel.hasPowerUpCube && !this.playerScript.GetComponent<Animation>().isPlaying) {
                // Only power-ups whose PlayerPrefs value is nonzero can be drawn; this check
                // ensures the retry loop below can end.
                if (PlayerPrefs.GetInt("magnet", 0) != 0 || PlayerPrefs.GetInt("multiplier", 0) != 0 || PlayerPrefs.GetInt("boost", 0) != 0 || PlayerPrefs.GetInt("invisibility", 0) != 0) {
                    bool follow = false;
                    while (!follow) {
                        // A pick from 0..3 whose preference is 0 just loops again.
                        switch (Random.Range(0, 4)) {
                            case 0:
                                if (PlayerPrefs.GetInt("magnet", 0) != 0) {
                                    this.powerUpCube = Instantiate(this.levelManagerScript.magnetCube);
                                    follow = true;
                                }
                                break;
                            case 1:
                                if (PlayerPrefs.GetInt("multiplier", 0) != 0) {
                                    this.powerUpCube = Instantiate(this.levelManagerScript.multiplierCube);
                                    follow = true;
                                }
                                break;
                            case 2:
                                if (PlayerPrefs.GetInt("boost", 0) != 0) { 
                                    this.powerUpCube = Instantiate(this.levelManagerScript.boostCube);
                                    follow = true;
                                }
                                break;
                            case 3:
                                if (PlayerPrefs.GetInt("invisibility", 0) != 0) { 
                                    this.powerUpCube = Instantiate(this.levelManagerScript.invisibilityCube);
                                    follow = true;
                                }
                                break;
                        }
                    }                                        
                }
            }
            // The power-up uses the same staggered grid and retry rule, tested against every
            // obstacle and every golden cube.
            if (this.powerUpCube != null) {
                this.hasPowerUpCube = true;
                this.powerUpCube.transform.SetParent(this.transform);

                float x, y, xPosition, yPosition;

                bool follow = false;
                while (!follow) {
                    y = Random.Range(0, 46);
                    if (y % 2 == 1) {
                        x = Random.Range(0, 6);
                    }
                    else {
                        x = Random.Range(0, 5);
                    }
                    xPosition = (x * 2 + 0.55f);
                    if (y % 2 == 0) {
                        xPosition++;
                    }
                    yPosition = (y * 0.5f + 1.28f);

                    this.powerUpCube.transform.localPosition = new Vector3(xPosition, yPosition, 0);
                    follow = true;
                    foreach (GameObject obstacle in GameObject.FindGameObjectsWithTag("ObstacleTag")) {
                        Bounds bounds = obstacle.GetComponent<SpriteRenderer>().bounds;
                        if (bounds.Intersects(this.powerUpCube.GetComponent<SpriteRenderer>().bounds)) {
                            follow = false;
                        }
                    }
                    foreach (GameObject goldenCube in GameObject.FindGameObjectsWithTag("GoldenCubeTag")) {
                        Bounds bounds = goldenCube.GetComponent<SpriteRenderer>().bounds;
                        if (bounds.Intersects(this.powerUpCube.GetComponent<SpriteRenderer>().bounds)) {
                            follow = false;
                        }
                    }
                }
                
            }
        }    
    }

    public bool HasPowerUpCube() {
        return this.hasPowerUpCube;
    }

}
