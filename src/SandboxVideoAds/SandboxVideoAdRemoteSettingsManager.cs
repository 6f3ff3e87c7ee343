/*
 * Downloads a JSON list of video ad settings from adsSettingsUrl, takes out the entry describing
 * this app, and keeps the highest-priority ads, up to the cache limit, as a rotation queue.
 * LoadSettings stores a callback and starts the download coroutine. On success, Processjson parses
 * the text and FillQueue orders and trims the list. The callback runs only if at least one ad
 * remains. GetNextSettingAfter then walks the queue in a cycle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SandboxVideoAds
{
    public class SandboxVideoAdRemoteSettingsManager : MonoBehaviour
    {
        [Header("Full ads settings")]
        public SandboxVideoAdSettings adsSettingsObject;

        [Header("Ads data")]
        public List<SandboxVideAdSetting> adsSetting;

        [Header("Ads list ordered by priority. They will be shown in this order")]
        public List<SandboxVideAdSetting> adsList;

        public string adsSettingsUrl = "https://cdn.example/cross-ads/";

        [Header("Other info")]
        public string appBundleId;
        [Header("If app downloaded it's own ads settings from remote. Will be shown below")]
        public SandboxVideAdSetting thisAppSetting;


        /// <summary>
        /// Creates the list lazily, so queries made before a load see an empty queue instead of
        /// null.
        /// </summary>
        List<SandboxVideAdSetting> AdsList
        {
            get
            {
                if (adsList == null)
                {
                    adsList = new List<SandboxVideAdSetting>();
                }

                return adsList;
            }
        }

        System.Action onSettingLoaded;
        public void LoadSettings(System.Action onSettingLoaded)
        {
            this.onSettingLoaded = onSettingLoaded;
            StartCoroutine(LoadSettingsProcessServer());
        }

        IEnumerator LoadSettingsProcessServer()
        {
            using WWW www = new WWW(adsSettingsUrl + "video_settings.json");
            yield return www;

            // On a download error only a log line is written and the stored callback is never
            // invoked.
            if (www.error == null)
            {
                Processjson(www.text);
            }
            else
            {
                Debug.Log("ERROR: " + www.error);
            }
        }

        void Processjson(string jsonString)
        {
            adsSettingsObject = JsonUtility.FromJson<SandboxVideoAdSettings>(jsonString);
            adsSetting = adsSettingsObject.settings;

            SandboxVideAdSetting masterVideoSetting = null;

            appBundleId = Application.identifier;
            // The app's own entry is matched by bundle identifier, against ios_id on iPhone and
            // android_id elsewhere, so that entry goes to thisAppSetting and stays out of the
            // queue.
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                masterVideoSetting = adsSetting.Find(s => s.ios_id == appBundleId);
            }
            else
            {
                masterVideoSetting = adsSetting.Find(s => s.android_id == appBundleId);
            }
            
            if (masterVideoSetting != null)
            {
                thisAppSetting = masterVideoSetting;
                adsSetting.Remove(masterVideoSetting);
            }

            FillQueue();
        }

        void FillQueue()
        {
            // For example, priorities 3, 9 and 5 with a limit of 2 give 9 then 5; a limit of 0
            // leaves the queue empty, and the callback does not fire.
            adsList = adsSetting.OrderByDescending(item => item.priority).Take(adsSettingsObject.appCanCacheVideosLimit).ToList();

            //anounce to anyone who is waiting
            if (AdsList.Count > 0)
                onSettingLoaded.Invoke();
        }

        public SandboxVideAdSetting GetNextSettingAfter(string id)
        {
            if (AdsList.Count == 0)
                return null;

            //not shown yet
            if (string.IsNullOrEmpty(id))
                return AdsList[0];

            //current item, try to find the next one
            int currentAdIndex = AdsList.FindIndex(item=>item.id == id);
            // An unknown id makes FindIndex return -1, so the walk restarts at index 0; the last
            // index also wraps to 0, so with three ads the id at index 2 yields index 0.
            int nextIndex = currentAdIndex + 1;
            if (nextIndex >= AdsList.Count)
            {
                nextIndex = 0;
            }

            return AdsList[nextIndex];
        }
    }

    [System.Serializable]
    public class SandboxVideoAdSettings
    {
        public List<SandboxVideAdSetting> settings;
        public int appCanCacheVideosLimit;
    }

    [System.Serializable]
    public class SandboxVideAdSetting
    {
        public string android_id;
        public string ios_id;
        public string ios_id_store;
        public string video_name;
        public string id;
        public int priority;
    }


}
