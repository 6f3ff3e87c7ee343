/*
 * Plays SandboxVideoAdManager's current video ad on this object's VideoPlayer and shows it by
 * making the CanvasGroup visible and clickable, and hides the group when there is no ad.
 * UpdateState runs on enable and when a new item reaches the top of the queue. It compares the
 * cached setting with CurrentSetting, hides the group if they differ, and then prepares the local
 * file. When preparation completes, PlayVideo plays the clip, shows the group and restarts the
 * ShowAd animation. A click passes the cached setting back to the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace SandboxVideoAds
{
    public class SandboxVideoAdPlayer : MonoBehaviour
    {

        VideoPlayer _videoPlayer;
        CanvasGroup _canvasGroup;
        Button _button;
        SandboxVideAdSetting _adData;
        Animator _animator;

        void Awake()
        {
            _videoPlayer = GetComponent<VideoPlayer>();
            _canvasGroup = GetComponent<CanvasGroup>();
            _button = GetComponent<Button>();

            _button.onClick.AddListener(OnAdClick);

            _animator = GetComponent<Animator>();
            // Playback comes from a file path assigned to url, not from a clip asset.
            _videoPlayer.source = VideoSource.Url;
        }

        public void OnAdClick()
        {
            SandboxVideoAdManager.Instance.OnAdClick(_adData);
        }

        private void OnEnable()
        {
            UpdateState();
        }

        public void OnNewItemOnTopInQueue()
        {
            UpdateState();
        }

        public void UpdateState()
        {
            if (SandboxVideoAdManager.Instance == null)
            {
                _canvasGroup.alpha = 0;
                _canvasGroup.interactable = false;
                return;
            }

            if (_adData != SandboxVideoAdManager.Instance.CurrentSetting)
            {
                //new video. reset
                _adData = SandboxVideoAdManager.Instance.CurrentSetting;
                _canvasGroup.alpha = 0;
                _canvasGroup.interactable = false;
            }

            if (_adData == null)
            {
                _canvasGroup.alpha = 0;
                _canvasGroup.interactable = false;
                return;
            }

            var localFilename = SandboxVideoAdManager.Instance.GetCurrentVideoLocalUri();
            if (!string.IsNullOrEmpty(localFilename))
                PrepareVideo(localFilename);
        }

        private void PrepareVideo(string localPath)
        {
            // If the path is unchanged, no new preparation is needed, so the video starts at once;
            // PlayVideo ignores its argument.
            if (_videoPlayer.url != localPath)
            {
                _videoPlayer.url = localPath;
                _videoPlayer.Prepare();
                // Removed first, so a new path while enabled adds the handler only once.
                _videoPlayer.prepareCompleted -= PlayVideo;
                _videoPlayer.prepareCompleted += PlayVideo;
            }
            else
            {
                PlayVideo(null);
            }


        }

        void PlayVideo(VideoPlayer source)
        {
            _videoPlayer.Play();
            _canvasGroup.alpha = 1;
            _canvasGroup.interactable = true;

            // Starting the ShowAd state at normalized time 0 replays the show animation even if it
            // was already playing.
            _animator.Play("ShowAd", 0, 0f);
        }

        private void OnDisable()
        {
            _videoPlayer.Pause();
            // Removing the handler means a preparation that finishes while the object is disabled
            // does not show the ad.
            _videoPlayer.prepareCompleted -= PlayVideo;
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
        }

    }
}
