/*
 * Simulates a single ball sliding inside a rectangular field. AddForce sets its velocity, and
 * FixedUpdate then moves it each physics step, mirrors it off the four bounds and slows it with a
 * constant deceleration plus proportional drag until it stops. Each bounce goes through
 * OnCollision, which plays a sound, notifies BallMng_valdero, adds spin and shows a bounce effect
 * on the wall. The bounds mhw and mhh stay zero until the InitiatedMapSize event reaches Initiate.
 * UpdateInfo decides goal and bonus overlap, and ShowAddPoint and Reset swap between the score
 * popup and the stone counter.
 */
using UnityEngine;

public class BallState_valdero : ObserverComponent
{
    /// <summary>
    /// Zone number at which Reset stores the HIDE_GUIDE preference, which Initiate reads on later
    /// runs to hide the guide from the start.
    /// </summary>
    private const int HIDE_GUIDE_ROUND = 5;
    #region Define properties

    public bool isInGoal { get; protected set; }
    public bool isInBonus { get; protected set; }

    /// <summary>
    /// Full field width and height as passed to Initiate; the limits actually used for bouncing are
    /// mhw and mhh.
    /// </summary>
    public float ballBounceWidth { get; protected set; }
    public float ballBounceHeight { get; protected set; }

	/// <summary>
    /// 速度を取得 magnitude:ベクトルの長さ
    /// </summary>
    public float speed { get { return move.magnitude; } }
    
	/// <summary>
    /// ボールの座標等の情報
    /// </summary>
    public Transform trs { get; protected set; }

    #endregion

    #region Define members

    public Transform root;
	/// <summary>
    /// 自身のカスタムAudioScript
    /// </summary>
    public PlayMakerFSM fsmSound;
    public TailEffect tailEffect;
    public Transform rotationRoot;
    /// <summary>
    /// Distance from the ball centre to its edge. It is subtracted from the half field size for the
    /// bounce limits and added to the radii in UpdateInfo.
    /// </summary>
    public float ballRadius = 15f;
    /// <summary>
    /// フリック パワー
    /// </summary>
    public float power = 10f;
    /// <summary>
    /// Constant deceleration against the direction of travel, in units per second per second.
    /// </summary>
    public float massFriction = 0.1f;
    /// <summary>
    /// Proportional drag, as the fraction of velocity lost per second: 0.05 with a 0.02 s step
    /// scales speed by 0.999 per step.
    /// </summary>
    public float moveFriction = 0.05f;
    /// <summary>
    /// Scale for the spin added at each bounce; rotationFriction is the fraction of spin lost per
    /// second.
    /// </summary>
    public float rotationPower = 1f;
    public float rotationFriction = 0.1f;
    /// <summary>
    /// Indexed by the integer value of BallDirection, so the array order must follow that enum.
    /// </summary>
    public GameObject[] arBounceEffects;
    public UILabel labelStone;
    public PlayMakerFSM fsmScore;
    public GuideArrow guideArrow;

    #endregion

    #region Define privates

    /// <summary>
    /// True while the ball is at rest. FixedUpdate skips motion while it is set, and AddForce
    /// clears it.
    /// </summary>
    private bool sleep = true;

    /// <summary>
    /// ボールを動かすのに使うベクトル x.y
    /// 物理計算で使うので回数は減らしたい
    /// </summary>
    private Vector2 move = Vector2.zero;
    ///<summary>
    /// マイナスにかけているだけ()
    ///</summary>
    private Vector2 moveInverseDir = Vector2.zero;

    /// <summary>
    /// Largest absolute x and y the ball centre may reach, equal to half the field size minus
    /// ballRadius: a field 640 wide with radius 15 gives mhw 305.
    /// </summary>
    private float mhw, mhh;
    /// <summary>
    /// Spin in radians per second applied to rotationRoot. It keeps decaying even after the ball
    /// has gone to sleep.
    /// </summary>
    private float rotation;

    #endregion

    #region MonoBehaviour

    protected override void Start()
    {
        base.Start();

        // All movement code reads and writes trs, so the ball is moved by moving root.
        trs = root;

        BallMng_valdero.Instance.ball = this;
    }
    #endregion

    #region Messages / Event handlers

    protected override void RegistToObserver()
    {
        BallMng_valdero.Instance.RegistObserver(this, OnMapSize, BallMng_valdero.Event.InitiatedMapSize);
        BallMng_valdero.Instance.RegistObserver(this, OnBlockCount, BallMng_valdero.Event.ChangedBlockCount);
    }

    protected override void DeregistFromObserver()
    {
        // The manager may already be gone during teardown, and deregistration is skipped in that
        // case.
        if (BallMng_valdero.Instance != null)
        {
            BallMng_valdero.Instance.DeregistObserver(this, BallMng_valdero.Event.InitiatedMapSize);
            BallMng_valdero.Instance.DeregistObserver(this, BallMng_valdero.Event.ChangedBlockCount);
        }
    }

    void OnMapSize(object result)
    {
        Initiate(
            BallMng_valdero.Instance.boundWidth,
            BallMng_valdero.Instance.boundHeight
            );
    }

    void OnBlockCount(object result)
    {
        // The event payload must be a boxed int; any other type throws InvalidCastException here.
        int count = (int)result;
        labelStone.text = count.ToString();
    }

    void OnGameOver(object result)
    {
        DeregistFromObserver();
    }
    #endregion

    #region Methods

    void Initiate(float mapWidth, float mapHeight)
    {
        ballBounceWidth = mapWidth;
        ballBounceHeight = mapHeight;

        mhw = mapWidth / 2f - ballRadius;
        mhh = mapHeight / 2f - ballRadius;

        if (tailEffect != null)
        {
            tailEffect.Initiate();
        }

        // Once this preference is set, the guide is ended and hidden as soon as the field size
        // arrives.
        if (CustomUtils.PlayerPrefs.GetBool("HIDE_GUIDE"))
        {
            guideArrow.EndGuide();
            guideArrow.Hide();
        }
    }

    void OnEndPointEffect()
    {
        BallMng_valdero.Instance.Reset(true);
    }
    #endregion
    #region Play Maker
    public void Reset()
    {
        // Stops all motion and spin at once and shows the stone counter again in place of the
        // score popup.
        move = Vector2.zero;
        moveInverseDir = Vector2.zero;
        rotation = 0f;
        rotationRoot.localRotation = Quaternion.identity;
        sleep = true;

        labelStone.gameObject.SetActive(true);
        fsmScore.gameObject.SetActive(false);

        // The guide is updated for the current zone before the check, so it is still updated on
        // the round where it gets hidden.
        guideArrow.UpdateGuide(BallMng_valdero.Instance.zoneNum);
        if (BallMng_valdero.Instance.zoneNum == HIDE_GUIDE_ROUND)
        {
            CustomUtils.PlayerPrefs.SetBool("HIDE_GUIDE", true);
            CustomUtils.PlayerPrefs.Flush();
            guideArrow.EndGuide();
        }
    }

    public void ShowAddPoint(int blockCount)
    {
        fsmScore.gameObject.SetActive(true);
        labelStone.gameObject.SetActive(false);

        fsmScore.FsmVariables.GetFsmInt("point").Value = blockCount;
        // plus is true only when the ball is outside the bonus circle. Both FSM variables are set
        // before AddPoint is sent so the FSM reads the new values.
        fsmScore.FsmVariables.GetFsmBool("plus").Value = isInBonus == false;
        fsmScore.SendEvent("AddPoint");
    }
    #endregion
    /// <summary>
    /// ボールの状態を更新・updateから呼び出す
    /// </summary>
    public void UpdateInfo(Vector2 gualPos, float gualRadius, float bonusRadius)
    {
        var distance = Vector2.Distance(trs.localPosition, gualPos);
        // Counts as inside only once the circles overlap by more than 0.5 units: with gualRadius
        // 30 and ballRadius 15, the distance must be under 44.5.
        isInGoal = distance < gualRadius + ballRadius - 0.5f;
        isInBonus = distance < bonusRadius + ballRadius - 0.5f;
    }

    void OnCollision(BallDirection refrectionDir)
    {
        // Spin scale taken from the speed at impact: 200 units per second gives 2.
        var volume = (move.magnitude / 100f);

		SingletonSubjectMonoBehaviour<BallMng_valdero, BallMng_valdero.Event>.Instance.OnCushion();
        fsmSound.SendEvent("Event_Sound");

        float angle;
        float dot;//内積

        // Starts from the ball centre, and one coordinate is then replaced by the wall line so the
        // effect sits on the boundary.
        Vector2 contact = trs.localPosition;

        BallDirection _refrectionDir;

        // refrectionDir names the direction the ball is sent back: Right for the left wall, Left
        // for the right wall, Up for the bottom and Down for the top. FixedUpdate calls this after
        // flipping velocity, so moveInverseDir already opposes the new motion.
        switch (refrectionDir)
        {
            case BallDirection.Left:
                dot = Vector2.Dot(-Vector2.right, moveInverseDir);
                angle = Mathf.Acos(dot);
                if (moveInverseDir.y > 0)
                {
                    angle *= -1f;
                }
                // mhw plus the radius is the right wall line itself, mapWidth / 2.
                contact.x = mhw + ballRadius;
                _refrectionDir = BallDirection.Right;
                break;
            case BallDirection.Right:
                dot = Vector2.Dot(Vector2.right, moveInverseDir);
                // Acos of the dot with a unit axis gives 0 to pi, and the tangential component
                // sets the sign. Example: move (-100,-100) hits the left wall and becomes
                // (100,-100), so the inverse is (-0.707,0.707), the dot is -0.707 and the angle is
                // about 2.356, kept positive because y is not below zero.
                angle = Mathf.Acos(dot);
                if (moveInverseDir.y < 0)
                {
                    angle *= -1f;
                }
                contact.x = -mhw - ballRadius;
                _refrectionDir = BallDirection.Left;
                break;
            case BallDirection.Up:
                dot = Vector2.Dot(-Vector2.up, moveInverseDir);
                angle = Mathf.Acos(dot);
                if (moveInverseDir.x > 0)
                {
                    angle *= -1f;
                }
                contact.y = -mhh - ballRadius;
                _refrectionDir = BallDirection.Down;
                break;
            default:
                dot = Vector2.Dot(Vector2.up, moveInverseDir);
                angle = Mathf.Acos(dot);
                if (moveInverseDir.x < 0)
                {
                    angle *= -1f;
                }
                contact.y = mhh + ballRadius;
                _refrectionDir = BallDirection.Up;
                break;
        }
        // Spin accumulates across bounces. In the example above the speed is 141.4, so at
        // rotationPower 1 this adds (2.356/π)·1·1.414 ≈ 1.06 rad/s.
        rotation += (angle / Mathf.PI) * rotationPower * volume;

        StartBounceEffect(_refrectionDir, contact);
    }

    void StartBounceEffect(BallDirection reflectionDir, Vector2 contactPos)
    {
        var go = arBounceEffects[(int)reflectionDir];
        // Deactivating first makes an effect that is still showing from an earlier bounce restart,
        // instead of being left running.
        if(go.activeSelf)	go.SetActive(false);
        go.SetActive(true);
        go.transform.localPosition = contactPos;
    }

    public bool IsSleeping()
    {
        return sleep;
    }
    /// <summary>
    /// ボールが進む方向を決める関数
    /// </summary>
    public void AddForce(Vector2 force)
    {
        // Adds to any existing velocity rather than replacing it; power turns the flick vector
        // into units per second.
        move += force * power;
        // Friction never changes the direction and bounces flip the same component of both
        // vectors, so moveInverseDir stays the unit opposite of move. A zero result stays zero,
        // and the next step puts the ball back to sleep.
        moveInverseDir = -move.normalized;
        rotation = 0f;
        sleep = false;

        if (tailEffect != null)
        {
            tailEffect.Play();
        }

        guideArrow.Hide();
    }

	void FixedUpdate()
	{
		if (sleep == false)
		{
			var position = (Vector2)trs.localPosition;
			// move is in units per second, so one step advances by move times the fixed step.
			var deltaPos = move * Time.fixedDeltaTime;
			var px = position.x + deltaPos.x;

			if(px < -mhw)
			{
				move.x *= -1f;
				moveInverseDir.x *= -1f;
				// Mirrors the overshoot back inside the field: with mhw 305, px -310 becomes -300.
				px = -mhw - (px + mhw);
				// The horizontal and vertical checks are separate, so a step into a corner
				// produces two collisions.
				OnCollision(BallDirection.Right);
			}
			else if(px > mhw)
			{
				move.x *= -1f;
				moveInverseDir.x *= -1f;
				px = mhw + (mhw - px);
				OnCollision(BallDirection.Left);
			}

			var py = position.y + deltaPos.y;

			if(py < -mhh)
			{
				move.y *= -1f;
				moveInverseDir.y *= -1f;
				py = -mhh - (py + mhh);
				OnCollision(BallDirection.Up);
			}
			else if(py > mhh)
			{
				move.y *= -1f;
				moveInverseDir.y *= -1f;
				py = mhh + (mhh - py);
				OnCollision(BallDirection.Down);
			}

			trs.localPosition = new Vector2(px, py);

			var oldMove = move;
			// Constant deceleration along the reverse direction, applied after the position
			// update.
			move += moveInverseDir * massFriction * Time.fixedDeltaTime;

			var move_dot_oldMove = Vector2.Dot(oldMove, move);//同じ向きなら+ 逆なら-
			// A dot below epsilon means the deceleration carried the velocity past zero, or it was
			// already zero, so the ball stops instead of moving backwards. Returning here also
			// skips this step's spin update.
			if (move_dot_oldMove < float.Epsilon)
			{
				sleep = true;
				move = Vector2.zero;
				if (tailEffect != null)
				{
					tailEffect.Stop();
				}
				return;
			}

			// Drag runs after the stop check; being proportional, it only shrinks the velocity and
			// never reverses it.
			move -= move * moveFriction * Time.fixedDeltaTime;
		}
		// This sits outside the sleep check, so the ball keeps turning and slowing its spin after
		// it stops moving.
		if(rotation != 0f)
		{
		    // rotation is in radians per second while Rotate takes degrees, hence Rad2Deg.
		    rotationRoot.Rotate(Vector3.back, rotation * Time.fixedDeltaTime * Mathf.Rad2Deg);
			
			rotation -= rotation * rotationFriction * Time.fixedDeltaTime;
            // Proportional decay never reaches exactly zero, so this snap is what ends the branch.
            if (-0.01f <= rotation && rotation <= 0.01f) {
                rotation = 0;
            }
		}
	}
	void OnDestroy()
	{
		trs = null;
	}
}
