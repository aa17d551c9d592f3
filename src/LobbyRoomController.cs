/*
 * Runs the lobby room screen. On Start it reads the current lobby from LobbyRepository, fills the
 * name labels and the local ready indicator, wires the buttons, starts lobby updates and
 * subscribes to the heartbeat and disaster events. On each heartbeat a non-host joins the session
 * once the lobby holds a session code. The host instead works out whether every client is ready,
 * writes LOBBY_READY when that value changed, and sets the greenlight. The labels are then
 * refreshed, or the screen returns to the menu when the lobby is null. Leaving, opening settings
 * and OnGameStarted each unsubscribe through CleanUpEvents and stop lobby updates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Unity.Services.Lobbies.Models;
using Unity.Services.Lobbies;
using TMPro;
using Unity.Services.Authentication;
using System.Threading.Tasks;


public class LobbyRoomController : MonoBehaviour
{
    [SerializeField] Transform playerCardParent;
    [SerializeField] PlayerCardController playerCardController;

    [SerializeField] Transform spectatorCardParent;
    [SerializeField] NameLabelController spectatorCard;
    
    [SerializeField] Button settingsButton;
    [SerializeField] Button leaveLobbyButton;
    [SerializeField] Button readyCheckbutton;
    [SerializeField] Image readyCheckButtonImage;
    [SerializeField] Button startGameButton;
    [SerializeField] Image serverReadyGreenlight;

    [SerializeField] Button joinPlayers;
    [SerializeField] Button joinSpectators;

    [SerializeField] FusionClientController fusionClientController;

    [SerializeField] TextMeshProUGUI gameCode;

    /// <summary>
    /// Local copy of this client's READY_STATUS. The toggle sends its negation, and the copy
    /// changes only after the server write returns.
    /// </summary>
    bool readyStatus = false;

    // for keeping track of updates
    int usersInLobby = 0;


    List<string> userIds = new List<string>();
    /// <summary>
    /// Pools of label objects indexed like the player and spectator lists. RefreshPlayers grows
    /// them but never removes entries.
    /// </summary>
    List<NameLabelController> playerList = new List<NameLabelController>();
    List<NameLabelController> spectatorList = new List<NameLabelController>();

    // Start is called before the first frame update
    void Start()
    {
        // initialisation of values
        SetLobbyCodeLabel(LobbyRepository.Instance.GetLobbyCode());
        usersInLobby = LobbyRepository.Instance.GetAllClients().Count;
        userIds = LobbyRepository.Instance.GetAllClientIds();
        RefreshPlayers();

        // Seeds the local flag from the stored lobby value, so the first toggle flips the real
        // state rather than assuming not-ready.
        readyStatus = LobbyRepository.Instance.GetReadyStatus(LobbyRepository.Instance.GetLocalPlayerId());
        SetReadyLocalState(readyStatus);


        // buttons activate
        settingsButton.gameObject.SetActive(LobbyRepository.Instance.GetLocalPlayerId() == LobbyRepository.Instance.GetHostId());
        serverReadyGreenlight.gameObject.SetActive(LobbyRepository.Instance.GetLocalPlayerId() == LobbyRepository.Instance.GetHostId());

        settingsButton.onClick.AddListener(OnSettingButtonClicked);
        // The session unhooks events and stops lobby updates only once it starts, so a refused
        // request leaves the room polling.
        startGameButton.onClick.AddListener(fusionClientController.HostSession);
        readyCheckbutton.onClick.AddListener(OnClick_ToggleReadyStatus);


        leaveLobbyButton.onClick.AddListener(OnLeaveLobbyButtonClicked);

        joinPlayers.onClick.AddListener(OnClickJoinPlayer_JoinPlayer);
        joinSpectators.onClick.AddListener(OnClickJoinSpectator_JoinSpectator);

        // The handlers added here stay attached until CleanUpEvents runs. This class calls it
        // before each scene switch it makes.
        LobbyRepository.Instance.LobbyUpdate_Start();
        LobbyRepository.Instance.OnHeartbeatUpdate += OnHeartbeatUpdate_TestLobby;
        LobbyRepository.Instance.OnDisaster += OnDisaster_TestLobby;



    }


   /// <summary>
   /// If a second click comes before the first update returns, it sends the same value again,
   /// because readyStatus changes only after the await.
   /// </summary>
   private async void OnClick_ToggleReadyStatus()
    {
        await SetReadyStatus(!readyStatus);

    }


    /// <summary>
    /// Writes the exact strings "Ready" or "No". The heartbeat treats only "No" as not ready. The
    /// button colour follows once the update has been awaited.
    /// </summary>
    private async Task SetReadyStatus(bool newStatus)
    {
        Dictionary<string, PlayerDataObject> data = PlayerUtils.CreatePlayerDataKVP(
            PlayerDataObjectKey.READY_STATUS,
            newStatus ? "Ready" : "No"
            );
        await LobbyRepository.Instance.UpdatePlayerData(data);
        SetReadyLocalState(newStatus);

    }

   
    private async void OnClickJoinPlayer_JoinPlayer()
    {
        await ChangeRoleToPlayer();
    }

    private async void OnClickJoinSpectator_JoinSpectator()
    {
        await ChangeRoleToSpectator();
    }

   
    /// <summary>
    /// Finds the local client in the lobby snapshot and sends ROLE "Player" only when its role is
    /// "Spectator", so clicking as a player sends nothing. The labels are not touched here; they
    /// change the next time RefreshPlayers runs.
    /// </summary>
    private async Task ChangeRoleToPlayer()
    {
        Debug.Log("trying to swap to player");

        string id = LobbyRepository.Instance.GetLocalPlayerId();
        List<Player> clients = LobbyRepository.Instance.GetAllClients();

        foreach (var client in clients)
        {
            if (client.Id == id)
            {
                // if local player is a spectator, proceed
                if (client.Data[PlayerDataObjectKey.ROLE].Value == "Spectator")
                {
                    Debug.Log("Changing sides");
                    await LobbyRepository.Instance.UpdatePlayerData(PlayerUtils.CreatePlayerDataKVP(PlayerDataObjectKey.ROLE, "Player"));
                }
                break;
            }
        }
    }
    /// <summary>
    /// Any role other than "Spectator" counts as a player here, so only a client already spectating
    /// is left unchanged.
    /// </summary>
    private async Task ChangeRoleToSpectator()
    {
        Debug.Log("trying to swap to spec");

        string id = LobbyRepository.Instance.GetLocalPlayerId();
        List<Player> clients = LobbyRepository.Instance.GetAllClients();

        foreach (var client in clients)
        {
            if (client.Id == id)
            {
                // if local player is a player, proceed
                if (client.Data[PlayerDataObjectKey.ROLE].Value != "Spectator")
                {
                    Debug.Log("Changing sides");
                    await LobbyRepository.Instance.UpdatePlayerData(PlayerUtils.CreatePlayerDataKVP(PlayerDataObjectKey.ROLE, "Spectator"));
                }
                break;
            }
        }
    }

    /// <summary>
    /// Unsubscribes and returns to the menu without calling LobbyUpdate_Stop or LeaveLobby, unlike
    /// the leave button.
    /// </summary>
    private void OnDisaster_TestLobby(object sender, System.EventArgs e)
    {
        CleanUpEvents();
        SceneUtil.SwitchToScene(Scenes.menuScreen);
    }

    private void OnHeartbeatUpdate_TestLobby(object sender, Lobby e)
    {

        // A non-host that finds a session code joins and returns at once, which skips both the
        // label refresh and the null-lobby check below.
        if (LobbyRepository.Instance.GetHostId() != LobbyRepository.Instance.GetLocalPlayerId())
        {
           string data = LobbyRepository.Instance.GetLobby().Data[LobbyDataObjectKey.SESSION_CODE].Value;
            if (!string.IsNullOrEmpty(data))
            {
                Debug.Log("Session has been started by the host of the server, joining session now.");
                fusionClientController.JoinSession(data);
                return;
            }
        }
        else
        {
            // Readiness starts true and drops at the first client whose READY_STATUS is exactly
            // "No"; any other value counts as ready. For example, clients with "Ready", "Ready",
            // "No" give false.
            bool readyState = true;
            List<Player> allClients = LobbyRepository.Instance.GetAllClients();
            foreach (var player in allClients)
            {
                if(player.Data[PlayerDataObjectKey.READY_STATUS].Value == "No")
                {
                    readyState = false;
                    break;
                }
            }

            // With a player count of zero the lobby is never marked ready, even when every client
            // in the loop above was ready.
            if(LobbyRepository.Instance.GetPlayerCount() == 0)
            {
                readyState = false;
            }

            // Writes only when the stored value differs. For example, stored "No" with everyone
            // ready writes "Ready" once, and later heartbeats match and send nothing.
            if (LobbyRepository.Instance.GetLobby().Data[LobbyDataObjectKey.LOBBY_READY].Value != (readyState ? "Ready" : "No"))
            {
                string[] keys = { LobbyDataObjectKey.LOBBY_READY };
                string[] vals = { (readyState ? "Ready" : "No") };
                var lobbyData = LobbyUtil.shared.CreateServerData(keys, vals);
                // Not awaited, so the greenlight below is coloured before the metadata write
                // completes.
                UpdateServer(lobbyData);
            }

            serverReadyGreenlight.color = readyState ? Color.green : Color.red;
        }

        



        Debug.Log("Lobby_Heartbeat");

        // A null lobby in the event is handled like losing the lobby: unsubscribe and go back to
        // the menu.
        if( e == null)
        {
            CleanUpEvents();
            SceneUtil.SwitchToScene(Scenes.menuScreen);
        }
        else
        {
            RefreshPlayers();
        }


    }

    /// <summary>
    /// Lets the synchronous heartbeat handler start the metadata write without awaiting it.
    /// </summary>
    private async void UpdateServer(Dictionary<string, DataObject> dataDictionary)
    {
        await LobbyRepository.Instance.UpdateGameMetadata(dataDictionary);
    }

    /// <summary>
    /// Reuses pooled labels by index and creates one only when the list is longer than the pool,
    /// then blanks the rest of the pool. For example, with a pool of 4 and 2 players, labels 0 and
    /// 1 get names and labels 2 and 3 are set to empty but stay in the scene.
    /// </summary>
    private void RefreshPlayers()
    {
        

        string currHostId = LobbyRepository.Instance.GetHostId();

        List<Player> allPlayers = LobbyRepository.Instance.GetAllPlayers();

        List<Player> allSpectators = LobbyRepository.Instance.GetAllSpectators();



        for (int i = 0; i < allPlayers.Count; i++)
        {

            // True only when index i does not exist yet. Because i rises by one per pass, one
            // label is added at most per pass, so playerList[i] is always valid on the next line.
            if(i+1 > playerList.Count)
            {
                NameLabelController newElement = Instantiate(spectatorCard, playerCardParent);
                playerList.Add(newElement);
            }

            NameLabelController currElement = playerList[i];
            string playerName = allPlayers[i].Data[PlayerDataObjectKey.NAME].Value;
            // The host's name gets the "M: " prefix wherever it appears, in either list.
            if (allPlayers[i].Id == currHostId)
            {
                playerName = "M: " + playerName;
            }

            currElement.SetNameLabel(playerName);

        }



        // Same pooling as above for spectators, with labels parented under spectatorCardParent.
        for (int i = 0; i < allSpectators.Count; i++)
        {

            if(i+1 > spectatorList.Count)
            {
                NameLabelController newElement = Instantiate(spectatorCard, spectatorCardParent);
                spectatorList.Add(newElement);
            }

             NameLabelController currElement = spectatorList[i];
            string playerName = allSpectators[i].Data[PlayerDataObjectKey.NAME].Value;

            if (allSpectators[i].Id == currHostId)
            {
                playerName = "M: " + playerName;
            }

            currElement.SetNameLabel(playerName);

        }


        // clear labels left over from clients who are no longer in the list
        if (playerList.Count > allPlayers.Count)
        {
            for (int i = allPlayers.Count; i < playerList.Count; i++)
            {
                playerList[i].SetNameLabel("");
            }
        }

        if (spectatorList.Count > allSpectators.Count)
        {
            for (int i = allSpectators.Count; i < spectatorList.Count; i++)
            {
                spectatorList[i].SetNameLabel("");
            }
        }


            return;
    }

    /// <summary>
    /// Detaches events and stops updates before switching. The settings screen then finds an
    /// existing lobby, and its host button brings the user back to this room.
    /// </summary>
    void OnSettingButtonClicked()
    {
         CleanUpEvents();

         LobbyRepository.Instance.LobbyUpdate_Stop();
        fusionClientController.KillActiveRunner();


        SceneUtil.SwitchToScene(Scenes.lobbySetting);
    }

    /// <summary>
    /// Detaches the heartbeat and disaster handlers and stops lobby updates without changing scene.
    /// </summary>
    public void OnGameStarted()
    {
        CleanUpEvents();

        LobbyRepository.Instance.LobbyUpdate_Stop();
    }

    /// <summary>
    /// Events are detached and polling stopped before awaiting LeaveLobby, so no heartbeat handler
    /// runs while the lobby is being left. The runner is then killed and the menu loaded.
    /// </summary>
    async void OnLeaveLobbyButtonClicked()
    {
        Debug.Log("Leaving Lobby, deleting all lobby-related gameobjects");

        CleanUpEvents();

        LobbyRepository.Instance.LobbyUpdate_Stop();
        await LobbyRepository.Instance.LeaveLobby();

        fusionClientController.KillActiveRunner();


        SceneUtil.SwitchToScene(Scenes.menuScreen);
    }
    

    /// <summary>
    /// Stores the flag and tints the ready button green for true, red for false.
    /// </summary>
    void SetReadyLocalState(bool state)
    {
        readyStatus = state;
        readyCheckButtonImage.color =
            state? new Color(0, 255, 0) : new Color(255, 0, 0);
    }

    void SetLobbyCodeLabel(string code)
        => gameCode.text = "Lobby Code: " + code;



    /// <summary>
    /// Removing a handler that is not attached does nothing in C#, so calling this more than once
    /// is harmless.
    /// </summary>
    public void CleanUpEvents()
    {

        LobbyRepository.Instance.OnHeartbeatUpdate -= OnHeartbeatUpdate_TestLobby;
        LobbyRepository.Instance.OnDisaster -= OnDisaster_TestLobby;
    }

    /// <summary>
    /// Adding while already attached subscribes a second copy, and each event would then run its
    /// handler twice.
    /// </summary>
    public void ReattachEvents()
    {
        LobbyRepository.Instance.OnHeartbeatUpdate += OnHeartbeatUpdate_TestLobby;
        LobbyRepository.Instance.OnDisaster += OnDisaster_TestLobby;
    }

}
