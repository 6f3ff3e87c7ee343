/*
 * Drives the runner character. Lean Touch swipes trigger a jump or a slide. Gravity is applied
 * through a CharacterController, and the player eases toward the slot position and yaw chosen by
 * the hit count. Height gained earns score. The first two hits move the player to slots 1 and 2. A
 * hit taken at two hits kills the player and calls GameManager.GameOver. Jump and Slide share one
 * coroutine that reshapes the collisionTrigger child and then restores it. isKilled gates input
 * and Update, and only OnGameStarted and Revive clear it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lean.Touch;
using PribeNex;

/// <summary>
/// Target local position and scale for the collision trigger, bundled so it fits through
/// StartCoroutine's single argument.
/// </summary>
[System.Serializable]
public class TriggerAnimationData
{
    public Vector3 pos;
    public Vector3 scale;

    public TriggerAnimationData(Vector3 pos, Vector3 scale)
    {
        this.pos = pos;
        this.scale = scale;
    }
}

// this class determins player behavior when collides with obstacle
// when jumps or slides etc

[RequireComponent(typeof(PlayerFx))]
public class Player : MonoBehaviour, IProgressionObject
{

    public Transform lookAtTargetReference;
    public float gravity = 20.0f;
    /// <summary>
    /// Indexed by currentSlot, which is set from numberOfHits, so values run from 0 to 2 and
    /// slotPositions and slotEulers each need at least three entries.
    /// </summary>
    public Vector3[] slotPositions;
    public int[] slotEulers;
    public int currentSlot = 0;
    public int numberOfHits = 0;
    private Vector3 _currentPosition;
    /// <summary>
    /// Only the y component is ever nonzero; it holds the accumulated vertical velocity.
    /// </summary>
    private Vector3 moveDirection = Vector3.zero;
    private CharacterController characterController;





    /// <summary>
    /// The pose OnCancelGame restores for the menu scene.
    /// </summary>
    private Vector3 initPosition = new Vector3(11, 1.7f, -17);
    private Vector3 initEuler = new Vector3(-10, 60, 0);

    public bool isKilled;
    /// <summary>
    /// Next height that earns a point; it starts at 3 and rises by one per point.
    /// </summary>
    int yPos = 3;
    private Animator _anim;
    public LerpTo world;
    public UiPanel_InGame inGameUI;
    private PlayerFx _playerFx;
    private LeanFinger _swipingFinger;
    public bool isSliding;
    public bool isJumping;
    private Transform _trigger;
    public float startSpeed = 8;
    public float endSpeed = 20;

    private void Awake(){
        _playerFx = GetComponent<PlayerFx>();
    }

    // Start is called before the first frame update
    void Start()
    {
        _anim = GetComponent<Animator>();
        _trigger = transform.Find("collisionTrigger");
        yPos = 3;
        world.SetOffset(0);
        currentSlot = 0;
        _currentPosition = slotPositions[currentSlot];
        characterController = GetComponent<CharacterController>();
        numberOfHits = 0;
        _anim.Play("Idle", 0, 0);
        // Starting as killed keeps input handlers and Update idle until OnGameStarted.
        isKilled = true;

        isJumping = false;
        isSliding = false;

        // Static Lean Touch events; they are removed in OnDestroy.
        LeanTouch.OnFingerDown += OnFingerDown;
        LeanTouch.OnFingerSet += OnFingerSet;
        LeanTouch.OnFingerUp += OnFingerUp;
    }

    public void OnFingerDown(LeanFinger finger)
    {
        if(isKilled) return;

        // Only the finger that pressed while alive can later count as a swipe.
        _swipingFinger = finger;
    }

    public void OnFingerSet(LeanFinger finger)
    {
        if(isKilled) return;

        if(finger == _swipingFinger){
            var swipeThreshold = LeanTouch.Instance.SwipeThreshold;
            var tapTime = LeanTouch.Instance.TapThreshold;

            // Screen movement over the last tap-threshold seconds of the finger's history, so slow
            // drags stay under the swipe threshold.
            var swipeDelta = finger.GetSnapshotScreenDelta(tapTime);

            if(swipeDelta.magnitude > swipeThreshold)
            {
                // Any swipe without an upward component slides. For example, a delta of (100, 0)
                // has normalized y = 0 and so slides.
                if(swipeDelta.normalized.y > 0)
                {
                    Jump();
                }
                else if (swipeDelta.normalized.y <= 0)
                {
                    Slide();
                }
                // Clearing the finger means one drag produces at most one action.
                _swipingFinger = null;
            }
        }
    }

    public void OnFingerUp(LeanFinger finger)
    {
        if(isKilled) return;

        if(finger == _swipingFinger){
            _swipingFinger = null;
        }
    }

    public void OnGameStarted()
    {
        _playerFx.OnPlayRun();
        // Passing 0 restores every heart colour.
        inGameUI.OnGetHit(0);
        yPos = 3;
        _swipingFinger = null;

        world.SetOffset(0);
        numberOfHits = 0;
        _anim.CrossFade("Run", 0.01f);
        isKilled = false;

        // Clears flags left from the previous run and switches off slide particles.
        OnJumpDone();
        OnSlideDone();

    }

    public void Revive()
    {
        SoundManager.Instance.PlaySingleSfx(E_SFX_Single.GetHit);
        _playerFx.OnGetHit();

        CameraShake.action.Shake(ShakeType.GetHit);
        // Revive puts the player in the two-hit state: slot 2, world offset 4 and theme 2, so the
        // next hit kills.
        numberOfHits = 2;

        _swipingFinger = null;
        _anim.CrossFade("Run", 0.01f);
        isKilled = false;

        OnJumpDone();
        OnSlideDone();

        currentSlot = numberOfHits;
        world.SetOffset(4);

        ThemeManager.Instance.SetSetting(numberOfHits);

        if(TapticManager.IsSupported())
			TapticManager.Notification(NotificationFeedback.Error);
    }

    public void OnGetHit()
    {

        SoundManager.Instance.PlaySingleSfx(E_SFX_Single.GetHit);
        _playerFx.OnGetHit();

        CameraShake.action.Shake(ShakeType.GetHit);
        // Hits go from 0 to 1 to 2, with world offsets 2 and 4. A hit when numberOfHits is already
        // 2 takes the else branch with offset 8 and ends the game.
        if(numberOfHits < 2)
        {
            numberOfHits++;
            inGameUI.OnGetHit(numberOfHits);
            currentSlot = numberOfHits;

            if(TapticManager.IsSupported())
				TapticManager.Impact(ImpactFeedback.Heavy);

            if(numberOfHits == 1)
            {
                world.SetOffset(2);
            }
            else if(numberOfHits == 2)
            {
                world.SetOffset(4);
            }
        }
        else
        {
            if(TapticManager.IsSupported())
			TapticManager.Notification(NotificationFeedback.Error);

            _playerFx.OnSlideEnd();

            inGameUI.OnGetHit(2);

            world.SetOffset(8);
            isKilled = true;
            _anim.SetTrigger("Killed");

            GameManager.Instance.GameOver();
        }

        // On the killing hit numberOfHits is still 2, so theme 2 is kept.
        ThemeManager.Instance.SetSetting(numberOfHits);
    }

    public void OnCancelGame(){
        _playerFx.OnStopRun();
        yPos = 3;
        world.SetOffset(0);
        transform.position = initPosition;
        transform.eulerAngles = initEuler;
        numberOfHits = 0;
        currentSlot = 0;
        _currentPosition = slotPositions[currentSlot];
        // The integer overload excludes the upper bound, so one of Idle_0 through Idle_4 is
        // played.
        var idleIndex = UnityEngine.Random.Range(0,5);
        _anim.Play("Idle_"+idleIndex, 0, 0);
        isKilled = true;
        OnJumpDone();
        OnSlideDone();
    }

    // Update is called once per frame
    void Update()
    {
        if(isKilled) return;

        // Awards one point per frame at most. A climb from y = 3.2 gives +1 and moves the
        // threshold to 4.
        if(transform.position.y > yPos)
        {
            yPos++;
            GameManager.Instance.AddScore(1);
        }

        // Exponential easing: each frame covers 5·dt of the remaining gap to the slot position.
        _currentPosition = Vector3.Lerp(_currentPosition, slotPositions[currentSlot], 5*Time.deltaTime);
		// The vertical velocity grows by gravity every frame, and Move integrates it with
		// CharacterController collision.
		moveDirection = new Vector3(0.0f, moveDirection.y -= gravity * Time.deltaTime, 0.0f);
		characterController.Move(moveDirection * Time.deltaTime);
        
        // Horizontal position comes only from the eased slot position, and height only from the
        // controller.
        transform.position = new Vector3(_currentPosition.x, transform.position.y, _currentPosition.z);
        // Pitch is held at -10 while yaw eases toward the slot's angle.
        transform.localEulerAngles = new Vector3(-10, Mathf.Lerp(transform.localEulerAngles.y, slotEulers[currentSlot], 5*Time.smoothDeltaTime), 0);
    }

    public void ApplyProgression(float progression, int sesionTime)
    {
        float interval = endSpeed - startSpeed;
        
        // Same mapping as ObstacleManager: a progression of 0.5 with 8 and 20 gives a RunSpeed of
        // 14.
        float speed = startSpeed + progression*interval;
        _anim.SetFloat("RunSpeed", speed);
    }

    public void Slide()
    {
        if(isSliding) return;

        SoundManager.Instance.PlaySingleSfx(E_SFX_Single.Slide);

        _anim.Play("Slide", 0, 0);
        
        // Cancels any running AnimateTrigger, so the new one starts from the trigger's current
        // pose.
        StopAllCoroutines();
        
        // Sliding ends a jump in progress.
        if(isJumping) OnJumpDone();

        isSliding = true;
        // Moves the trigger to the local origin at unit scale, shrinking it from its rest scale of
        // (1,2,1).
        StartCoroutine("AnimateTrigger", new TriggerAnimationData(Vector3.zero, Vector3.one));
        _playerFx.OnSlideStart();
    }

    public void Jump()
    {
        if(isJumping) return;

        SoundManager.Instance.PlaySingleSfx(E_SFX_Single.Jump);

        _anim.Play("Jump", 0, 0);

        // Same cancellation as in Slide; the new animation takes over the trigger.
        StopAllCoroutines();

        isJumping = true;

        if(isSliding) OnSlideDone();

        // Raises the trigger one unit at unit scale.
        StartCoroutine("AnimateTrigger", new TriggerAnimationData(Vector3.up, Vector3.one));

    }

    /// <summary>
    /// Takes 0.13 s to reach the target, holds it for 0.30 s, then takes 0.13 s to return to the
    /// rest scale (1,2,1) at the origin, about 0.56 s in all. It then clears whichever jump or
    /// slide flag is still set.
    /// </summary>
    IEnumerator AnimateTrigger(TriggerAnimationData data)
    {
        float time = 0.13f;
        float pauseTime = 0.30f;
        float elapsedTime = 0f;
        var startScale = _trigger.localScale;
        var startPos = _trigger.localPosition;

        while(elapsedTime < time)
        {
            // elapsedTime/time rises from 0 toward 1; after the loop the exact target is snapped
            // in.
            _trigger.localScale = Vector3.Lerp(startScale, data.scale, elapsedTime/time);
            _trigger.localPosition = Vector3.Lerp(startPos, data.pos, elapsedTime/time);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        _trigger.localScale = data.scale;
        _trigger.localPosition = data.pos;

        yield return new WaitForSeconds(pauseTime);

        elapsedTime = 0f;
        startScale = _trigger.localScale;
        startPos = _trigger.localPosition;

        while(elapsedTime < time)
        {
            _trigger.localScale = Vector3.Lerp(startScale, new Vector3(1,2,1), elapsedTime/time);
            _trigger.localPosition = Vector3.Lerp(startPos, Vector3.zero, elapsedTime/time);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        _trigger.localScale = new Vector3(1,2,1);
        _trigger.localPosition = Vector3.zero;

        // The landing sound plays only when a jump is still in progress.
        if(isJumping)
        {
            SoundManager.Instance.PlaySingleSfx(E_SFX_Single.JumpDone);
            OnJumpDone();
        }

        if(isSliding)
            OnSlideDone();
    }

    public void OnJumpDone(){

        isJumping = false;
    }

    public void OnSlideDone(){

        // Also turns off slide particles, so calling it when not sliding is harmless.
        _playerFx.OnSlideEnd();
        isSliding = false;
    }

    void OnDestroy(){
        // Unsubscribing stops static events from calling this component after it is destroyed.
        LeanTouch.OnFingerDown -= OnFingerDown;
        LeanTouch.OnFingerSet -= OnFingerSet;
        LeanTouch.OnFingerUp -= OnFingerUp;
    }


}
