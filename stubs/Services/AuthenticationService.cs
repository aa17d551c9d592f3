// Stand-in for Unity Gaming Services (Unity.Services.Authentication): anonymous sign-in in this process; Engine.Reset signs out.
using System;
using System.Threading.Tasks;

namespace Unity.Services.Authentication
{
    public sealed class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();

        private AuthenticationService()
        {
            // Engine.Reset (between tests) signs out and drops the handlers, as a new process would.
            UnityEngine.Engine.OnReset += () =>
            {
                PlayerId = null;
                SignedIn = null;
            };
        }

        public event Action SignedIn;

        /// <summary>Null until the first sign-in.</summary>
        public string PlayerId { get; private set; }

        /// <summary>
        /// Each call signs in as a new anonymous player (a new PlayerId), then raises SignedIn.
        /// </summary>
        public Task SignInAnonymouslyAsync()
        {
            PlayerId = Guid.NewGuid().ToString("N");
            SignedIn?.Invoke();
            return Task.CompletedTask;
        }
    }
}
