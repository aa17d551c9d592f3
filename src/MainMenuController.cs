/*
 * Backs the main menu. Start restores the last typed name, and both entering the lobby menu and
 * QuickStart first save a session name to PlayerPrefs. QuickStart creates a lobby with fixed
 * settings, then instantiates the fusion client prefab and calls HostSessionForce.
 */
using UnityEngine;
using Unity.Services.Lobbies.Models;
using TMPro;
using Unity.Services.Authentication;


public class MainMenuController : MonoBehaviour
{

    [SerializeField] TMP_InputField playerNameField;
    [SerializeField] GameObject fusionClientControllerPrefab;


    // Start is called before the first frame update
    void Start()
    {
        playerNameField.text = PlayerPrefs.GetString(PlayerPrefsKeys.PlayerNameStored, string.Empty);
    }

    public void EnterLobby()
    {
        ParseAndSaveName();
        SceneUtil.SwitchToScene(Scenes.lobbyMenu);

    }


    public async void QuickStart()
    {

        LobbyObject newSessionSettings = new LobbyObject(
        maxPlayer: 4,
        maxRound: 4,
        time: 60,
        map: "DummyMap",
        name: "Lobby Name",
        ready: "No",
        session: ""
        );

        ParseAndSaveName();

        // Its fallback name applies only if nothing was stored, but ParseAndSaveName just stored
        // one.
        string playerName = PlayerPrefs.GetString(PlayerPrefsKeys.PlayerNameSession, "QuickstartGuest");
        await LobbyRepository.Instance.CreateLobby(PlayerUtils.CreateJoiningPlayer(playerName, "Player"), newSessionSettings);
        
        GameObject fcc = Instantiate(fusionClientControllerPrefab);
        FusionClientController fusionClientController = fcc.GetComponent<FusionClientController>();
        fusionClientController.HostSessionForce();


    }




    // helper method deal with generating a distinct playername
    public void ParseAndSaveName() 
    {
        // A non-blank name is saved as both the stored and the session name. A blank one gives
        // "Guest" plus an int from 10 to 996 (Range excludes the maximum) and leaves the stored
        // name untouched.
        string pName = "sessionName";

        if (!string.IsNullOrWhiteSpace(playerNameField.text))
        {
            pName = playerNameField.text;
            PlayerPrefs.SetString(PlayerPrefsKeys.PlayerNameStored, playerNameField.text);
        }
        else
        {
            // means its empty
            pName = "Guest" + Random.Range(10, 997);
        }



        PlayerPrefs.SetString(PlayerPrefsKeys.PlayerNameSession, pName);
    }
    public void QuitGame()
    {

        Application.Quit();
    }



}
