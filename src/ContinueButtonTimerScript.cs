/*
 * Shows "continue" followed by timerTime in this object's Text, every frame.
 */
using UnityEngine.UI;

public class ContinueButtonTimerScript : UnityEngine.MonoBehaviour {

    public int timerTime;

    void LateUpdate() {
        this.GetComponent<Text>().text = "continue  " + this.timerTime;
    }

}
