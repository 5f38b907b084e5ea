// Stand-in for Unity's UI, EventSystems and SceneManagement and for the Unity Ads SDK, not the
// real ones: only what the scripts in src/ call. No ad is shown: the placement goes to the log.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events {

    public delegate void UnityAction();

    public class UnityEvent {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) {
            this.calls.Add(call);
        }

        public void Invoke() {
            foreach (UnityAction call in this.calls.ToArray()) {
                call();
            }
        }
    }

}

namespace UnityEngine.EventSystems {

    public class PointerEventData {
    }

    public interface IPointerDownHandler {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler {
        void OnPointerUp(PointerEventData eventData);
    }

}

namespace UnityEngine.UI {

    public class Text : Behaviour {
        public string text = "";
        public Color color = new Color(0, 0, 0, 1);
    }

    public class Button : Behaviour {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData) {
            if (this.interactable) {
                this.onClick.Invoke();
            }
        }
    }

    public class VerticalLayoutGroup : Behaviour {
        public float spacing;
    }

}

namespace UnityEngine.SceneManagement {

    public static class SceneManager {
        /// <summary>
        /// The scene loads at the end of the frame; an unregistered name throws.
        /// </summary>
        public static void LoadScene(string sceneName) {
            Engine.Request(sceneName);
        }
    }

}

namespace UnityEngine.Advertisements {

    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        public static bool isInitialized;
        /// <summary>
        /// What the result callback gets; the host may change it.
        /// </summary>
        public static ShowResult result = ShowResult.Finished;

        public static void Initialize(string gameId) {
            isInitialized = true;
        }

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId, ShowOptions showOptions = null) {
            Engine.log.Add("ad " + placementId);
            showOptions?.resultCallback?.Invoke(result);
        }
    }

}
