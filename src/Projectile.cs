/*
 * Animates a networked projectile that every peer plays out locally. Launch, on the state
 * authority, writes the endpoints and flight time into networked properties and bumps a launch
 * counter. FixedUpdate on each peer notices when the counter passes the last value it showed,
 * flies the model in a straight line to the target, plays the hit particles, then parks the object
 * out of view until the next launch. A static helper loads a projectile prefab by id from an asset
 * bundle.
 */
using System.IO;
using Fusion;
using UnityEngine;

public partial class Projectile : NetworkBehaviour
{
    [SerializeField] private ParticleSystem particles;
    [SerializeField] private MeshRenderer model;

    /// <summary>
    /// Only an increase of this counter matters, not its value.
    /// </summary>
    [Networked] private int ProjectileCount { get; set; }
    [Networked] private Vector3 SpawnPosition { get; set; }
    [Networked] private Vector3 TargetPosition { get; set; }
    /// <summary>
    /// The last counter value this peer has played; comparing it with ProjectileCount detects a new
    /// launch.
    /// </summary>
    private int _lastVisibleProjectile;

    [Networked] private float ProjectileFloatTime { get; set; }

    private float stoppingDistance = 0.1f;

    private bool launched;
    private bool hit;

    private float projectileSpeed;

    public override void Spawned()
    {
        // Starting from the current count keeps a peer that spawns this object later from
        // replaying earlier launches.
        _lastVisibleProjectile = ProjectileCount;
    }

    public virtual void FixedUpdate()
    {
        if (!launched)
        {
            // New launches wait while a flight is under way. When it ends, only one flight runs
            // even if the counter rose several times, because the baseline jumps to the current
            // count.
            if (ProjectileCount > _lastVisibleProjectile)
            {
                transform.position = SpawnPosition + new Vector3(0, 2, 0);
                targetPos = TargetPosition + new Vector3(0, 2, 0);
                // The speed makes the trip take the float time: points 10 units apart with 2
                // seconds give 5 units per second. A float time of 0 gives an infinite speed.
                projectileSpeed = Vector3.Distance(SpawnPosition, TargetPosition) / ProjectileFloatTime;
                // Setting the target to the launch height keeps the flight level.
                targetPos.y = transform.position.y;
                launched = true; 
                hit = false;
                _lastVisibleProjectile = ProjectileCount;
            }
        }
        else
        {
            if (hit)
            {
                if (particles.isStopped)
                {
                    // Moved out of view and reset to unlaunched with the model visible again,
                    // ready for the next counter increase.
                    transform.position = new Vector3(-200, -200, -200);
                    launched = false;
                    model.enabled = true;
                }
            }
            else if (Vector3.Distance(transform.position, targetPos) > stoppingDistance)
            {
                Vector3 moveDir = targetPos - transform.position;
                Quaternion newRotation = Quaternion.LookRotation(moveDir);

                // Moves speed × deltaTime per tick along the remaining direction.
                transform.position += moveDir.normalized * projectileSpeed * Time.deltaTime;
                transform.rotation = newRotation;
            }
            else
            {
                // Snaps onto the target once within stoppingDistance, then hides the model while
                // the impact particles play.
                transform.position = targetPos;
                particles.Play();
                model.enabled = false;
                hit = true;
            }
        }
    }

    //Launches the projectile from spawnposition to targetposition
    public virtual void Launch(Vector3 spawnPosition, Vector3 targetPosition, float projectileFloatTime)
    {
        // Only the state authority writes networked state; other peers receive the launch through
        // replication.
        if (!HasStateAuthority)
        {
            return;
        }
        // The authority picks the launch up through the count check in FixedUpdate, as every peer does.
        SpawnPosition = spawnPosition;
        TargetPosition = targetPosition;
        ProjectileFloatTime = projectileFloatTime;
        // Incremented after the endpoints and time are written, in the same call.
        ProjectileCount++;
    }

    /// <summary>
    /// Only id 1 has a prefab, and any other id returns null. Unload(false) releases the bundle but
    /// keeps the loaded prefabs usable, so the first one can still be returned.
    /// </summary>
    public static GameObject GetProjectileGameObject(int projectileId)
    {
        switch (projectileId)
        {
            case 1:
                string musicianBundle = Path.Combine(Application.streamingAssetsPath, "AssetBundles/projectiles/musicianbasic");
                AssetBundle musicianAssetBundle = AssetBundle.LoadFromFile(musicianBundle);
                GameObject[] musicianFabs = musicianAssetBundle.LoadAllAssets<GameObject>();
                musicianAssetBundle.Unload(false);
                return musicianFabs[0];
        }

        return null;
    }
}
