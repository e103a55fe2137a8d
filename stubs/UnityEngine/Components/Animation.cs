// Stand-in for the Unity engine: Animator (no clips are played: it remembers the state last asked for, when,
// and the parameters), AnimatorStateInfo and RuntimeAnimatorController. The states that the host gives an
// animator with its object (AddStandInState: what its controller held) play as the engine plays them: the
// entry state when the animator is enabled, a state when its trigger or bool parameter is set (or its integer
// parameter is set to the state's value, "Param=Value"), the next
// state when one ends; when a state has played for its length its animation events are sent, by the
// engine's rule, to the methods of that name on the object's scripts.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips => new AnimationClip[0];
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float startTime;
        internal float stateLength;
        internal float playSpeed;
        internal int layerIndex;

        /// <summary>True for the state's name or "Layer.Name" (the base layer is "Base Layer").</summary>
        public bool IsName(string name)
        {
            if (stateName == null || name == null) return false;
            return name == stateName || name == LayerName(layerIndex) + "." + stateName || Animator.StringToHash(name) == fullPathHash || Animator.StringToHash(name) == shortNameHash;
        }

        internal static string LayerName(int layer) => layer <= 0 ? "Base Layer" : "Layer " + layer;

        public int shortNameHash => stateName == null ? 0 : Animator.StringToHash(stateName);
        public int fullPathHash => stateName == null ? 0 : Animator.StringToHash(LayerName(layerIndex) + "." + stateName);
        public int nameHash => fullPathHash;
        public float length => stateLength;
        public float speed => playSpeed;
        public float speedMultiplier => 1f;
        public bool loop => false;
        /// <summary>Time since the state began, in lengths of the state (1 = played once).</summary>
        public float normalizedTime => stateName == null || stateLength <= 0f ? 0f : (Time.time - startTime) * playSpeed / stateLength;
        public bool IsTag(string tag) => false;
    }

    public class Animator : Behaviour
    {
        /// <summary>The length given to every state, as there are no clips to take it from.</summary>
        public static float DefaultStateLength = 1f;

        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, AnimatorStateInfo> layers = new Dictionary<int, AnimatorStateInfo>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool isInitialized => runtimeAnimatorController != null;
        public int layerCount => 1;

        /// <summary>The engine's hash of a state or parameter name (CRC-32 of the UTF-8 text).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int hash = (int)~crc;
            lock (hashNames) hashNames[hash] = name;
            return hash;
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int l = layer < 0 ? 0 : layer;
            float t = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            StandInState state = l == 0 ? standInStates.Find(s => s.name == stateName) : null;
            if (l == 0) { m_Playing = state; m_EventsSent = false; }
            float length = state != null && state.length > 0f ? state.length : DefaultStateLength;
            layers[l] = new AnimatorStateInfo
            {
                stateName = stateName,
                layerIndex = l,
                stateLength = length,
                playSpeed = speed,
                startTime = Time.time - t * length,
            };
        }
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            string name;
            lock (hashNames) hashNames.TryGetValue(stateNameHash, out name);
            Play(name ?? stateNameHash.ToString(), layer, normalizedTime);
        }

        // ---- the controller's states, as the host gives them (stand-in only) ----

        [Serializable]
        internal class StandInState
        {
            public string name, parameter, next;
            public bool entry;
            public float length;
            public string[] events;
        }

        internal List<StandInState> standInStates = new List<StandInState>();
        [NonSerialized] StandInState m_Playing;
        [NonSerialized] bool m_EventsSent;

        /// <summary>
        /// Stand-in only: a state of this animator's controller. The entry state plays when the animator
        /// is enabled; a state with a parameter plays when that trigger or bool is set (a parameter
        /// "Name=Value": when that integer is set to Value); after length
        /// seconds (DefaultStateLength when 0) its events ("Method" or "Method(argument)") are sent to
        /// the object's scripts and the next state, if any, plays.
        /// </summary>
        public void AddStandInState(string name, bool entry, string parameter, float length, string next, params string[] events)
        {
            standInStates.Add(new StandInState { name = name, entry = entry, parameter = parameter, length = length, next = next, events = events });
        }

        void OnEnable()
        {
            StandInState entry = standInStates.Find(s => s.entry);
            if (entry != null) Play(entry.name);
        }

        void Update()
        {
            StandInState state = m_Playing;
            if (state == null || m_EventsSent) return;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            if (info.stateName != state.name || info.normalizedTime < 1f) return;
            m_EventsSent = true;
            foreach (string e in state.events)
            {
                int open = e.IndexOf('(');
                if (open < 0) { gameObject.SendMessage(e, null, SendMessageOptions.DontRequireReceiver); continue; }
                string arg = e.Substring(open + 1, e.Length - open - 2);
                gameObject.SendMessage(e.Substring(0, open), int.TryParse(arg, out int n) ? (object)n : arg, SendMessageOptions.DontRequireReceiver);
            }
            if (state.next != null && m_Playing == state) Play(state.next);
        }

        void PlayOn(string parameter)
        {
            StandInState state = standInStates.Find(s => s.parameter == parameter);
            if (state != null) Play(state.name);
        }

        public void StopPlayback() { }
        public void Rebind() { layers.Clear(); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            layers.TryGetValue(layerIndex, out AnimatorStateInfo info) ? info : new AnimatorStateInfo { layerIndex = layerIndex, playSpeed = speed };

        static string Name(int hash) { lock (hashNames) return hashNames.TryGetValue(hash, out string n) ? n : hash.ToString(); }

        T Get<T>(string name) => name != null && parameters.TryGetValue(name, out object v) && v is T t ? t : default(T);

        public void SetTrigger(string name) { parameters[name] = true; PlayOn(name); }
        public void SetTrigger(int id) => SetTrigger(Name(id));
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void ResetTrigger(int id) => ResetTrigger(Name(id));
        public void SetBool(string name, bool value) { parameters[name] = value; if (value) PlayOn(name); }
        public void SetBool(int id, bool value) => SetBool(Name(id), value);
        public bool GetBool(string name) => Get<bool>(name);
        public bool GetBool(int id) => GetBool(Name(id));
        public void SetInteger(string name, int value) { parameters[name] = value; PlayOn(name + "=" + value); }
        public void SetInteger(int id, int value) => SetInteger(Name(id), value);
        public int GetInteger(string name) => Get<int>(name);
        public int GetInteger(int id) => GetInteger(Name(id));
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetFloat(int id, float value) => SetFloat(Name(id), value);
        public float GetFloat(string name) => Get<float>(name);
        public float GetFloat(int id) => GetFloat(Name(id));
    }
}
