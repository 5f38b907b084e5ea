using UnityEngine;

/// <summary>
/// Camera image effect that draws the view at the Canvas's UI_Manager.saturationAmount. The game
/// over and revive clips switch it on and off.
/// </summary>
public class RenderImage : MonoBehaviour {

    private UI_Manager uiManager;
    private Material material;

    private void Awake() {
        this.uiManager = GameObject.Find("Canvas").GetComponent<UI_Manager>();
        this.material = new Material(Shader.Find("Hidden/Saturation"));
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination) {
        this.material.SetFloat("_Saturation", this.uiManager.saturationAmount);
        Graphics.Blit(source, destination, this.material);
    }

}
