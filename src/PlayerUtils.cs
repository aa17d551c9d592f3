/*
 * Static helpers that build Unity Lobby player data: a new Player carrying its name, role and
 * ready status, and one-entry dictionaries for changing a single field. Each helper creates fresh
 * objects and touches no shared state.
 */
using Unity.Services.Lobbies.Models;
using System.Collections.Generic;

//IMPORTANT: ANY HELPER STATIC CLASSES LIKE THIS MUST BE THREAD SAFE
public static class PlayerUtils
{
    public static PlayerDataObject CreatePlayerDataObject(PlayerDataObject.VisibilityOptions visibilityOption, string value)
    {
        return new PlayerDataObject(visibilityOption, value);
    }

    /// <summary>
    /// All three entries are public, and the ready status always starts as "No" whatever the caller
    /// passes.
    /// </summary>
    public static Player CreateJoiningPlayer(string name, string role)
    {
        return new Player()
        {
            Data = new Dictionary<string, PlayerDataObject>()
            {
                {PlayerDataObjectKey.NAME, CreatePlayerDataObject(PlayerDataObject.VisibilityOptions.Public , name) },
                {PlayerDataObjectKey.ROLE, CreatePlayerDataObject(PlayerDataObject.VisibilityOptions.Public , role) },
                {PlayerDataObjectKey.READY_STATUS, CreatePlayerDataObject(PlayerDataObject.VisibilityOptions.Public , "No") }
            }
        };
    }

    /// <summary>
    /// Wraps one key and value as public player data in a new one-entry dictionary; the key is
    /// stored as given.
    /// </summary>
    public static Dictionary<string, PlayerDataObject> CreatePlayerDataKVP(string key, string value)
    {
        var MapDictionary = new Dictionary<string, PlayerDataObject>();
        MapDictionary.Add(key, CreatePlayerDataObject(PlayerDataObject.VisibilityOptions.Public, value));
        return MapDictionary;
    }
}
