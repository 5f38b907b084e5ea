/*
 * Moves a collectible cube to the GoldenCubesFront sorting layer once it falls below the player.
 * While the player's magnet flag is set, a cube less than 12 units above the player latches into
 * magnet mode and then flies toward the player whenever the player is alive.
 */
using UnityEngine;

public class MiniCubeScript : MonoBehaviour {

    private PlayerScript playerScript;
    private SpriteRenderer spriteRenderer;
    private bool magnet;
    private readonly float playerWidth = 2, miniCubeWidth = 0.8f;

    private void Start() {
        this.playerScript = GameObject.Find("Player").GetComponent<PlayerScript>();
        this.spriteRenderer = this.GetComponent<SpriteRenderer>();
    }

    private void FixedUpdate() {
        if (this.spriteRenderer.sortingLayerName == "GoldenCubesBack") {
            if (this.transform.position.y < this.playerScript.transform.position.y) { 
                this.spriteRenderer.sortingLayerName = "GoldenCubesFront";
            }
        }
        if (this.playerScript.magnet) {
            if (this.transform.position.y < this.playerScript.transform.position.y + 12) {
                // Once latched, the cube keeps homing even after the magnet flag clears.
                this.magnet = true;
            }
        }
        if (this.magnet && this.playerScript.alive) {
            // Aims at x + 1 - 0.4, which centers the cube on the player, and one unit above the
            // player's y. The offset is divided by its length so the cube moves at 15 units per
            // second.
            float hyp = Mathf.Sqrt(Mathf.Pow(this.playerScript.transform.position.x + this.playerWidth / 2 - this.transform.position.x - this.miniCubeWidth / 2, 2) + Mathf.Pow(this.playerScript.transform.position.y - this.transform.position.y + 1, 2));
            this.transform.Translate((this.playerScript.transform.position.x + this.playerWidth / 2 - this.transform.position.x - this.miniCubeWidth / 2) / hyp * Time.deltaTime * 15,
                (this.playerScript.transform.position.y - this.transform.position.y + 1) / hyp * Time.deltaTime * 15, 0);
        }
    }

}
