using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Fusion;
using Fusion.Photon.Realtime;
using Fusion.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
/// <summary>
/// Starts the dedicated server session; boots itself only when run headless.
/// </summary>
public class FusionServerController : MonoBehaviour
{
    [SerializeField] private NetworkRunner serverNetworkRunner;
    private bool sessionStarted = false;
    private void Start()
    {
        sessionStarted = false;
        if (CommandLineUtils.IsHeadlessMode())
        {
            // Caps a headless server at 30 frames per second.
            Application.targetFrameRate = 30;

            // Boot automatically to test the server handles multiple sessions
            StartSession();
        }
    }

    
    /// <summary>
    /// Async wrapper to start simulation. Is activated from Start when running in headless mode
    /// </summary>
    public async void StartSession()
    {
        // Stops a second call from starting another runner while the first start is pending;
        // cleared only if the start fails.
        if (sessionStarted)
        {
            Debug.Log("Session Already Booting Up, Ignoring Call");
            return;
        }

        sessionStarted = true;

        // Checks for JSON Config; if no JSON is supplied, grabs Scene Name as Session Name,
        FusionDedicatedServerConfig config = FusionDedicatedServerConfig.Resolve();
        Debug.Log(config);

        // Spawn a new runner; local scope is sufficient to start the session
        NetworkRunner _instanceRunner = Instantiate<NetworkRunner>(serverNetworkRunner);


        StartGameResult result = await StartSimulation(
            _instanceRunner, 
            config.SessionName, 
            FusionServerCustomProperties.GetDefaultServerProperties(), 
            config.Port,
            config.Lobby,
            config.Region,
            config.PublicIP, config.PublicPort);

        if (result.Ok)
        {
            Log.Debug($"Runner Start DONE");
        }
        else
        {
            Log.Debug($"Error while starting Server: {result.ShutdownReason}");
            sessionStarted = false;
        }
    }

    /// <summary>
    /// (Fusion 1.1) Wrapper for Start Game for the Dedicated Server in Server Mode
    /// Bundles the Photon cloud settings, Scene settings, and Scene Manager
    /// </summary>
    /// <param name="runner">Required param: NetworkRunner performing the Start Game command</param>
    /// <param name="SessionName">(Optional) Server - the custom SessionName (as distinct from StartArg Lobby ID) used by Clients queueing into the Session</param>
    /// <param name="customProps">(Optional) Server - serialized session properties</param>
    /// <param name="port">(Optional) Assigned Port for the UDP/IP communcation; if none supplied, will use random unclaimed port</param>
    /// <param name="customLobby">(Optional) Key used by NetworkRunner's connectToSessionListing.</param>
    /// <returns></returns>
    private Task<StartGameResult> StartSimulation(
        NetworkRunner runner, 
        string SessionName, 
        Dictionary<string, SessionProperty> customProps,
        ushort port,
        string customLobby, 
        string customRegion,
        string customPublicIP = null, ushort customPublicPort = 0)
    {

        // A copy is changed so the region override does not change the shared project settings.
        var photonAppSettings = PhotonAppSettings.Instance.AppSettings.GetCopy();
        if (!string.IsNullOrEmpty(customRegion))
        {
            // Region codes are lowercased before use.
            photonAppSettings.FixedRegion = customRegion.ToLower();
        }

        NetAddress? customPublicAddress = null;
        // A public address is used only when both IP and a port above zero are given and the IP
        // parses; otherwise it stays null.
        if (!string.IsNullOrEmpty(customPublicIP) && customPublicPort > 0)
        {
            if (IPAddress.TryParse(customPublicIP, out var _))
            {
                customPublicAddress = NetAddress.CreateFromIpPort(customPublicIP, customPublicPort);
            }
            else
            {
                Log.Warn($"Unable to parse 'Custom Public IP'");
            }
        }
        return runner.StartGame(new StartGameArgs()
        {
            SessionName = SessionName,
            GameMode = GameMode.Server,
            SceneManager = runner.gameObject.AddComponent<NetworkSceneManagerDefault>(),
            Scene = GameScenes.gameStaging,
            SessionProperties = customProps,        // (Optional) Server - the custom Game Server config properties
            Address = NetAddress.Any(port),

            CustomPublicAddress = customPublicAddress,
            CustomLobbyName = customLobby,
            CustomPhotonAppSettings = photonAppSettings
        });
    }

}
