using System;
using UnityEngine;

/// <summary>
/// Holds the data of one building, like name, icon etc
/// </summary>
[Serializable]
public class BuildingData
{
    public string name;

    public GameObject prefab;

    public Sprite icon;
}
