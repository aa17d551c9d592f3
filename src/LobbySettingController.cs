/*
 * Lets the user set maximum players, rounds and turn time with sliders, then either creates a
 * lobby or, when one already exists, writes those values as lobby metadata. Start picks the mode
 * from GetLobby(). With a lobby it loads the sliders from GameMetadata and turns the host button
 * into a return to the room; without one it loads them from PlayerPrefs. After either path the
 * slider values are copied into GameMetadata and PlayerPrefs and the lobby room scene is loaded.
 * GenerateMapListContent rebuilds the map tiles and restores the highlighted map from savedMapId.
 */
using System;
using System.Collections.Generic;
using TMPro;
using Unity.Services.Lobbies;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LobbySettingController : MonoBehaviour
{
    [SerializeField] Button backButton;
    [SerializeField] Button hostButton;
    [SerializeField] TextMeshProUGUI hostButtonText;


    [SerializeField] Slider maxPlayerSlider;
    [SerializeField] Slider maxRoundSlider;
    [SerializeField] Slider maxTimelimitSlider;

    [SerializeField] TextMeshProUGUI selectedMapLabel;
    [SerializeField] MapListTileController mapListTileControllerPrefab;
    [SerializeField] Transform mapListContent;

    List<Map> listMaps;
    Map selectedMap;

    /// <summary>
    /// Filled by whichever loader Start runs, and read by GenerateMapListContent to choose the
    /// highlighted map.
    /// </summary>
    string savedMapId;


    void Start()
    {
        backButton.onClick.AddListener(OnBackButtonClicked);
        hostButton.onClick.AddListener(OnHostButtonClicked);

        if (LobbyRepository.Instance.GetLobby() != null)
        {
            LoadGameMetadata();
            hostButtonText.text = "Back to Lobby";
            // Hiding back leaves the host button as the only exit, and that button saves and
            // returns to the room.
            backButton.gameObject.SetActive(false);
        }
        else
        {
            LoadGameMetadataFromPlayerPrefs();
        }


    }
    void Update()
    {
        
    }

    async void OnHostButtonClicked()
    {

        // The mode is checked again at click time, matching Start's choice of update versus
        // create.
        if (LobbyRepository.Instance.GetLobby() != null)
        {
            string[] gameMetadataKeys =
           {
                LobbyDataObjectKey.MAX_PLAYERS,
                LobbyDataObjectKey.MAX_ROUNDS,
                LobbyDataObjectKey.TIME_PER_TURN,
                LobbyDataObjectKey.MAP
            };
            // Slider values are truncated to whole numbers, so 3.7 becomes "3". This array must
            // stay in the same order as gameMetadataKeys.
            string[] parameters =
            {
                ((int)maxPlayerSlider.value).ToString(),
                ((int)maxRoundSlider.value).ToString(),
                ((int)maxTimelimitSlider.value).ToString(),
                "DummyMap"
            };

            // The assertion only logs on failure; the update below still runs.
            Debug.Assert(gameMetadataKeys.Length == parameters.Length, "Length of supplied game metadata points not equal. BIG ERROR");
            await LobbyRepository.Instance.UpdateGameMetadata(LobbyUtil.shared.CreateServerData(gameMetadataKeys, parameters));
        }
        else
        {
            // create new lobby
            LobbyObject lobbyObject = new LobbyObject(
                maxPlayer: (int)maxPlayerSlider.value,
                maxRound: (int)maxRoundSlider.value,
                time: (int) maxTimelimitSlider.value,
                map: "DummyMap",
                name: "Lobby Name",
                ready: "No",
                session: ""
                );

            // The fallback is used only when no session name was stored;
            // MainMenuController.ParseAndSaveName stores one before this scene.
            string playerName = PlayerPrefs.GetString(PlayerPrefsKeys.PlayerNameSession, "Guest123(report this)");
            await LobbyRepository.Instance.CreateLobby(PlayerUtils.CreateJoiningPlayer(playerName, "Player"), lobbyObject);

        }

        // Runs after both branches, so GameMetadata and PlayerPrefs hold the last hosted values
        // that the next Start loads.
        SaveGameMetadata();
        SceneUtil.SwitchToScene(Scenes.lobbyRoom);

    }



    void SaveGameMetadata()
    {
        GameMetadata.maxPlayers = (int)maxPlayerSlider.value;
        GameMetadata.maxRound = (int)maxRoundSlider.value;
        GameMetadata.turnTimeLimit = (int)maxTimelimitSlider.value;
        GameMetadata.mapId = "DummyMap";

        PlayerPrefs.SetInt(PlayerPrefsKeys.LobbyMaxPlayerDefault, (int)maxPlayerSlider.value);
        PlayerPrefs.SetInt(PlayerPrefsKeys.LobbyMaxRoundDefault, (int)maxRoundSlider.value);
        PlayerPrefs.SetInt(PlayerPrefsKeys.LobbyTurnTimeLimitDefault, (int)maxTimelimitSlider.value);
        PlayerPrefs.SetString(PlayerPrefsKeys.MapIdDefault, "DummyMap");
    }

    void LoadGameMetadata()
    {
        // Restores from the in-memory GameMetadata that SaveGameMetadata filled when this lobby
        // was hosted.
        maxPlayerSlider.value = GameMetadata.maxPlayers;
        maxRoundSlider.value = GameMetadata.maxRound;
        maxTimelimitSlider.value = GameMetadata.turnTimeLimit;


        // no need to load onto maplist since we dont need to render it here
        savedMapId = GameMetadata.mapId;
    }

    void LoadGameMetadataFromPlayerPrefs()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, and a Slider clamps that to its minimum.
        maxPlayerSlider.value = PlayerPrefs.GetInt(PlayerPrefsKeys.LobbyMaxPlayerDefault);
        maxRoundSlider.value = PlayerPrefs.GetInt(PlayerPrefsKeys.LobbyMaxRoundDefault);
        maxTimelimitSlider.value = PlayerPrefs.GetInt(PlayerPrefsKeys.LobbyTurnTimeLimitDefault);

        // GetString returns an empty string, not null, for a missing key. An empty id matches no
        // map, so GenerateMapListContent falls through to index 0.
        savedMapId = PlayerPrefs.GetString(PlayerPrefsKeys.MapIdDefault);
    }

    void OnBackButtonClicked()
    {
        SceneUtil.SwitchToScene(Scenes.lobbyMenu);
    }

    /// <summary>
    /// Fetches the maps synchronously, replaces every tile under mapListContent, sizes the content
    /// to fit, then picks a highlighted map.
    /// </summary>
    public void GenerateMapListContent()
    {
        // Synchronous fetch from MongoDB
        listMaps = MongoMapApi.Instance.GetMaps();

        foreach (Transform child in mapListContent)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < listMaps.Count; ++i)
        {
            MapListTileController newController = Instantiate(mapListTileControllerPrefab, mapListContent);
            newController.SetMap(listMaps[i]);
            newController.OnClick += MapListTileController_OnClick;
        }

        RectTransform rectTransform = mapListContent.GetComponent<RectTransform>();
        // Each tile takes 125 units plus 75 of padding, so 4 maps give a height of 575.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, listMaps.Count * 125 + 75);


        // Selection State restore and cleanup
        // 1. if nothing on the list, we set things back to default state
        if (listMaps.Count < 1)
        {
            Debug.LogError("No maps succesfully loaded from MongoDB, perhaps something wrong with the DB load");
            return;
        }



        // 2. if no map id from storage, set picked first map
        if (savedMapId == null)
        {
            HighlightMapSelection(0);
            return;
        }


        // 3. if there is map thats already been selected, search the list's id for match
        for (int i = 0; i < listMaps.Count; ++i)
        {
            // Ids are compared as strings, so savedMapId must hold the id's ToString form.
            if (listMaps[i].Id.ToString() == savedMapId)
            {
                HighlightMapSelection(i);
                return;
            }
        }

        // 4. if cant find it set a default one at index 0 instead
        HighlightMapSelection(0);

    }

    private void HighlightMapSelection(int index)
    {
        selectedMap = listMaps[index];
        SetSelectedMapLabel(listMaps[index].MapName);
    }

    /// <summary>
    /// A tile click changes selectedMap and the label only; savedMapId and GameMetadata are left as
    /// they were.
    /// </summary>
    private void MapListTileController_OnClick(object sender, Map e)
    {
        try
        {
            selectedMap = e;
            SetSelectedMapLabel(e.MapName);
        }
        catch (Exception)
        {
        }
    }
    void SetSelectedMapLabel(string mapName)
        => selectedMapLabel.text = "Selected: " + mapName;
}
