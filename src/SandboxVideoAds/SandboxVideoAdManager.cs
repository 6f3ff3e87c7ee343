/*
 * After the remote settings load, picks the first listed ad as current and downloads every listed
 * video into persistentDataPath, one request after another. Whenever the current setting changes,
 * or the current setting's file finishes saving, every SandboxVideoAdPlayer in the scene is
 * notified. Players then ask GetCurrentVideoLocalUri, which returns a path only once that file
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SandboxVideoAds
{
    // Keeps the cross-promotion videos cached locally and tells the players which one is on top.
    public class SandboxVideoAdManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared on destroy only while it still points to this instance.
        /// </summary>
        public static SandboxVideoAdManager Instance;

        public SandboxVideoAdRemoteSettingsManager remoteSettings;

        readonly HashSet<string> _savedIds = new HashSet<string>();

        public SandboxVideAdSetting CurrentSetting { get; private set; }

        void Awake()
        {
            Instance = this;
            // Falls back to the settings component on the same object.
            if (remoteSettings == null)
                remoteSettings = GetComponent<SandboxVideoAdRemoteSettingsManager>();
        }

        void Start()
        {
            // Loading happens in Start, after every Awake has run, and OnSettingsLoaded continues
            // once the list is available.
            remoteSettings.LoadSettings(OnSettingsLoaded);
        }

        void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        void OnSettingsLoaded()
        {
            // Chooses the first setting only when none is current yet, so a later reload keeps the
            // current choice.
            if (CurrentSetting == null)
                SetCurrent(remoteSettings.GetNextSettingAfter(null));
            StartCoroutine(DownloadVideos(remoteSettings.adsList));
        }

        IEnumerator DownloadVideos(List<SandboxVideAdSetting> settings)
        {
            foreach (var setting in settings)
            {
                using WWW www = new WWW(remoteSettings.adsSettingsUrl + setting.video_name);
                yield return www;

                if (www.error != null)
                {
                    Debug.Log("Video ad download failed: " + setting.video_name + " (" + www.error + ")");
                    // A failed video is logged and skipped, stays out of _savedIds, and its local
                    // URI remains empty.
                    continue;
                }

                // Creates the data folder if needed before the first write.
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllBytes(LocalPath(setting), www.bytes);
                _savedIds.Add(setting.id);
                Debug.Log("Video ad saved: " + LocalPath(setting));
                // When the file of the current setting is saved, the players are told again so
                // they can switch to the local copy.
                if (setting == CurrentSetting)
                    NotifyPlayers();
            }
        }

        public void ShowNextVideo()
        {
            // Before the list has loaded this gives null, so nothing is current yet.
            SetCurrent(remoteSettings.GetNextSettingAfter(CurrentSetting?.id));
        }

        public string GetCurrentVideoLocalUri()
        {
            // Returns an empty string while nothing is current or its file has not been saved yet.
            if (CurrentSetting == null || !_savedIds.Contains(CurrentSetting.id))
                return "";
            return LocalPath(CurrentSetting);
        }

        public void OnAdClick(SandboxVideAdSetting setting)
        {
            if (setting == null)
                return;
            // On the iOS player this opens the store page by ios_id_store; on every other platform
            // it opens the market page by android_id.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                Application.OpenURL("itms-apps://itunes.apple.com/app/id" + setting.ios_id_store);
            else
                Application.OpenURL("market://details?id=" + setting.android_id);
        }

        void SetCurrent(SandboxVideAdSetting setting)
        {
            // Setting the same setting again is ignored, so players are not notified twice.
            if (setting == CurrentSetting)
                return;
            CurrentSetting = setting;
            NotifyPlayers();
        }

        void NotifyPlayers()
        {
            foreach (var player in FindObjectsOfType<SandboxVideoAdPlayer>())
                player.OnNewItemOnTopInQueue();
        }

        static string LocalPath(SandboxVideAdSetting setting)
        {
            return Path.Combine(Application.persistentDataPath, setting.video_name);
        }
    }
}
