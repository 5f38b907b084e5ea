/*
 * Moves an obstacle from the ObstaclesBack to the ObstaclesFront sorting layer once it falls below
 * the player. PlayerScript's autoMode relies on this switch to ignore obstacles already passed.
 */
using UnityEngine;

public class ObstacleScript : MonoBehaviour {

    private GameObject player;
    private SpriteRenderer spriteRenderer;

    private void Start() {
        this.player = GameObject.Find("Player");
        this.spriteRenderer = this.GetComponent<SpriteRenderer>();
    }

    private void FixedUpdate() {
        if (this.spriteRenderer.sortingLayerName == "ObstaclesBack") {
            if (this.transform.position.y < this.player.transform.position.y) { 
                this.spriteRenderer.sortingLayerName = "ObstaclesFront";
            }
        }
    }

}
