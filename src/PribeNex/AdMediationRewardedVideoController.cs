namespace PribeNex
{
    public class AdMediationRewardedVideoController : MSingleton<AdMediationRewardedVideoController>
    {
        private bool _rewarded;

        public void Watch(System.Action onWatched, System.Action onClosed)
        {
            _rewarded = false;
            // AdMediation runs the reward handler before the closed one, so a reward suppresses the closed callback.
            AdMediation.Instance.ShowRewardBasedVideo(
                onClosed: () =>
                {
                    if (!_rewarded && onClosed != null)
                        onClosed();
                },
                onVideoCompleted: () =>
                {
                    _rewarded = true;
                    if (onWatched != null)
                        onWatched();
                });
        }
    }
}
