/*
 * Turns the local keyboard and mouse into a NetworkInputData value each time Fusion asks this
 * behaviour for input. Held keys are sampled at the tick, while the right-click press is caught in
 * Update between ticks.
 */
using System;
using System.Collections.Generic;
using Fusion;
using Fusion.Sockets;
using UnityEngine;


public class FusionClientInputs : SimulationBehaviour, INetworkRunnerCallbacks
{
	// A right-click press is kept from its frame until the next input tick sends it, once.
	private bool rightClickPressed;

	void Update() => rightClickPressed |= Input.GetKeyDown(KeyCode.Mouse1);

	public void OnInput(NetworkRunner runner, NetworkInput input)
	{
		var data = new NetworkInputData();

		// Directions add up and are not normalized: W with S gives zero, and W with D gives (1, 0,
		// 1), whose length is about 1.41.
		if (Input.GetKey(KeyCode.W)) data.direction += Vector3.forward;
		if (Input.GetKey(KeyCode.S)) data.direction += Vector3.back;
		if (Input.GetKey(KeyCode.A)) data.direction += Vector3.left;
		if (Input.GetKey(KeyCode.D)) data.direction += Vector3.right;

		// Jump and reset are held states, true on every tick while the key is down.
		data.jump = Input.GetKey(KeyCode.X);
		data.resetPos = Input.GetKey(KeyCode.R);

		data.rightClick = rightClickPressed;
		rightClickPressed = false;

		// Hands this tick's input to Fusion; the other callbacks are empty members that
		// INetworkRunnerCallbacks requires.
		input.Set(data);
	}

	public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input)
	{

	}

	public void OnConnectedToServer(NetworkRunner runner)
	{

	}

	public void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason)
	{

	}

	public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token)
	{

	}

	public void OnDisconnectedFromServer(NetworkRunner runner)
	{

	}

	public void OnPlayerJoined(NetworkRunner runner, PlayerRef player)
	{

	}

	public void OnPlayerLeft(NetworkRunner runner, PlayerRef player)
	{

	}

	public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message)
	{

	}

	public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason)
	{

	}

	public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList)
	{

	}

	public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data)
	{

	}

	public void OnSceneLoadDone(NetworkRunner runner)
	{

	}

	public void OnSceneLoadStart(NetworkRunner runner)
	{

	}

	public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data)
	{

	}

	public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken) {

    }

}
