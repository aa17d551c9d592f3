// Stand-in for the Unity engine: ParticleSystem (state only): a played system stops by itself after its duration of simulated time.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 1f;
        private bool playing;
        private float playStart;

        /// <summary>Seconds a Play lasts before the system stops by itself (stand-in setting, default 1).</summary>
        public float duration { get => m_Duration; set => m_Duration = value; }

        public bool isPlaying => playing && Time.time - playStart < m_Duration;
        public bool isStopped => !isPlaying;

        public void Play() { playing = true; playStart = Time.time; }
        public void Play(bool withChildren) => Play();
        public void Stop() => playing = false;
        public void Stop(bool withChildren) => Stop();
    }
}
