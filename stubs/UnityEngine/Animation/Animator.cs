// Stand-in for UnityEngine's Animator, AnimatorCullingMode, AnimatorStateInfo and StateMachineBehaviour (Unity cannot be had here):
// no controller asset, so any parameter or state name is accepted; the Animator keeps its parameters (by name hash), the
// current state of each layer, layer weights, speed and culling mode, advances state time every frame (and on Update(float)),
// and calls the StateMachineBehaviours the host attached with AddBehaviour.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1 }

    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class Slot { public string state = ""; public float time; }
        [Serializable]
        class Attached { public StateMachineBehaviour behaviour; public string state; }

        static readonly List<Animator> all = new List<Animator>();
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly uint[] crcTable = MakeCrcTable();

        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<int, int> ints = new Dictionary<int, int>();
        Dictionary<int, bool> bools = new Dictionary<int, bool>();
        Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        Dictionary<int, Slot> layers = new Dictionary<int, Slot>();
        List<Attached> attached = new List<Attached>();
        [NonSerialized] bool ownBehaviours;

        public float speed { get; set; } = 1f;
        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;
        public Vector3 deltaPosition => Vector3.zero;

        static Animator()
        {
            Host.OnLateStep(StepAll);
            Host.OnReset(() => all.Clear());
        }
        public Animator() { all.Add(this); }

        // Unity hashes names with CRC32; the name is remembered so a state entered by hash still has its name.
        public static int StringToHash(string name)
        {
            uint c = 0xFFFFFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            int h = (int)(c ^ 0xFFFFFFFF);
            lock (names) names[h] = name;
            return h;
        }
        static uint[] MakeCrcTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; t[n] = c; }
            return t;
        }

        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInteger(int id, int value) => ints[id] = value;
        public int GetInteger(int id) => ints.TryGetValue(id, out var v) ? v : 0;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;
        // A trigger stays set until a transition uses it; there are no transitions here, so it stays set.
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => bools[id] = true;

        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => layerWeights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1f : 0f;

        public void Play(string stateName) => Go(stateName, -1, float.NegativeInfinity);
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Go(stateName, -1, float.NegativeInfinity);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Go(stateName, layer, float.NegativeInfinity);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Go(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            string n;
            lock (names) if (!names.TryGetValue(stateHashName, out n)) n = "#" + stateHashName;
            Go(n, layer, normalizedTimeOffset);
        }

        // Advances every layer's state by deltaTime seconds (a state lasts one second here) and calls OnStateUpdate.
        public void Update(float deltaTime)
        {
            OwnBehaviours();
            foreach (var kv in new List<KeyValuePair<int, Slot>>(layers))
            {
                kv.Value.time += deltaTime * speed;
                Notify(kv.Value.state, kv.Key, 1);
            }
        }

        // ---- not Unity API: for the host and tests ----
        // Attaches a behaviour to a state (null: to every state), as the controller asset does in Unity.
        public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null)
        {
            OwnBehaviours();
            attached.Add(new Attached { behaviour = behaviour, state = stateName });
        }
        public string currentState => GetCurrentState(0);
        public string GetCurrentState(int layer) => layers.TryGetValue(layer, out var s) ? s.state : null;
        public bool IsInState(string stateName, int layer = 0) => GetCurrentState(layer) == stateName;
        // Time in the current state, in state lengths (a state lasts one second here).
        public float GetNormalizedTime(int layer = 0) => layers.TryGetValue(layer, out var s) ? s.time : 0f;

        void Go(string stateName, int layer, float normalizedTime)
        {
            OwnBehaviours();
            if (layer < 0) layer = 0;
            stateName = stateName ?? "";
            StringToHash(stateName);
            bool restart = !float.IsNegativeInfinity(normalizedTime);
            if (layers.TryGetValue(layer, out var cur))
            {
                if (cur.state == stateName && !restart) return;
                Notify(cur.state, layer, 2);
            }
            layers[layer] = new Slot { state = stateName, time = restart ? normalizedTime : 0f };
            Notify(stateName, layer, 0);
        }

        void Notify(string state, int layer, int what)
        {
            foreach (var a in attached.ToArray())
            {
                if (a.behaviour == null || a.state != null && a.state != state) continue;
                if (what == 0) a.behaviour.OnStateEnter(this, default, layer);
                else if (what == 1) a.behaviour.OnStateUpdate(this, default, layer);
                else a.behaviour.OnStateExit(this, default, layer);
            }
        }

        // Each Animator runs its own copies of the behaviours, as in Unity: a clone made by Instantiate copies them on first use.
        void OwnBehaviours()
        {
            if (ownBehaviours) return;
            ownBehaviours = true;
            foreach (var a in attached) if (a.behaviour != null) a.behaviour = Instantiate(a.behaviour);
        }

        static void StepAll()
        {
            all.RemoveAll(a => a.destroyed);
            foreach (var a in all.ToArray())
                if (a.enabled && a.gameObject && !a.gameObject.isAsset && a.gameObject.activeInHierarchy) a.Update(Time.deltaTime);
        }
    }
}
