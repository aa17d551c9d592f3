/*
 * Gathers spawn points from a runner, then hands out the next one for a player, and by default
 * skips a point that is blocked.
 */
using Fusion;
using UnityEngine;

public interface ISpawnPointManagerPrototype<T> where T : Component, ISpawnPointPrototype {
	void CollectSpawnPoints(NetworkRunner runner);
	Transform GetNextSpawnPoint(NetworkRunner runner, PlayerRef player, bool skipIfBlocked = true);
}
