/*
 * Turns elapsed play seconds into a progression value from 0 to 1 and pushes it, with the second
 * count, to the current skin's IProgressionObject and to each IProgressionObject component found
 * on the configured objects. GameManager drives it: StartGameProgression resets and starts a
 * one-second counter, Pause and Resume gate that counter without stopping it, and ReloadGame
 * reports the session time to Unity Analytics and resets. playerObject is set only by
 * SkinManager.onSkinChanged and must be set before any update runs.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class GameProgression : MonoBehaviour {

    /// <summary>
    /// Seconds after which progression stays at 1.
    /// </summary>
    public int topSessionTime = 30;
    public GameObject[] progressionObjects;

    private readonly List<IProgressionObject> _componentsToUpdate = new List<IProgressionObject>();
    private int _currentSesionTime;
    private float _currentProgression;
    public IProgressionObject playerObject;
    private bool _isProgressionPaused;

    void Awake()
    {
		SkinManager.onSkinChanged += OnSkinChanged;

        //Find all Components that implements IProgressionObject
        _currentSesionTime = 0;
        foreach (GameObject o in progressionObjects)
        {
            // Collects each implementing component on the object, so one GameObject can supply
            // several receivers.
            IProgressionObject[] tempProgressionObject = o.GetComponents<IProgressionObject>();
            if (tempProgressionObject != null)
            {
                _componentsToUpdate.AddRange(tempProgressionObject);
            }
            else
            {
                Debug.LogError(string.Format("GameObject: {0}, doesn't implemnent IProgressionObject", o.name));
            }
        }
    }

	void OnSkinChanged(GameObject skin){
		playerObject = skin.GetComponent<IProgressionObject>();
	}

    public void ReloadGame(){

        Analytics.CustomEvent("CancelGame",new Dictionary<string,object>(){{"SessionTime",_currentSesionTime}});
        this._currentSesionTime = 0;
        this._currentProgression = 0f;
        CancelInvoke("SesionTimeCounter");
        this._isProgressionPaused = false;
    }

    public void StartGameProgression()
    {
        this._currentProgression = 0.0f;
        this._currentSesionTime = 0;

        //Initialize game with 0 progression
        UpdateProgressionObjects();

        //Start counter
        CancelInvoke("SesionTimeCounter");
        // Fires every second; with the default 30, progression is 15/30 = 0.5 after 15 ticks and
        // stays at 1.0 from tick 30 on.
        InvokeRepeating("SesionTimeCounter", 0.0f, 1.0f);
    }

    void SesionTimeCounter()
    {
        // Ticks keep firing while paused but change nothing, so a pause does not advance the
        // session time.
        if (_isProgressionPaused) {
            return;
        }
        _currentSesionTime++;

        //Clamp to top time
        _currentSesionTime = Mathf.Clamp(_currentSesionTime, 0, topSessionTime);

        //Update progression
        _currentProgression = (float)_currentSesionTime / topSessionTime;

        UpdateProgressionObjects();
    }

    void UpdateProgressionObjects()
    {
        //Iterate through all hooked objects
        playerObject.ApplyProgression(_currentProgression, _currentSesionTime);

        foreach (IProgressionObject iProgressionObject in _componentsToUpdate)
        {
            iProgressionObject.ApplyProgression(_currentProgression, _currentSesionTime);
        }
    }

    public void PauseProgression(){
        this._isProgressionPaused = true;
    }

    public void ResumeProgression(){
        this._isProgressionPaused = false;
    }

	void OnDestroy(){
		SkinManager.onSkinChanged -= OnSkinChanged;
	}
}
