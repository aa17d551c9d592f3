// Stand-in for Unity Gaming Services (Unity.Services.Core): initialisation; there is nothing to connect to, so it completes at once.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static Task InitializeAsync() => Task.CompletedTask;
    }
}
