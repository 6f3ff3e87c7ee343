/*
 * Wraps the SBP social SDK. Start initializes the SDK and, if the player is already authorized,
 * logs in again and writes the result to the log. ReportScore submits a score only when
 * authorized. ShowLeaderboard opens the leaderboard when authorized and otherwise starts
 * authorization instead, so the leaderboard does not open in that call.
 */
using UnityEngine;
using SandboxPlaySDK;

public class SocialManager : MSingleton<SocialManager>
{
    void Start()
    {
        SBP sbp = SBP.Instance;
        sbp.Init(true, true);

        if (sbp.IsAuthorized())
        {
            sbp.Relogin((SBP.Error error) =>
            {

                if (error != null)
                {
                    Debug.Log("GameManager. Cannot relogin nooo " + error.title);
                }
                else
                {
                    Debug.Log("GameManager. Relogin new Access token: " + sbp.GetAToken);
                }
            });
        }
    }

    public void Authorize()
    {
        SBP.Instance.Authorize((SBP.Error error) =>
        {
            if (error != null)
            {
                Debug.Log("GameManager. Authorize callback error: " + error.title);
            }
            else
            {
                Debug.Log("GameManager. Authorize callback success");
            }
        });
    }

    public void ReportScore(int score)
    {
        if (SBP.Instance.IsAuthorized())
        {
            // The empty callback discards both the submit result and any error.
            SBP.Instance.SubmitScore(score, (object o, SBP.Error error) =>
            {

            });
        }
    }

    public void ShowLeaderboard()
    {
        if (SBP.Instance.IsAuthorized())
        {
            SBP.Instance.OpenLeaderboard();
        }
        else
        {
            Authorize();
        }
    }
}
