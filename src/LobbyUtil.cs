/*
 * Builds Unity Lobby data: wraps strings as DataObjects with public, member or private visibility,
 * assembles the options for creating a private lobby from a LobbyObject, and turns parallel key
 * and value arrays into a public data dictionary. Callers reach it through the static shared
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;

public class LobbyUtil
{
    public static LobbyUtil shared = new LobbyUtil();

    public DataObject CreatePublicData(string value)
    {
        return new DataObject(DataObject.VisibilityOptions.Public, value);
    }
    public DataObject CreateMemberData(string value)
    {
        return new DataObject(DataObject.VisibilityOptions.Member, value);
    }

    public DataObject CreatePrivateData(string value)
    {
        return new DataObject(DataObject.VisibilityOptions.Private, value);
    }

    // Lobby Data/Options
    public CreateLobbyOptions GetCreateLobbyOptions(Player player, LobbyObject lobby)
    {
        // Every lobby setting is stored as a public string, so the numeric fields are converted
        // with ToString and must be parsed back by whoever reads them; the Player passed in
        // becomes the creating member.
        return new CreateLobbyOptions()
        {
            IsPrivate = true,
            Player = player,
            Data = new Dictionary<string, DataObject>()
            {
                { LobbyDataObjectKey.LOBBY_NAME , CreatePublicData(lobby.lobbyName) },
                { LobbyDataObjectKey.MAP, CreatePublicData(lobby.map) },
                { LobbyDataObjectKey.MAX_PLAYERS , CreatePublicData(lobby.maxPlayers.ToString()) },
                { LobbyDataObjectKey.TIME_PER_TURN, CreatePublicData(lobby.timePerTurn.ToString()) },
                { LobbyDataObjectKey.MAX_ROUNDS, CreatePublicData(lobby.maxRounds.ToString()) },
                { LobbyDataObjectKey.LOBBY_READY, CreatePublicData(lobby.lobbyReady) },
                { LobbyDataObjectKey.SESSION_CODE, CreatePublicData(lobby.sessionCode) }
            }
        };
    }

    //Construct from String array manually, format {key pairs}, {values}
    //Make sure the sizes are the same, or obviously this wont work
    public Dictionary<string, DataObject> CreateServerData(string[] key, string[] data)
    {
        var dataResult = new Dictionary<string, DataObject>();
        // Debug.Assert only logs on a mismatch; the loop runs over key.Length, so a data array
        // shorter than key throws IndexOutOfRangeException and a longer one has its extra values
        // ignored.
        Debug.Assert(key.Length == data.Length, "Lengths of update data not equal, BIG ERROR");
        for(int i = 0; i < key.Length; i++)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so keys must be unique;
            // each value gets public visibility.
            dataResult.Add(key[i], CreatePublicData(data[i]));
        }
        return dataResult;
    }
}
