// Stand-in for Unity Gaming Services (Unity.Services.Lobbies): the request options the game passes.
using System.Collections.Generic;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Lobbies
{
    public class CreateLobbyOptions
    {
        /// <summary>A private lobby is left out of queries; it is found by its code.</summary>
        public bool IsPrivate { get; set; }
        public Player Player { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class JoinLobbyByCodeOptions
    {
        public Player Player { get; set; }
    }

    public class UpdateLobbyOptions
    {
        /// <summary>Merged into the lobby's data by key.</summary>
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class UpdatePlayerOptions
    {
        /// <summary>Merged into the player's data by key.</summary>
        public Dictionary<string, PlayerDataObject> Data { get; set; }
    }
}
