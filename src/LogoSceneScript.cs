/*
 * Switches to the scene named GameScene whenever SetGameScene is called.
 */
using UnityEngine.SceneManagement;

public class LogoSceneScript : UnityEngine.MonoBehaviour {

    public void SetGameScene() {
        SceneManager.LoadScene("GameScene");
    }

}
