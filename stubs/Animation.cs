// Stand-in for Unity's legacy animation, not the engine: clips of events and linear curves that
// write the scripts' fields, played one at a time by an Animation, written from the scripts' calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public class AnimationEvent {
        public float time;
        public string functionName, stringParameter;
    }

    public struct Keyframe {
        public float time, value;

        public Keyframe(float time, float value) {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve {
        private readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) {
            this.keys = keys;
        }

        public float Evaluate(float time) {
            for (int i = 1; i < this.keys.Length; i++) {
                if (time < this.keys[i].time) {
                    Keyframe a = this.keys[i - 1], b = this.keys[i];
                    // Interpolates linearly between neighbouring keys, unlike Unity, whose curves
                    // follow each key's tangents; a Keyframe built from only time and value has
                    // flat tangents, so Unity's curve eases in and out between keys.
                    return a.value + (b.value - a.value) * Mathf.Clamp((time - a.time) / (b.time - a.time), 0, 1);
                }
            }
            return this.keys[this.keys.Length - 1].value;
        }
    }

    public class AnimationClip : Object {
        public float length;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        internal readonly List<(string path, Type type, string property, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();

        public void AddEvent(AnimationEvent evt) {
            this.events.Add(evt);
        }

        /// <summary>
        /// The curve writes the float, int or bool field of the component of that type on the
        /// child at relativePath; for the GameObject type it sets the child active while not 0.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) {
            this.curves.Add((relativePath, type, propertyName, curve));
        }
    }

    public class AnimationState {
        public float speed = 1, time;
        internal AnimationClip clip;
    }

    public class Animation : Behaviour, IEnumerable {
        public AnimationClip clip;
        public bool playAutomatically = true;
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        private AnimationState playing;
        private bool fresh;

        public bool isPlaying => this.playing != null;

        public void AddClip(AnimationClip clip, string newName) {
            clip.name = newName;
            this.states[newName] = new AnimationState { clip = clip };
        }

        /// <summary>
        /// Returns nothing and puts an unknown name in the log, unlike Unity, whose Play returns a
        /// bool that is false when no state has that name.
        /// </summary>
        public void Play(string animation) {
            if (!this.states.TryGetValue(animation, out AnimationState state)) {
                Engine.log.Add("no clip " + animation);
                return;
            }
            Engine.log.Add("clip " + animation);
            this.playing = state;
            this.fresh = true;
            state.time = 0;
        }

        public void Stop() {
            this.playing = null;
        }

        public IEnumerator GetEnumerator() {
            return this.states.Values.GetEnumerator();
        }

        private void Start() {
            if (this.playAutomatically && this.clip != null) {
                this.Play(this.clip.name);
            }
        }

        /// <summary>
        /// One frame: writes the curves, sends the events that the clip passes and ends the clip
        /// at its length with the curves' last values.
        /// </summary>
        internal void Advance() {
            AnimationState state = this.playing;
            if (state == null) {
                return;
            }
            float from = state.time;
            state.time += Time.deltaTime * state.speed;
            bool ended = state.time >= state.clip.length;
            foreach (var curve in state.clip.curves) {
                GameObject target = this.transform.Find(curve.path).gameObject;
                float value = curve.curve.Evaluate(ended ? float.MaxValue : state.time);
                if (curve.type == typeof(GameObject)) {
                    target.SetActive(value != 0);
                    continue;
                }
                var field = curve.type.GetField(curve.property);
                field.SetValue(target.components.First(curve.type.IsInstanceOfType), field.FieldType == typeof(float) ? value : field.FieldType == typeof(int) ? (object) (int) value : value != 0);
            }
            foreach (AnimationEvent evt in state.clip.events) {
                if ((this.fresh ? evt.time >= from : evt.time > from) && evt.time <= state.time) {
                    this.gameObject.SendMessage(evt.functionName, evt.stringParameter);
                    if (this.playing != state) {
                        return;
                    }
                }
            }
            this.fresh = false;
            if (ended) {
                this.playing = null;
            }
        }
    }

}
