// Stand-in for Unity Gaming Services (Unity.Services.Lobbies): an in-memory lobby store for this process; Engine.Reset empties it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Lobbies
{
    public class LobbyServiceException : Exception
    {
        public LobbyServiceException(string message) : base(message) { }
    }

    /// <summary>The same service as LobbyService.Instance.</summary>
    public static class Lobbies
    {
        public static LobbyService Instance => LobbyService.Instance;
    }

    /// <summary>
    /// Lobbies live in memory for the life of the process and never expire. Every call completes at
    /// once and returns a fresh copy, so a caller's lobby changes only when it asks again. A failed
    /// request gives a faulted task holding a LobbyServiceException.
    /// </summary>
    public sealed class LobbyService
    {
        public static LobbyService Instance { get; } = new LobbyService();

        private const string CodeCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private readonly Dictionary<string, Lobby> lobbies = new Dictionary<string, Lobby>();
        private readonly HashSet<string> privateLobbyIds = new HashSet<string>();
        private readonly Random random = new Random();

        private LobbyService()
        {
            // Engine.Reset (between tests) empties the store, as a new process would.
            UnityEngine.Engine.OnReset += () =>
            {
                lock (lobbies)
                {
                    lobbies.Clear();
                    privateLobbyIds.Clear();
                }
            };
        }

        /// <summary>The creator (options.Player) becomes host and first member.</summary>
        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options = null) => Call(() =>
        {
            Player host = CopyJoiningPlayer(options?.Player);
            string code;
            do
            {
                code = new string(Enumerable.Range(0, 6).Select(_ => CodeCharacters[random.Next(CodeCharacters.Length)]).ToArray());
            } while (lobbies.Values.Any(e => e.LobbyCode == code));

            var lobby = new Lobby
            {
                Id = Guid.NewGuid().ToString("N"),
                LobbyCode = code,
                Name = lobbyName,
                MaxPlayers = maxPlayers,
                HostId = host.Id,
                Players = new List<Player> { host },
                Data = new Dictionary<string, DataObject>(options?.Data ?? new Dictionary<string, DataObject>())
            };
            lobbies[lobby.Id] = lobby;
            if (options != null && options.IsPrivate)
            {
                privateLobbyIds.Add(lobby.Id);
            }
            return Copy(lobby);
        });

        public Task<Lobby> GetLobbyAsync(string lobbyId) => Call(() => Copy(Find(lobbyId)));

        /// <summary>Public lobbies only; a private lobby is joined by its code.</summary>
        public Task<QueryResponse> QueryLobbiesAsync() => Call(() => new QueryResponse
        {
            Results = lobbies.Values.Where(e => !privateLobbyIds.Contains(e.Id)).Select(Copy).ToList()
        });

        /// <summary>Codes match regardless of letter case. Unknown code, full lobby or a second join throws.</summary>
        public Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode, JoinLobbyByCodeOptions options = null) => Call(() =>
        {
            Lobby lobby = lobbies.Values.FirstOrDefault(e => string.Equals(e.LobbyCode, lobbyCode, StringComparison.OrdinalIgnoreCase))
                ?? throw new LobbyServiceException("Lobby not found for code " + lobbyCode);
            if (lobby.Players.Count >= lobby.MaxPlayers)
            {
                throw new LobbyServiceException("Lobby is full");
            }
            Player player = CopyJoiningPlayer(options?.Player);
            if (lobby.Players.Any(e => e.Id == player.Id))
            {
                throw new LobbyServiceException("Player is already a member of the lobby");
            }
            lobby.Players.Add(player);
            return Copy(lobby);
        });

        /// <summary>Keys in options.Data replace or add lobby data; other keys stay.</summary>
        public Task<Lobby> UpdateLobbyAsync(string lobbyId, UpdateLobbyOptions options) => Call(() =>
        {
            Lobby lobby = Find(lobbyId);
            foreach (var pair in options?.Data ?? new Dictionary<string, DataObject>())
            {
                lobby.Data[pair.Key] = pair.Value;
            }
            return Copy(lobby);
        });

        /// <summary>Keys in options.Data replace or add the player's data; other keys stay.</summary>
        public Task<Lobby> UpdatePlayerAsync(string lobbyId, string playerId, UpdatePlayerOptions options) => Call(() =>
        {
            Lobby lobby = Find(lobbyId);
            Player player = lobby.Players.FirstOrDefault(e => e.Id == playerId)
                ?? throw new LobbyServiceException("Player " + playerId + " is not in the lobby");
            foreach (var pair in options?.Data ?? new Dictionary<string, PlayerDataObject>())
            {
                player.Data[pair.Key] = pair.Value;
            }
            return Copy(lobby);
        });

        /// <summary>
        /// When the host leaves, the next member becomes host; when the last member leaves, the
        /// lobby is deleted.
        /// </summary>
        public Task RemovePlayerAsync(string lobbyId, string playerId) => Call(() =>
        {
            Lobby lobby = Find(lobbyId);
            if (lobby.Players.RemoveAll(e => e.Id == playerId) == 0)
            {
                throw new LobbyServiceException("Player " + playerId + " is not in the lobby");
            }
            if (lobby.Players.Count == 0)
            {
                lobbies.Remove(lobby.Id);
            }
            else if (lobby.HostId == playerId)
            {
                lobby.HostId = lobby.Players[0].Id;
            }
            return true;
        });

        public Task DeleteLobbyAsync(string lobbyId) => Call(() => lobbies.Remove(Find(lobbyId).Id));

        /// <summary>Lobbies never expire here, so a heartbeat only checks that the lobby exists.</summary>
        public Task SendHeartbeatPingAsync(string lobbyId) => Call(() => Find(lobbyId) != null);

        private Task<T> Call<T>(Func<T> request)
        {
            lock (lobbies)
            {
                try
                {
                    return Task.FromResult(request());
                }
                catch (LobbyServiceException e)
                {
                    return Task.FromException<T>(e);
                }
            }
        }

        private Lobby Find(string lobbyId)
        {
            if (lobbyId != null && lobbies.TryGetValue(lobbyId, out Lobby lobby))
            {
                return lobby;
            }
            throw new LobbyServiceException("Lobby not found: " + lobbyId);
        }

        /// <summary>The player's own Id if it has one, else the signed-in player's.</summary>
        private static Player CopyJoiningPlayer(Player player)
        {
            string id = player?.Id ?? AuthenticationService.Instance.PlayerId
                ?? throw new LobbyServiceException("Player is not signed in");
            return new Player { Id = id, Data = new Dictionary<string, PlayerDataObject>(player?.Data ?? new Dictionary<string, PlayerDataObject>()) };
        }

        private static Lobby Copy(Lobby lobby) => new Lobby
        {
            Id = lobby.Id,
            LobbyCode = lobby.LobbyCode,
            Name = lobby.Name,
            MaxPlayers = lobby.MaxPlayers,
            HostId = lobby.HostId,
            Players = lobby.Players.Select(e => new Player { Id = e.Id, Data = new Dictionary<string, PlayerDataObject>(e.Data) }).ToList(),
            Data = new Dictionary<string, DataObject>(lobby.Data)
        };
    }
}
