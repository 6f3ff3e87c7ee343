using System.Collections;
using PribeNex;
using UnityEngine;
using GoogleMobileAds.Api;


namespace PribeNex
{
    /// <summary>
    /// This is our singleton class
    /// </summary>
    [RequireComponent(typeof(UnityMainThreadDispatcher))]
    public class AdMediation : MSingleton<AdMediation>
    {
        #region Private Attributes

        // true if gould purchase
        private bool _adsRemoved;

        // if play hide banner true
        private bool _isBannerHided;

        // banner view object that help to view banner at the container
        private BannerView _bannerView;

        // interstitial ads object
        private InterstitialAd _interstitial;

        // the call back used when closing the interstitial ad
        private System.Action _interstitialClosedCallback;

        // rewarded video ad
        private RewardBasedVideoAd _rewardBasedVideo;

        // close callback when complete view of rewarded video ad video
        private System.Action _onRewardedVideoClosed;

        // rewarded video ads callback when complate full view of rewarded video.
        private System.Action _onRewardedVideoCompleted;
        #endregion

        #region Public Attibutes

        // ads interval when AD fail to load try to reload ads with this sec.
        private int _retryToLoadInterval = 5;
        #endregion 
        #region Unity events
        /// <summary>        
        /// Start of unity 
        /// </summary>
        /// <returns></returns>
        private IEnumerator Start()
        {
            // Platform specific banner id
            string appID = "unexpected_platform";
#if UNITY_ANDROID && !UNITY_EDITOR
            appID                           = SandboxLibrarySettings.ADMOB_ANDROID_APP_ID;
#elif (UNITY_IPHONE || UNITY_EDITOR_OSX)
        // iOS
        appID       = SandboxLibrarySettings.ADMOB_IOS_APP_ID;
#endif

            // Set Admob App Id.
            MobileAds.Initialize(appID);

            // Get singleton reference
            _rewardBasedVideo = RewardBasedVideoAd.Instance;

            // Rewarded videos(https://firebase.google.com/docs/reference/unity/class/firebase/ads/rewarded-video-ad.html)
            _rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            _rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            _rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

            // Wait for Shared preferences to load.
            yield return new WaitForSecondsRealtime(1f);

            // Load All ad in the case of ads is not removed yet.
            if (_adsRemoved)
                Debug.Log("Ads are removed...");
            else
            {
                RequestBanner();
                RequestInterstitial();
            }
            RequestRewardBasedVideo();
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Platform specitifc AdReques.Builder
        /// </summary>
        /// <returns></returns>
        private AdRequest CreateAdRequest()
        {
            var builder = new AdRequest.Builder();

            return builder.Build();
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Remove All exsiting ads.
        /// </summary>
        public void RemoveAds()
        {
            // Return if ad is already removed
            if (_adsRemoved)
            {
                return;
            }

            // Make ad removed variable to true
            _adsRemoved = true;

            // Destory current banner
            DestroyCurrentBanner();

            // destory current interstitial ad.
            DestroyCurrentInterstitial();

        }

        /// <summary>
        /// Hide view of banner ad
        /// </summary>
        public void HideBanner()
        {
            if (_bannerView == null || _adsRemoved)
                return;
            _isBannerHided = true;
            _bannerView.Hide();
        }

        /// <summary>
        /// Show banner view.
        /// </summary>
        public void ShowBanner()
        {
            if (_bannerView == null || _adsRemoved)
                return;
            _isBannerHided = false;
            _bannerView.Show();
        }
        #endregion

        #region Private Functions
        #region Banner

        private void DestroyCurrentBanner()
        {
            // return if banner view is null
            if (_bannerView == null)
                return;
            try
            {
                _bannerView.OnAdFailedToLoad -= HandleAdFailedToLoad;
                _bannerView.OnAdLoaded -= HandleBannerLoaded;
                _bannerView.Hide();
                _bannerView.Destroy();
                _bannerView = null;
            }
            catch { }
        }

        private void RequestBanner()
        {
            if (_adsRemoved)
                return;

            // Platform specific banner id
            string unitId = "unexpected_platform";
#if UNITY_ANDROID && !UNITY_EDITOR
            unitId = SandboxLibrarySettings.ADMOB_ANDROID_BANNER_ID;
#elif (UNITY_IPHONE || UNITY_EDITOR_OSX)
        // iOS
        unitId   = SandboxLibrarySettings.ADMOB_IOS_BANNER_ID;
#endif

            // Destory current banner
            DestroyCurrentBanner();

            // Create a banner
            _bannerView = new BannerView(unitId, AdSize.Banner, SandboxLibrarySettings.ADMOB_BANNER_POSITION);


            // add events to the banner
            _bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
            _bannerView.OnAdLoaded += HandleBannerLoaded;

            // load banner with ad request.
            _bannerView.LoadAd(CreateAdRequest());

        }

        private void HandleBannerLoaded(object sender, System.EventArgs e)
        {
            if (_isBannerHided && _bannerView != null)
                _bannerView.Hide();
        }

        private IEnumerator RetryBannerRequest()
        {
            yield return new WaitForSecondsRealtime(_retryToLoadInterval);
            RequestBanner();
        }

        private void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(RetryBannerRequest());
        }
        #endregion

        #region Interstitials

        private void DestroyCurrentInterstitial()
        {
            // return if interstitial is null
            if (_interstitial == null)
                return;
            try
            {
                _interstitial.OnAdFailedToLoad -= HandleInterstitialFailedToLoad;
                _interstitial.OnAdClosed -= HandleInterstitialClosed;
                _interstitial.Destroy();
                _interstitial = null;
                if (_interstitialClosedCallback != null)
                {
                    _interstitialClosedCallback();
                    _interstitialClosedCallback = null;
                }
            }
            catch { }
        }

        private void RequestInterstitial()
        {
            // Return if ad removed
            if (_adsRemoved)
                return;

            // Platform specific banner id
            string unitId = "unexpected_platform";
#if UNITY_ANDROID && !UNITY_EDITOR
            unitId   = SandboxLibrarySettings.ADMOB_ANDROID_INTERSTITIAL_ID;
#elif (UNITY_IPHONE || UNITY_EDITOR_OSX)
        // iOS
        unitId   = SandboxLibrarySettings.ADMOB_IOS_INTERSTITIAL_ID;
#endif

            // Destory current interstial ad
            DestroyCurrentInterstitial();

            // Create Interstial ad variaible
            _interstitial = new InterstitialAd(unitId);

            // Add Events to interstitial
            _interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
            _interstitial.OnAdClosed += HandleInterstitialClosed;

            // Load interstitial
            _interstitial.LoadAd(CreateAdRequest());
        }

        private IEnumerator RetryInterstitialRequest()
        {
            yield return new WaitForSecondsRealtime(_retryToLoadInterval);
            RequestInterstitial();
        }

        /// <summary>
        /// Show interstitial if  IsInterstitialAvailable() return true
        /// </summary>
        /// <param name="onCloseAction"></param>
        public void ShowInterstitial(System.Action onCloseAction)
        {

            _interstitialClosedCallback = onCloseAction;

            _interstitial.Show();
        }

        /// <summary>
        /// return true if interstitial is available and loaded to view.
        /// </summary>
        /// <returns></returns>
        public bool IsInterstitialAvailable()
        {
            if (_adsRemoved)
                return false;

            // Platform specific values
            int freeRuns = PlayerPrefs.GetInt("admob_totalSessions", 0);
            if (freeRuns < SandboxLibrarySettings.ADMOB_FREE_RUNS)
            {
                freeRuns++;
                PlayerPrefs.SetInt("admob_totalSessions", freeRuns);
                return false;
            }

            int sessionsSinceLastAd = PlayerPrefs.GetInt("admob_localSesions", 0);
            if (sessionsSinceLastAd < SandboxLibrarySettings.ADMOB_AD_INTERVAL)
            {
                sessionsSinceLastAd++;
                PlayerPrefs.SetInt("admob_localSesions", sessionsSinceLastAd);
                return false;
            }

            if (_interstitial != null && _interstitial.IsLoaded())
            {
                sessionsSinceLastAd = 0;
                PlayerPrefs.SetInt("admob_localSesions", sessionsSinceLastAd);
                return true;
            }

            return false;
        }

        private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(RetryInterstitialRequest());
        }

        void HandleInterstitialClosed(object sender, System.EventArgs args)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(HandleInterstitialClosedMainThread());
        }

        private IEnumerator HandleInterstitialClosedMainThread()
        {
            if (_interstitialClosedCallback != null)
            {
                _interstitialClosedCallback();
                _interstitialClosedCallback = null;
            }

            RequestInterstitial();
            yield return null;
        }

        private void RequestRewardBasedVideo()
        {
            // Platform specific values            
            string adUnitId = "unexpected_platform";
#if UNITY_ANDROID && !UNITY_EDITOR
        adUnitId                        = SandboxLibrarySettings.ADMOB_ANDROID_REWARDED_VIDEO_ID;
#elif (UNITY_IPHONE || UNITY_EDITOR_OSX)
        // iOS
        adUnitId                       = SandboxLibrarySettings.ADMOB_IOS_REWARDED_VIDEO_ID;
#endif

            // Load rewarded video ad.
            _rewardBasedVideo.LoadAd(CreateAdRequest(), adUnitId);
        }

        private IEnumerator RetryRewardedRequest()
        {
            yield return new WaitForSecondsRealtime(_retryToLoadInterval);
            RequestRewardBasedVideo();
        }
        #region Rewarded Videos

        /// <summary>
        /// return true if rewarded video is ready
        /// </summary>
        /// <returns></returns>
        public bool IsRewardedVideoReady()
        {
            return _rewardBasedVideo != null && _rewardBasedVideo.IsLoaded();
        }

        public void ShowRewardBasedVideo(System.Action onClosed, System.Action onVideoCompleted)
        {
            if (Application.isEditor)
            {
                if (onClosed != null)
                    onClosed();

                if (onVideoCompleted != null)
                    onVideoCompleted();

                Debug.Log("You are in editor !");
                return;
            }

            if (!IsRewardedVideoReady())
            {
                Debug.Log("Rewarded video isn't ready yet!");

                if (onClosed != null)
                    onClosed();

                return;
            }

            _onRewardedVideoClosed = onClosed;
            _onRewardedVideoCompleted = onVideoCompleted;
            _rewardBasedVideo.Show();
        }

        private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(RetryRewardedRequest());
        }

        private void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(HandleRewardBasedVideoClosedMainThread());
        }

        private IEnumerator HandleRewardBasedVideoClosedMainThread()
        {
            if (_onRewardedVideoClosed != null)
            {
                _onRewardedVideoClosed();
                _onRewardedVideoClosed = null;
            }

            RequestRewardBasedVideo();
            yield return null;
        }


        private void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(HandleRewardBasedVideoRewardedMainThread());
        }

        private IEnumerator HandleRewardBasedVideoRewardedMainThread()
        {
            if (_onRewardedVideoCompleted != null)
            {
                _onRewardedVideoCompleted();
                _onRewardedVideoCompleted = null;
            }
            yield
                return null;
        }
        #endregion
        #endregion

        #endregion
    }

}
