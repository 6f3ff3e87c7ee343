/*
 * Blends the camera background, the gradient sprite and the ambient equator colour toward one
 * entry of themes over two seconds. SetSetting stops any running blend before it starts a new one.
 * Each blend begins from the current colours, so rapid calls continue smoothly from wherever the
 * last one stopped. Player passes its hit count as the id, so themes needs at least three entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Manages color theme of the game, between different levels

[System.Serializable]
public class ThemeSettig
{
    public Color cameraColor;
    public Color gradientColor;
    public Color ambientColor;
}

public class ThemeManager : MSingleton<ThemeManager>
{
    public Camera camera;
    public SpriteRenderer gradient;
    public int currentSettingID;
    public List<ThemeSettig> themes = new List<ThemeSettig>();

    public override void Awake(){
        base.Awake();
        SetBaseTheme();
    }

    public void SetBaseTheme()
    {
        SetSetting(0);
    }

    public void SetSetting(int id){
        // Stopping by name only affects coroutines started with the same string, which is why
        // StartCoroutine uses the string form.
        StopCoroutine("SetThemeOverTime");
        StartCoroutine("SetThemeOverTime", id);
    }

    IEnumerator SetThemeOverTime(int id)
    {
        float lerpTime = 2;
        float elapsedTime = 0;

        // Start colours are captured once, so the lerp is linear in time.
        var currentCameraColor = camera.backgroundColor;
        var currentGradientColor = gradient.color;
        var currentAmbientColor = RenderSettings.ambientEquatorColor;

        while(elapsedTime < lerpTime)
        {
            camera.backgroundColor = Color.Lerp(currentCameraColor,
                themes[id].cameraColor, elapsedTime/lerpTime);
            gradient.color = Color.Lerp(currentGradientColor,
                themes[id].gradientColor, elapsedTime/lerpTime);
            RenderSettings.ambientEquatorColor = Color.Lerp(currentAmbientColor,
                themes[id].ambientColor, elapsedTime/lerpTime);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    void Update(){
        // Picks a random valid index; the integer Random.Range excludes themes.Count.
        if(Input.GetKeyDown(KeyCode.A))
            SetSetting(Random.Range(0, themes.Count));
    }
}
