/*
 * Wraps Unity Authentication and the Lobby service in a singleton that survives scene loads. It
 * signs in anonymously, then creates, joins, updates and leaves lobbies and answers queries about
 * their members. It caches two snapshots: hostLobby, set only when this client created the lobby,
 * and joinedLobby, the latest copy that every getter reads. With no joined lobby the getters
 * return null, false or -1. Update drives a one-second poll, enabled by LobbyUpdate_Start, and a
 * fifteen-second host heartbeat; a polling service error clears both snapshots and raises
 * OnDisaster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;


public class LobbyRepository : MonoBehaviour
{
    public static LobbyRepository Instance { get; private set; }

    private String lobbyName = "MyLobby";
    private int maxPlayers = 64;
    private Lobby? hostLobby;
    private Lobby? joinedLobby;

    private bool heartbeatUpdate = false;
    private float heartbeatTimer;
    private float lobbyUpdateTimer;

    public event EventHandler<Lobby> OnHeartbeatUpdate;
    public event EventHandler OnDisaster;

    private void Awake()
    {
        // A later copy destroys its own GameObject so that Instance keeps pointing at the first
        // one.
        if (Instance != null)
        {
            Debug.Log("More that one LobbyRep, this isn't first time startup, deleting this duplicate of the Lobby Rep");
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    private async void Start()
    {
        // Services must be initialized before sign-in, and sign-in sets the PlayerId that every
        // player lookup and update below uses.
        await UnityServices.InitializeAsync();

        AuthenticationService.Instance.SignedIn += () => {
            Debug.Log("Signed in " + AuthenticationService.Instance.PlayerId);
        };

        await AuthenticationService.Instance.SignInAnonymouslyAsync();
    }


    private void Update()
    {
        if (heartbeatUpdate)
        {
            HandleLobbyPollForUpdates();
        }
        // The heartbeat is not gated by heartbeatUpdate, so the host keeps pinging after
        // LobbyUpdate_Stop.
        HandleLobbyHeartBeat();
    }

    public void LobbyUpdate_Stop()
    {
        heartbeatUpdate = false;
    }

    public void LobbyUpdate_Start()
    {
        heartbeatUpdate = true;
    }

    private async void HandleLobbyPollForUpdates()
    {
        try
        {
            if (joinedLobby != null)
            {
                // The timer starts at 0, so the first frame after polling begins sends a request
                // at once. It is then reset to 1 s before the await, so at 60 fps about 60 frames
                // pass between requests.
                lobbyUpdateTimer -= Time.deltaTime;
                if (lobbyUpdateTimer < 0f)
                {
                    float joinLobbyTimerMax = 1f;
                    lobbyUpdateTimer = joinLobbyTimerMax;

                    joinedLobby = await LobbyService.Instance.GetLobbyAsync(joinedLobby.Id);
                    OnHeartbeatUpdate?.Invoke(this, joinedLobby);
                }
            }
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
            joinedLobby = null;
            hostLobby = null;
            // Any LobbyServiceException from the poll drops both snapshots, so later getters
            // return null.
            OnDisaster?.Invoke(this, EventArgs.Empty);
        }
    }

    private async void HandleLobbyHeartBeat()
    {
        // Only a client that created the lobby sends heartbeats, and only while it still holds the
        // joined snapshot.
        if (hostLobby == null)
        {
            return;
        }
        if(joinedLobby == null)
        {
            return;
        }
        
        heartbeatTimer -= Time.deltaTime;
        if (heartbeatTimer < 0f)
        {
            float heartbeatTimerMax = 15f;
            heartbeatTimer = heartbeatTimerMax;

            await LobbyService.Instance.SendHeartbeatPingAsync(hostLobby.Id);
        }
    }

    /// <summary>
    /// The service capacity is the fixed maxPlayers field of 64 and the name is the lobbyName
    /// field; the LobbyObject values go only into the options built by LobbyUtil.
    /// </summary>
    public async Task CreateLobby(Player player, LobbyObject lobbyObject)
    {
        try
        {
            CreateLobbyOptions createLobbyOptions = LobbyUtil.shared.GetCreateLobbyOptions(player, lobbyObject);

            Lobby lobby = await LobbyService.Instance.CreateLobbyAsync(lobbyName, maxPlayers, createLobbyOptions);

            hostLobby = lobby;
            // Setting both snapshots makes this client the heartbeat sender and lets the getters
            // see the new lobby.
            joinedLobby = hostLobby;

            Debug.Log("Created Lobby");
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    public async Task ListLobbies()
    {
        try
        {
            QueryResponse queryResponse = await Lobbies.Instance.QueryLobbiesAsync();
            Debug.Log("Lobbies found: " + queryResponse.Results.Count);
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Errors are logged and leave joinedLobby null, so a failed join keeps no previous lobby.
    /// </summary>
    public async Task JoinLobby(string code, Player player)
    {
        try
        {
            JoinLobbyByCodeOptions joinLobbyByCodeOptions = new JoinLobbyByCodeOptions
            {
                Player = player,
            };
            joinedLobby = await Lobbies.Instance.JoinLobbyByCodeAsync(code, joinLobbyByCodeOptions);
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
            joinedLobby = null;
        }
    }

    public string GetLocalPlayerId()
    {
        return AuthenticationService.Instance.PlayerId;
    }

    public string GetHostId()
    {
        Lobby? lobby = GetLobby();
        if(lobby == null)
        {
            return null;
        }
        return lobby.HostId;
    }

    public Lobby? GetLobby()
    {
        if(joinedLobby == null){
            Debug.Log("Haven't joined a lobby");
            return null;
        }
        return joinedLobby;
    }

    public string GetLobbyCode()
    {
        Lobby? lobby = GetLobby();
        if(lobby == null)
        {
            return null;
        }
        return lobby.LobbyCode;
    }

    public List<Player> GetAllClients()
    {
        Lobby? lobby = GetLobby();
        if(lobby == null)
        {
            return null;
        }
        return lobby.Players;
    }

    public List<string> GetAllClientIds()
    {
        List<Player> clients = GetAllClients();
        if(clients == null)
        {
            return null;
        }
        return GetAllClients().Select(e => e.Id).ToList();
    }

    public List<Player> GetAllPlayers()
    {
        List<Player> clients = GetAllClients();
        if(clients == null){
            return null;
        }
        // Role is matched exactly; a member whose ROLE is neither Player nor Spectator appears in
        // GetAllClients but in neither filtered list.
        return clients.Where(e => e.Data[PlayerDataObjectKey.ROLE].Value == "Player").ToList();
    }

    public List<Player> GetAllSpectators()
    {
        List<Player> clients = GetAllClients();
        if(clients == null){
            return null;
        }
        return clients.Where(e => e.Data[PlayerDataObjectKey.ROLE].Value == "Spectator").ToList();
    }

    public int GetPlayerCount()
    {
        List<Player> clients = GetAllClients();
        if(clients == null){
            // -1 marks no joined lobby, as distinct from a lobby with zero players; the count
            // includes only members with the Player role, not spectators.
            return -1;
        }
        return clients.Where(e => e.Data[PlayerDataObjectKey.ROLE].Value == "Player").ToList().Count;
    }

    public int GetMaxPlayers()
    {
        Lobby? lobby = GetLobby();
        // Parses the MAX_PLAYERS text stored in the lobby data, so "8" gives 8; this is separate
        // from the 64-member service capacity.
        return int.Parse(lobby.Data[LobbyDataObjectKey.MAX_PLAYERS].Value);
    }

    public bool GetReadyStatus(String playerId)
    {
        List<Player>? allClients = GetAllClients();
        if(allClients == null){
            return false;
        }
        // Returns the result for the first member whose id matches: true only for the exact value
        // Ready, and false both for any other value and for an id not in the lobby.
        foreach(Player player in allClients){
            if(player.Id == playerId)
            {
                return player.Data[PlayerDataObjectKey.READY_STATUS].Value == "Ready";
            }
        }
        Debug.Log("Error, user not found in lobby list");
        return false;
    }

    public async Task UpdatePlayerData(Dictionary<string, PlayerDataObject> data)
    {
        // The service returns the updated lobby, which replaces the cached snapshot so that
        // getters see the new data at once.
        joinedLobby = await LobbyService.Instance.UpdatePlayerAsync(joinedLobby.Id, AuthenticationService.Instance.PlayerId, new UpdatePlayerOptions{
            Data = data
        });
    }

    /// <summary>
    /// SHOULD ONLY BE CALLED BY HOST
    /// </summary>
    public async Task UpdateGameMetadata(Dictionary<string, DataObject> gameMetadata)
    {
        joinedLobby = await LobbyService.Instance.UpdateLobbyAsync(joinedLobby.Id, new UpdateLobbyOptions
        {
            Data = gameMetadata
        });
    }

    public async Task LeaveLobby()
    {
        try
        {
            // A creator deletes the whole lobby, which removes every member; any other member
            // removes only itself. Both snapshots are cleared only when the call succeeds.
            if (hostLobby != null)
            {
                await LobbyService.Instance.DeleteLobbyAsync(joinedLobby.Id);
            }
            else
            {
                await LobbyService.Instance.RemovePlayerAsync(joinedLobby.Id, AuthenticationService.Instance.PlayerId);
            }
            hostLobby = null;
            joinedLobby = null;
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }
    
    private async void KickPlayer()
    {
        try
        {
            await LobbyService.Instance.RemovePlayerAsync(joinedLobby.Id, AuthenticationService.Instance.PlayerId);
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }
}
