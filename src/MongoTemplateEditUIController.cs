/*
 * Lists the stored maps as ExistingMapUIController tiles under parent. The list is rebuilt on
 * every MongoMapApi refresh and once when maps first become available.
 */
using UnityEngine;
using RectTransform = UnityEngine.RectTransform;
using System.Collections.Generic;

public class MongoTemplateEditUIController : MonoBehaviour
{
    [SerializeField] private Transform parent;
    [SerializeField] private ExistingMapUIController editTile;
    private List<Map> listMaps = null;

    void Start()
    {
        MongoMapApi.Instance.OnRefresh += OnRefresh_MongoMapApi;
    }

    void Update()
    {
        // listMaps stays null until the first rebuild, so this builds the list once as soon as the
        // maps have loaded.
        if (MongoMapApi.Instance.GetMaps() != null && listMaps == null) OnRefresh();        
    }

    private void OnRefresh_MongoMapApi(object sender, MapCrud e)
    {
        // If the deleted map is the one open in the editor, the editor resets to a blank unnamed 4
        // by 4 map.
        if (e.action == Action.DELETE && e.mapId == GridMakerController.Instance.GetId()) {
            GridMakerController.Instance.SetMapModel(new MapModel("", "", 4, 4, new List<GridPosition>()), UpdateMethod.DELETE);
        }
        OnRefresh();
    }

    private void ClearContent()
    {
        foreach (Transform child in parent)
        {
            Destroy(child.gameObject);
        }
    }

    public void OnRefresh()
    {
        listMaps = MongoMapApi.Instance.GetMaps();
        ClearContent();
        for (int i = 0; i < listMaps.Count; ++i) {
            ExistingMapUIController mapTile = Instantiate(editTile, parent);
            mapTile.SetMap(listMaps[i]);
        }
        RectTransform rt = parent.GetComponent<RectTransform>();
        // The content height allows 125 per tile plus 75, so three maps give 450.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, listMaps.Count * 125 + 75);
    }
}
