/*
 * Sets the layout spacing from the screen's aspect: 230 - 173 * height/width.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelVerticalSizeHandler : MonoBehaviour {
    private void Start() {
        this.GetComponent<VerticalLayoutGroup>().spacing = 230 - 173 * ((float) Screen.height / Screen.width);
    }
}
