// Stand-in for the Unity engine: animator, audio, particles, trails and camera, written from what
// the game's scripts call. Not Unity's code: nothing is drawn or heard, the components keep what
// they were asked to do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        // The states the host set up; clones share them, as animators share a controller.
        internal class State
        {
            public float length = 1f;
            public bool loop;
            public readonly List<Type> behaviours = new List<Type>();
            public readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
        }

        [SerializeField] Dictionary<string, State> states = new Dictionary<string, State>();
        readonly Dictionary<string, List<StateMachineBehaviour>> behaviours = new Dictionary<string, List<StateMachineBehaviour>>();
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        float normalizedTime;
        bool entered;

        /// <summary>Stand-in only: the state last played, null before any.</summary>
        public string CurrentState { get; private set; }

        /// <summary>Stand-in only: a state's clip length in seconds (1 by default) and whether it loops.</summary>
        public void SetState(string state, float length, bool loop = false)
        {
            Get(state).length = length;
            Get(state).loop = loop;
        }

        /// <summary>Stand-in only: a StateMachineBehaviour of that type on the state, one per animator.</summary>
        public void AddStateBehaviour<T>(string state) where T : StateMachineBehaviour { Get(state).behaviours.Add(typeof(T)); }

        /// <summary>Stand-in only: a clip event that sends the method to this object at that normalized time.</summary>
        public void AddClipEvent(string state, float time, string methodName) { Get(state).events.Add(new KeyValuePair<float, string>(time, methodName)); }

        State Get(string state)
        {
            if (!states.TryGetValue(state, out State s)) states[state] = s = new State();
            return s;
        }

        public void Play(string stateName)
        {
            CurrentState = stateName;
            normalizedTime = 0f;
            entered = false;
        }

        public void SetFloat(string name, float value) { parameters[name] = value; }

        public void SetInteger(string name, int value) { parameters[name] = value; }

        // Unity goes back to the default state when the object is switched off.
        internal override void Deactivated() { CurrentState = null; }

        internal override void Tick(float deltaTime)
        {
            string playing = CurrentState;
            if (playing == null) return;
            State state = Get(playing);
            if (!behaviours.TryGetValue(playing, out List<StateMachineBehaviour> list))
                behaviours[playing] = list = state.behaviours.Select(t => (StateMachineBehaviour)Activator.CreateInstance(t)).ToList();
            if (!entered)
            {
                entered = true;
                foreach (StateMachineBehaviour b in list) b.OnStateEnter(this, new AnimatorStateInfo(), 0);
                return;
            }
            float before = normalizedTime;
            normalizedTime += deltaTime / state.length;
            foreach (var e in state.events.ToArray())
            {
                bool passed = state.loop ? Math.Floor(normalizedTime - e.Key) > Math.Floor(before - e.Key) : before < e.Key && normalizedTime >= e.Key;
                if (passed && CurrentState == playing) gameObject.SendMessage(e.Value);
            }
            if (CurrentState != playing) return;
            foreach (StateMachineBehaviour b in list) b.OnStateUpdate(this, new AnimatorStateInfo { normalizedTime = normalizedTime }, 0);
        }
    }

    public class AudioClip : Object
    {
        /// <summary>Stand-in only: a named clip with no samples.</summary>
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        /// <summary>Stand-in only: every clip PlayOneShot was given, in order.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip oneShot) { oneShots.Add(oneShot); }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] bool looping = true;
        [SerializeField] bool emitting = true;
        [SerializeField] Color color = new Color(1f, 1f, 1f);

        public MainModule main { get { return new MainModule(this); } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public bool loop { get { return system.looping; } set { system.looping = value; } }

            public Color startColor { get { return system.color; } set { system.color = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
        }
    }

    public class TrailRenderer : Component
    {
        readonly List<Vector3> points = new List<Vector3>();

        public int positionCount { get { return points.Count; } }

        public void Clear() { points.Clear(); }

        // Keeps a point wherever the trail has moved to.
        internal override void Tick(float deltaTime)
        {
            if (points.Count == 0 || points[points.Count - 1] != transform.position) points.Add(transform.position);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first active camera.</summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
    }
}
