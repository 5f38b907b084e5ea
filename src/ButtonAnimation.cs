/*
 * Gives a UI button a pressed look by lowering it 7 units on pointer down and raising it again on
 * pointer up, where it also fires the Button's onClick. Presses are ignored while the Canvas
 * animation plays or one is already held, and PlayerScript reads isClicked so that holding this
 * button does not steer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    private Animation canvasAnimation;
    private RectTransform rect;
    private bool clicked;

    void Start() {
        this.rect = this.transform.GetComponent<RectTransform>();
        this.canvasAnimation = GameObject.Find("Canvas").GetComponent<Animation>();
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (!this.canvasAnimation.isPlaying && !this.clicked) {
            this.rect.anchoredPosition = new Vector2(this.rect.anchoredPosition.x, this.rect.anchoredPosition.y - 7);
            this.clicked = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (this.clicked) {
            this.GetComponent<Button>().onClick.Invoke();
            this.rect.anchoredPosition = new Vector2(this.rect.anchoredPosition.x, this.rect.anchoredPosition.y + 7);
            this.clicked = false;
        }
    }

    public bool isClicked() {
        return this.clicked;
    }

}
