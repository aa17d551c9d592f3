/*
 * Shows one map as a tile. SetMap keeps the map and writes its name and "width x height" size, and
 * onClick raises OnClick with that map for LobbySettingController to handle.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class MapListTileController : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI mapName;
    [SerializeField] TextMeshProUGUI mapSize;

    Map map;

    public event EventHandler<Map> OnClick;

    public void onClick()
    {
        OnClick(this, map);
    }

    public void SetMap(Map map)
    {
        this.map = map;
        SetMapNameLabel(map.MapName);
        SetMapSizeLabel(map.Width.ToString() + " x " + map.Height.ToString());
    }

    public void SetMapNameLabel(string label)
    {
        mapName.text = label;
    }

    public void SetMapSizeLabel(string label)
    {
        mapSize.text = label;
    }

}
