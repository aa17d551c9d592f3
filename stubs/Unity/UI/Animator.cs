// Stand-in for the Unity engine: Animator, AnimationClip, RuntimeAnimatorController, AnimatorOverrideController (state only: parameters are recorded, nothing animates).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Records its parameters and the triggers set on it, so they can be read back.</summary>
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private bool m_ApplyRootMotion;
        [SerializeField] private float m_Speed = 1f;
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly HashSet<string> pendingTriggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public bool applyRootMotion { get => m_ApplyRootMotion; set => m_ApplyRootMotion = value; }
        public float speed { get => m_Speed; set => m_Speed = value; }

        /// <summary>Stand-in: every trigger set, oldest first.</summary>
        public List<string> triggerHistory { get; } = new List<string>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetTrigger(string name) { pendingTriggers.Add(name); triggerHistory.Add(name); }
        public void ResetTrigger(string name) => pendingTriggers.Remove(name);
        /// <summary>Stand-in: whether a trigger is set and not reset.</summary>
        public bool IsTriggerSet(string name) => pendingTriggers.Contains(name);
    }

    /// <summary>A named clip; only its length matters here.</summary>
    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length = 1f;

        /// <summary>Seconds (settable in the stand-in; default 1).</summary>
        public float length { get => m_Length; set => m_Length = value; }
    }

    /// <summary>A controller: the clips its states play.</summary>
    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_Clips = new AnimationClip[0];

        /// <summary>The clips (settable in the stand-in, to build a controller in code).</summary>
        public virtual AnimationClip[] animationClips { get => m_Clips; set => m_Clips = value ?? new AnimationClip[0]; }
    }

    /// <summary>Plays another controller's states with some clips replaced.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private RuntimeAnimatorController controller;
        private readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; overrides.Clear(); }
        }

        private AnimationClip[] Originals
        {
            get
            {
                if (controller is AnimatorOverrideController aoc) return aoc.Originals;
                return controller == null ? new AnimationClip[0] : controller.animationClips;
            }
        }

        public int overridesCount => Originals.Length;

        /// <summary>The clips that play: each original, or its override.</summary>
        public override AnimationClip[] animationClips
        {
            get
            {
                AnimationClip[] clips = Originals;
                var result = new AnimationClip[clips.Length];
                for (int i = 0; i < clips.Length; i++) result[i] = this[clips[i]] ?? clips[i];
                return result;
            }
            set { }
        }

        /// <summary>Fills the list with (original, override or null) for every original clip.</summary>
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (AnimationClip clip in Originals) overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, this[clip]));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var pair in overrides) this[pair.Key] = pair.Value;
        }

        public AnimationClip this[AnimationClip originalClip]
        {
            get => originalClip != null && overrides.TryGetValue(originalClip, out var c) ? c : null;
            set
            {
                if (originalClip == null) return;
                if (value == null) overrides.Remove(originalClip); else overrides[originalClip] = value;
            }
        }

        public AnimationClip this[string name]
        {
            get { foreach (AnimationClip c in Originals) if (c.name == name) return this[c]; return null; }
            set { foreach (AnimationClip c in Originals) if (c.name == name) this[c] = value; }
        }
    }
}
