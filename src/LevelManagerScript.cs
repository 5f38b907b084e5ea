/*
 * Chooses obstacle layer prefabs for LevelScript uniformly at random: from playObstacleLayers
 * during manual play and from menuObstacleLayers otherwise. It also holds the cube prefabs that
 * LevelScript instantiates.
 */
using UnityEngine;

public class LevelManagerScript : MonoBehaviour {

    private PlayerScript playerScript;

    public GameObject[] menuObstacleLayers, playObstacleLayers;
    public GameObject goldenCube, magnetCube, multiplierCube, boostCube, invisibilityCube;

    private void Awake() {
        this.playerScript = GameObject.Find("Player").GetComponent<PlayerScript>();
    }

    public GameObject getObstaclesLayer() {
        if (this.playerScript.manual) {
            return this.playObstacleLayers[Random.Range(0, this.playObstacleLayers.Length)];
        }
        else {
            return this.menuObstacleLayers[Random.Range(0, this.menuObstacleLayers.Length)];
        }
    }
    
}
