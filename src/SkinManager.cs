/*
 * Keeps one skin GameObject from skins active at a time, chosen by id, saved under the
 * CURRENT_SKIN PlayerPrefs key and restored in Start. SelectNewSkin falls back to the Default
 * entry for unknown ids, records the chosen id in the static CURRENT_SKIN field and raises the
 * static onSkinChanged event with the new skin object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkinManager : MSingleton<SkinManager>
{
    public List<SkinData> skins = new List<SkinData>();
    public static string CURRENT_SKIN;

    GameObject _currentSkin;

    public static System.Action<GameObject> onSkinChanged;

    void Start()
    {
        SelectNewSkin(PlayerPrefs.GetString("CURRENT_SKIN","Default"));
    }

    public void SelectNewSkin(string skinToSelect)
    {
        Debug.LogError("SELECTED SKIN : " + skinToSelect);
        var item = skins.SingleOrDefault(o => o.skinID == skinToSelect);

        if (item == null)
        {
            skinToSelect = "Default";
            // Single throws unless exactly one entry has the Default id, so the list must contain
            // one.
            item = skins.Single(o => o.skinID == skinToSelect);
        }

        if (_currentSkin != null)
        {
            _currentSkin.SetActive(false);
        }

        CURRENT_SKIN = skinToSelect;
        PlayerPrefs.SetString("CURRENT_SKIN", skinToSelect);
        _currentSkin = item.skin;
        _currentSkin.SetActive(true);

        if(onSkinChanged != null)
        {
            onSkinChanged(item.skin);
        }
    }
}

[System.Serializable]
public class SkinData
{
    public string skinID;
    public GameObject skin;
}
