// Stand-in for the Unity engine: Animator, AnimationClip, RuntimeAnimatorController, AnimatorOverrideController (state only: parameters are recorded, nothing animates).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Records its bool parameters and the triggers set on it (oldest first).</summary>
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private bool m_ApplyRootMotion;
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly List<string> triggers = new List<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public bool applyRootMotion { get => m_ApplyRootMotion; set => m_ApplyRootMotion = value; }

        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);
    }

    /// <summary>A named clip; only its length matters here.</summary>
    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length = 1f;

        /// <summary>Seconds (default 1).</summary>
        public float length => m_Length;
    }

    /// <summary>A controller: the clips its states play.</summary>
    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_Clips = new AnimationClip[0];

        /// <summary>The clips (settable in the stand-in, to build a controller in code).</summary>
        public AnimationClip[] animationClips { get => m_Clips; set => m_Clips = value ?? new AnimationClip[0]; }
    }

    /// <summary>Plays another controller's states with some clips replaced.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private RuntimeAnimatorController controller;
        private readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController(RuntimeAnimatorController controller) { this.controller = controller; }

        private AnimationClip[] Originals
        {
            get
            {
                if (controller is AnimatorOverrideController aoc) return aoc.Originals;
                return controller == null ? new AnimationClip[0] : controller.animationClips;
            }
        }

        public int overridesCount => Originals.Length;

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

        private AnimationClip this[AnimationClip originalClip]
        {
            get => originalClip != null && overrides.TryGetValue(originalClip, out var c) ? c : null;
            set
            {
                if (originalClip == null) return;
                if (value == null) overrides.Remove(originalClip); else overrides[originalClip] = value;
            }
        }
    }
}
