// Stand-in for the Unity engine: ParticleSystem (state only): a played system stops by itself after its duration of simulated time.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 1f;
        private bool playing;
        private float playStart;

        public bool isStopped => !playing || Time.time - playStart >= m_Duration;

        public void Play() { playing = true; playStart = Time.time; }
    }
}
