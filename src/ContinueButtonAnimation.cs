/*
 * Gives a button the same 7-unit pressed look as ButtonAnimation, but a press needs the Button to
 * be interactable rather than not already held. Releasing only restores the position and does not
 * invoke onClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ContinueButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    private Animation canvasAnimation;
    private RectTransform rect;
    private bool clicked;

    void Start() {
        this.rect = this.transform.GetComponent<RectTransform>();
        this.canvasAnimation = GameObject.Find("Canvas").GetComponent<Animation>();
    }
    
    public void OnPointerDown(PointerEventData eventData) {
        if (!this.canvasAnimation.isPlaying && this.GetComponent<Button>().interactable) {
            this.rect.anchoredPosition = new Vector2(this.rect.anchoredPosition.x, this.rect.anchoredPosition.y - 7);
            this.clicked = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (this.clicked) {
            this.rect.anchoredPosition = new Vector2(this.rect.anchoredPosition.x, this.rect.anchoredPosition.y + 7);
            this.clicked = false;
        }
    }

    public bool isClicked() {
        return this.clicked;
    }

}
