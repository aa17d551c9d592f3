// Stand-in for Unity Gaming Services (Unity.Services.Lobbies.Models): the lobby, its players and their data as the game reads them.
using System.Collections.Generic;

namespace Unity.Services.Lobbies.Models
{
    /// <summary>A snapshot: the service hands out a fresh copy on every call.</summary>
    public class Lobby
    {
        public string Id { get; internal set; }
        public string LobbyCode { get; internal set; }
        public string Name { get; internal set; }
        internal int MaxPlayers { get; set; }
        public string HostId { get; internal set; }
        public List<Player> Players { get; internal set; } = new List<Player>();
        public Dictionary<string, DataObject> Data { get; internal set; } = new Dictionary<string, DataObject>();
    }

    public class Player
    {
        /// <summary>
        /// Left null by the game: the service fills in the signed-in player. A test sets it to join
        /// as another member.
        /// </summary>
        public string Id { get; set; }
        public Dictionary<string, PlayerDataObject> Data { get; set; }
    }

    public class DataObject
    {
        public enum VisibilityOptions { Public, Member, Private }

        public DataObject(VisibilityOptions visibility, string value) { Value = value; }

        public string Value { get; }
    }

    public class PlayerDataObject
    {
        public enum VisibilityOptions { Public }

        public PlayerDataObject(VisibilityOptions visibility, string value) { Value = value; }

        public string Value { get; }
    }

    public class QueryResponse
    {
        public List<Lobby> Results { get; internal set; } = new List<Lobby>();
    }
}
