/*
 * Defines the sound ids played through SoundManager and runs the player's particle effects. Player
 * and animation events call into PlayerFx. Foot dust is toggled on run start and stop and plays
 * once per step. Slide particles switch through cached emission modules, and every hit effect
 * plays on a hit.
 */
using UnityEngine;

public enum E_SFX_Single
{
    None = 0,
    Tap = 1,
    Jump = 2,
    JumpDone = 3,
    GetHit = 4,
    Woosh = 5,
    Slide = 6,
    Aplause = 7
};

public enum E_SFX_Seqence
{
    none = 0,
    Run = 1
}

public enum E_SfxRandomType
{
    none = 0,
    Eat = 1, 
    Eat2 = 2
}


// this class gets animation event called by animations of the player
// it also manages its particle systmes
public class PlayerFx : MonoBehaviour
{

    public ParticleSystem[] footFX;
    public ParticleSystem[] slideFx;
    /// <summary>
    /// Unity emission modules forward to their particle system, so cached copies still switch the
    /// real emission.
    /// </summary>
    private ParticleSystem.EmissionModule _slideL;
    private ParticleSystem.EmissionModule _slideR;
    public ParticleSystem[] getHitFx;

    public void OnStopRun()
    {
        footFX[0].gameObject.SetActive(false);
        footFX[1].gameObject.SetActive(false);
    }

    public void OnPlayRun()
    {
        footFX[0].gameObject.SetActive(true);
        footFX[1].gameObject.SetActive(true);
    }

    public void Awake()
    {
        _slideL = slideFx[0].emission;
        _slideR = slideFx[1].emission;
    }

    /// <summary>
    /// footID indexes footFX; the two-foot toggles above use entries 0 and 1.
    /// </summary>
    public void OnStep(int footID){

        SoundManager.Instance.PlaySfxSeqence(E_SFX_Seqence.Run, 0f);
        footFX[footID].Play();
    }

    public void OnSlideStart()
    {
        _slideL.enabled = true;
        _slideR.enabled = true;
    }

    public void OnSlideEnd()
    {
        _slideL.enabled = false;
        _slideR.enabled = false;
    }

    public void OnGetHit()
    {
        foreach(var fx in getHitFx)
            fx.Play();
    }
}
