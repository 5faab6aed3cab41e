/*
 * Turns swipes into movement of the player character and reports falls, hits and coin pickups. A
 * swipe is measured between mouse button down and up and becomes one of four directions. Left and
 * right shift a lane target on x, up jumps while jumps remain, and down pushes the player
 * downward. Init must run first: it caches the Rigidbody and start position and subscribes to
 * GameController.OnActivateControl and UIPlayMenu.OnPause. Collision callbacks track landing,
 * which refills jumps. Failures and pickups go out through static events.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class Control : MonoBehaviour
{
    /// <summary>
    /// Lane index the player slides toward on x; each horizontal swipe changes it by one, and
    /// StopPlayer resets it to 0.
    /// </summary>
    private int target_x;
    /// <summary>
    /// Copy of target_x taken on pause and restored on resume, so any lane change made while paused
    /// is discarded.
    /// </summary>
    private int target_x_in_pause;

    private Rigidbody rigid;

    private bool isLanded;
    private bool isActive;

    private Vector3 playerStartPosition;

    [SerializeField]
    private PersonageAnimator anim;

    private int jumpsRemaining;
    /// <summary>
    /// Jumps granted on each landing; OnCollisionStay copies it into jumpsRemaining.
    /// </summary>
    private int additionalJumps = 2;

    /// <summary>
    /// Seconds without ground contact; landing and each jump reset it, and passing 3 raises a Fall
    /// failure.
    /// </summary>
    private float freeFallingTimer;

    public static event System.Action<FailType> OnFailBy;
    public static event System.Action<ElementType> OnCollect;

    public void Init()
    {
        rigid = GetComponent<Rigidbody>();
        playerStartPosition = transform.position;
        // Physics stays asleep until OnActivateControl(true) wakes it.
        rigid.Sleep();

        GameController.OnActivateControl += OnActivateControl;
        UIPlayMenu.OnPause += onPause;
    }

    private void OnDestroy()
    {
        GameController.OnActivateControl -= OnActivateControl;
        UIPlayMenu.OnPause -= onPause;
    }

    private void onPause(bool isPause)
    {
        if (isPause)
        {
            target_x_in_pause = target_x;
        }
        else
        {
            target_x = target_x_in_pause;
        }
    }

    private void OnActivateControl(bool active)
    {
        if (!active)
        {
            isActive = false;
            StopPlayer();
        }
        else
        {
            // Physics wakes at once, but swipes are only read 0.33 s later, when EnableControl
            // sets isActive.
            StartCoroutine(EnableControl());
            StartPlayer();
        }
    }

    private void StopPlayer()
    {
        rigid.velocity = Vector3.zero;
        rigid.angularVelocity = Vector3.zero;

        // Teleports back to the position recorded in Init.
        transform.position = playerStartPosition;

        rigid.Sleep();
        target_x = 0;

        Debug.Log("Sleep");
    }

    private void StartPlayer()
    {
        rigid.WakeUp();
        Debug.Log("Wake Up");
    }

    private IEnumerator EnableControl()
    {
        yield return new WaitForSeconds(0.33f);
        isActive = true;
    }

    Vector3 mouseStartPosition;
    Direction controlDirection;

    private void Update()
    {
        if (!isActive)
        {
            // While inactive, a player that has dropped below y = 0 is put back at the start and
            // asleep.
            if (transform.position.y < 0)
                StopPlayer();
            return;
        }

        // Reset every frame, so a swipe acts only on the frame its button is released.
        controlDirection = Direction.None;

        if (Input.GetMouseButtonDown(0))
        {
            mouseStartPosition = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A swipe must be longer than 2.5% of screen height; on a 1080-pixel screen that is 27
            // pixels. Shorter releases are ignored.
            if ((mouseStartPosition - Input.mousePosition).magnitude > Screen.height * 0.025f)
            {
                // The larger axis decides. Horizontal wins only if |dx| > |dy|, so ties count as
                // vertical.
                if (Mathf.Abs(mouseStartPosition.x - Input.mousePosition.x) > Mathf.Abs(mouseStartPosition.y - Input.mousePosition.y))
                {
                    if (mouseStartPosition.x > Input.mousePosition.x)
                        controlDirection = Direction.Left;
                    else
                        controlDirection = Direction.Right;
                }
                else
                {
                    // Screen y grows upward, so a release above the start point is Up.
                    if (mouseStartPosition.y < Input.mousePosition.y)
                        controlDirection = Direction.Up;
                    else
                        controlDirection = Direction.Down;
                }

            }
        }

        switch (controlDirection)
        {
            case Direction.None:
                break;
            case Direction.Left:
                // When grounded, the lane change also sets an upward velocity of 3 for a small
                // hop.
                target_x--;
                if (isLanded)
                    rigid.velocity = Vector3.up * 3;
                anim.Play(AnimationState.LeftDodge);
                AudioPlayer.Instance.PlayFlySide();
                break;
            case Direction.Right:
                target_x++;
                if (isLanded)
                    rigid.velocity = Vector3.up * 3;
                anim.Play(AnimationState.RightDodge);
                AudioPlayer.Instance.PlayFlySide();
                break;
            case Direction.Up:
                // Velocity is replaced, not added, so a jump in the air also cancels any falling
                // speed.
                if (jumpsRemaining > 0)
                {
                    rigid.velocity = Vector3.up * 6;
                    anim.Play(AnimationState.Jump);
                    jumpsRemaining--;
                    freeFallingTimer = 0;
                    AudioPlayer.Instance.PlayFlyUp();
                }
                break;
            case Direction.Down:
                rigid.velocity = Vector3.up * -4;
                break;
        }

        // Moves x 20% of the remaining gap per fixed-step's worth of frame time, e.g. 0 → 0.2 →
        // 0.36 → 0.488 toward 1. Lerp clamps t at 1, so a frame of five or more fixed steps lands
        // exactly on target.
        if (Mathf.Abs(transform.position.x - target_x) > 0.01f)
        {
            transform.position = new Vector3(
                Mathf.Lerp(transform.position.x, target_x, 0.2f * Time.deltaTime / Time.fixedDeltaTime),
                transform.position.y,
                transform.position.z);
        }

        if (!isLanded)
        {
            freeFallingTimer += Time.deltaTime;
            if (freeFallingTimer > 3)
            {
                OnFailBy(FailType.Fall);
            }
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "FailTrigger")
        {
            if (OnFailBy != null)
                OnFailBy(FailType.Hit);
        }
        if (col.gameObject.tag == "CoinTrigger")
        {
            // Objects tagged CoinTrigger must carry an ElementBase; Pick plays its pickup
            // animation.
            col.gameObject.GetComponent<ElementBase>().Pick();
            OnCollect(ElementType.Coin);
            AudioPlayer.Instance.PlayPickup();
        }
    }

    private void OnCollisionStay(Collision col)
    {
        // OnCollisionStay fires every physics step during contact; the guard makes the refill
        // happen once per landing.
        if (!isLanded)
        {
            isLanded = true;
            jumpsRemaining = additionalJumps;
            freeFallingTimer = 0;
        }
    }

    private void OnCollisionExit(Collision col)
    {
        // Any contact ending clears landing. If another contact remains, OnCollisionStay sets it
        // again on the next physics step and refills jumps.
        isLanded = false;
    }
}
