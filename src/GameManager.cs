/*
 * Runs one play session. Awake loads the saved high score, level and pro flag. After that,
 * StartGame, PauseGame/ResumeGame, GameOver, Revive and CancelGame each put the same collaborators
 * (progression, obstacles, UI, player, camera animator, wind particles) into the matching state.
 * The player reference arrives only through SkinManager.onSkinChanged, so a skin must be announced
 * before StartGame or Revive touch _player. While a run is active, a repeating CheckUserHeight
 * tick turns upward movement into level progress, saved to PlayerPrefs on each level-up, and a
 * rewarded video can grant one revive per session.
 */
using UnityEngine;
using System;
using GameAnalyticsSDK;
using PribeNex;

public class GameManager : MSingleton<GameManager>
{
    public UiManager ui;
    public int currentPlayerLevel = 1;

    public Animator cameraAnimation;
    public ObstacleManager obstacleManager;
    public GameProgression progressionManager;

    public bool wasReviveUsedInThisSession = false;

    /// <summary>
    /// Raised with the running total after AddScore, and with 0 when a game starts or is canceled.
    /// </summary>
    public static Action<int> onScoreChanged;
    public int highScore;
    public int score;
    public ParticleSystem windFx;
    private ParticleSystem.MainModule windFxMainModule;
    [HideInInspector]
    public int _currentHeight;
    private int _nextLevelHeight = 40;
    /// <summary>
    /// Highest whole-unit player Y seen in this run; reset only in StartGame, so it carries across
    /// level-ups and revives.
    /// </summary>
    private int _lastY;
    private Transform _playerTransform;
    private Player _player;

    public GameObject vinylButton;
    public UiPanel_InGame inGameUI;
    public override void Awake ()
    {
        AdMediation.Instance.RemoveAds();
        base.Awake ();
        highScore = PlayerPrefs.GetInt("_highscore",0);
        this.currentPlayerLevel = PlayerPrefs.GetInt ("currentPlayerLevel", 0);
        SandboxLibrarySettings.IS_PRO = PlayerPrefs.GetInt ("IS_PRO", 0) == 1;
		// Unsubscribed in OnDestroy so the static event stops calling this manager once it is
		// destroyed.
		SkinManager.onSkinChanged += OnSkinChanged;
    }

	void OnSkinChanged(GameObject skin){
		_player = skin.GetComponent<Player> ();

		_playerTransform = skin.transform;
	}

    public void UnlockProVersion()
    {
        AdMediation.Instance.RemoveAds();
        SandboxLibrarySettings.IS_PRO = true;
        PlayerPrefs.SetInt("IS_PRO",1);
    }

    void Start () {
        Application.targetFrameRate = 60;
        // The main module is cached once; its simulationSpeed switches between 0.15 in menus and
        // 0.3 during play.
        this.windFxMainModule = windFx.main;
        this.windFxMainModule.simulationSpeed = 0.15f;
        if(SandboxLibrarySettings.IS_PRO){
            this.UnlockProVersion();
        }
        GameAnalytics.Initialize();
    }

    public void AddScore(int s)
    {
        this.score += s;

        if(onScoreChanged != null)
            onScoreChanged(this.score);
    }

    public void StartGame()
    {
        inGameUI.InitializeLevelBar (currentPlayerLevel);
        _currentHeight = 0;
        _lastY = 0;
        wasReviveUsedInThisSession = false;
        ThemeManager.Instance.SetBaseTheme();
        vinylButton.SetActive (false);

		if(onScoreChanged != null)
        	onScoreChanged(0);

        windFxMainModule.simulationSpeed = 0.3f;

        this.progressionManager.StartGameProgression();
        this.obstacleManager.StartGame();

        this.ui.OnGameStarted();
        this._player.OnGameStarted();
        this.cameraAnimation.SetBool("InGame",true);

        // Clearing first keeps a repeated StartGame from stacking two height tickers.
        CancelInvoke ("CheckUserHeight");

        InvokeRepeating ("CheckUserHeight", 0.0f, 0.5f);
    }

    public void CancelGame()
    {
        CancelInvoke ("CheckUserHeight");
        ThemeManager.Instance.SetBaseTheme();
        vinylButton.SetActive (true);

        windFxMainModule.simulationSpeed = 0.15f;

        this.progressionManager.ReloadGame();
        this.obstacleManager.CancelGame();

        this.ui.OnGameCanceled();
        this._player.OnCancelGame();

        this.cameraAnimation.SetBool("InGame",false);
        
        this.cameraAnimation.Play("Menu",0,0);
        Time.timeScale = 1;

        score = 0;
		onScoreChanged(0);

        if(AdMediation.Instance.IsInterstitialAvailable())
        {
            AdMediation.Instance.ShowInterstitial(() => { });
        }

        
    }

    public void GameOver()
    {
        CancelInvoke ("CheckUserHeight");

        windFxMainModule.simulationSpeed = 0.15f;
        this.progressionManager.PauseProgression();
        // The revive option is offered only while no revive has been used this session.
        this.ui.OnKilled (!wasReviveUsedInThisSession);
        this.obstacleManager.OnGameOver();
    }

    public void OnButtonCancelRevive()
    {
        this.ui.OnKilled(false);
    }
    public void TryToRevive()
    {
        this.ui.ShowEmptyPanel();
        AdMediationRewardedVideoController.Instance.Watch(OnRewardedVideoWatched, OnRewardedVideoClosed);
    }

    void OnRewardedVideoClosed()
    {
        this.OnButtonCancelRevive();
    }

    void OnRewardedVideoWatched()
    {
        wasReviveUsedInThisSession = true;
        this.Revive();
    }

    public void Revive()
    {
        windFxMainModule.simulationSpeed = 0.3f;

        this.progressionManager.ResumeProgression();
        this.ui.OnGameResumed();
        this.obstacleManager.StartGame();

        this._player.Revive();

        // Clears obstacles within 30 units of the revived player so it is not killed again at
        // once; the tagged collider is a child and the Obstacle component sits on its parent.
        Collider[] hitColliders = Physics.OverlapSphere(_player.transform.position, 30f);

        foreach (var hitCollider in hitColliders)
        {
            if(hitCollider.tag == "Obstacle"){
                hitCollider.transform.parent.GetComponent<Obstacle>().Deactivate();
            }
        }


        CancelInvoke ("CheckUserHeight");

        InvokeRepeating ("CheckUserHeight", 0.0f, 0.5f);
    }

    public void PauseGame()
    {
        CancelInvoke ("CheckUserHeight");
        this.progressionManager.PauseProgression();
        this.ui.OnGamePaused();
        Time.timeScale = 0;

    }
    public void ResumeGame()
    {
        this.progressionManager.ResumeProgression();
        this.ui.OnGameResumed();
        Time.timeScale = 1;

        InvokeRepeating ("CheckUserHeight", 0.0f, 0.5f);
    }

    void CheckUserHeight()
    {
        // Y is truncated to an int, so only rising into a higher whole unit counts, and at most
        // one step is added per tick however far the player climbed.
        int playerY = (int)_playerTransform.position.y;

        if (playerY > _lastY) {
            _currentHeight++;
            _lastY = playerY;
            // For example, 10 counted steps out of 40 fill the bar to 0.25.
            inGameUI.UpdateLevelBarProgress ((float)_currentHeight/_nextLevelHeight);
        }

        // On reaching 40 the counter restarts at 0, the level is raised, reported as achievement
        // progress and saved, and the bar is rebuilt empty.
        if (_currentHeight >= _nextLevelHeight) {
            _currentHeight = 0;
            this.currentPlayerLevel++;
            SandboxAchievements.Instance.SetAchievementProgress(currentPlayerLevel);
            PlayerPrefs.SetInt ("currentPlayerLevel", currentPlayerLevel);
            inGameUI.InitializeLevelBar (currentPlayerLevel);
            inGameUI.UpdateLevelBarProgress (0.0f);
        }
    }

	void OnDestroy(){
		SkinManager.onSkinChanged -= OnSkinChanged;
	}
}
