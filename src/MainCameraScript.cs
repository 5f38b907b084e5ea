/*
 * Sizes the orthographic camera so its view is about 12 units wide on any screen, and keeps the
 * view's bottom edge 1 unit below the player while the player is alive. After death it shakes
 * sideways for one second, easing off as shakeTime falls, then holds still. ResetShakeAnimation
 * rearms the shake.
 */
using UnityEngine;

public class MainCameraScript : MonoBehaviour {

    private PlayerScript playerScript;
    private Vector3 position;
    private bool shakeAnimation;
    private float shakeTime = 1;

    private void Awake() {
        this.playerScript = GameObject.Find("Player").GetComponent<PlayerScript>();
        // Half-width is size times w/h, which is 6.015. Example: a 1080x1920 screen gives a size
        // of about 10.69.
        Camera.main.orthographicSize = ((float) Screen.height / Screen.width) * 6.015f;
        this.transform.position = new Vector3(this.transform.position.x, this.playerScript.gameObject.transform.position.y - 1 + Camera.main.orthographicSize, this.transform.position.z);
    }

    public void LateUpdate() {
        if (this.playerScript.alive) {
            this.transform.position = new Vector3(this.transform.position.x, this.playerScript.gameObject.transform.position.y - 1 + Camera.main.orthographicSize, this.transform.position.z);
        }
        else if (this.shakeTime > 0) {
            if (!this.shakeAnimation) {
                this.position = this.transform.position;
                this.shakeAnimation = true;
            }
            this.shakeTime -= Time.deltaTime;
            // Each frame the held position rises by shakeTime * speed / 120, and the jitter spans
            // ±shakeTime * speed / 60. At speed 9 and shakeTime 1 these are 0.075 and ±0.15.
            this.position = new Vector3(this.position.x, this.position.y + (this.shakeTime * this.playerScript.GetSpeed() / 120), this.position.z);

            float x = this.shakeTime * this.playerScript.GetSpeed() / 60;
            this.transform.position = this.position + new Vector3(Random.Range(-x, x), 0, 0);
        }
        else {
            this.transform.position = this.position;
        }
    }

    public void ResetShakeAnimation() {
        this.shakeAnimation = false;
        this.shakeTime = 1;
    }

}
