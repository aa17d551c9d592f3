using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Realms;
using UnityEngine;

/// <summary>
/// Singleton map store kept across scene loads. Maps live in a local realm file under the
/// persistent data path; after every write the list is reloaded and OnRefresh reports the change.
/// </summary>
public class MongoMapApi : MonoBehaviour
{
    public static MongoMapApi Instance { get; private set; }

    [SerializeField] private string realmFileName = "maps.realm";
    private Realm realm;
    private List<Map> listMaps;

    public event EventHandler<MapCrud> OnRefresh;

    private void Awake()
    {
        // A second copy appears when a scene holding this object is loaded again; the first one
        // keeps the open realm.
        if (Instance != null)
        {
            Debug.Log("More that one MongoMapApi, deleting this duplicate");
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        realm = Realm.GetInstance(new RealmConfiguration(Path.Combine(Application.persistentDataPath, realmFileName)));
        LoadMaps();
    }

    /// <summary>
    /// Null only before Awake has loaded the maps.
    /// </summary>
    public List<Map> GetMaps() => listMaps;

    /// <summary>
    /// Inserts a new map, then raises OnRefresh with ADD and its id.
    /// </summary>
    public async Task WriteToMapsCollection(Map map)
    {
        await realm.WriteAsync(() => realm.Add(map));
        Refresh(Action.ADD, map.Id.ToString());
    }

    /// <summary>
    /// Replaces the stored map with the same id (inserts it when missing), then raises OnRefresh
    /// with UPDATE.
    /// </summary>
    public async Task UpdateToMapsCollection(Map map)
    {
        await realm.WriteAsync(() => realm.Add(map, update: true));
        Refresh(Action.UPDATE, map.Id.ToString());
    }

    /// <summary>
    /// Deletes the stored map with this map's id, then raises OnRefresh with DELETE and that id.
    /// </summary>
    public async Task DeleteFomMapsCollection(Map map)
    {
        string id = map.Id.ToString();
        await realm.WriteAsync(() =>
        {
            Map stored = realm.Find<Map>(map.Id);
            if (stored != null) realm.Remove(stored);
        });
        Refresh(Action.DELETE, id);
    }

    private void LoadMaps() => listMaps = realm.All<Map>().ToList();

    private void Refresh(Action action, string mapId)
    {
        LoadMaps();
        OnRefresh?.Invoke(this, new MapCrud(action, mapId));
    }
}
