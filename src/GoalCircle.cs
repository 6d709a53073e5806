/*
 * Draws the goal ring and the bonus core inside it, and sizes and places them for the ball
 * manager. Start hands this component to the manager as its goalCircle and remembers the starting
 * position for ResetPosition. UpdateSize sets the ring diameter and derives the spawn area, which
 * SetRandomGoalPosition then uses. Reset shrinks the bonus core as the zone number rises.
 * UpdateState swaps each sprite for its highlight while the ball is inside it.
 */
using UnityEngine;

public class GoalCircle : ObserverComponent 
{
	const int SPAWN_GAP = 4;
	public UISprite spriteGoalCircle;
	public UISprite spriteGoalCircleHighlight;
	public UISprite spriteBonus;
	public UISprite spriteBonusHighlight;
	public int maxCoreSize = 180;
	public int minCoreSize = 30;
	Vector3 startPos;

	/// <summary>
	/// Both radii come from the sprites' current widths, so they follow UpdateSize and Reset.
	/// </summary>
	public float goalRadius { get { return spriteGoalCircle.width / 2f; } }
	public float bonusRadius { get { return spriteBonus.width / 2f; } }
	public int spawnWidth { get; protected set; }
	public int spawnHeight { get; protected set; }
	public Transform trs { get; protected set; }

	protected override void Start()
	{
		base.Start();
		trs = transform;
		startPos = trs.localPosition;
		BallMng_valdero.Instance.goalCircle = this;
	}

	protected override void RegistToObserver()
	{
		BallMng_valdero.Instance.RegistObserver( this, OnMapSize, BallMng_valdero.Event.InitiatedMapSize );
	}
	
	protected override void DeregistFromObserver()
	{
		if( BallMng_valdero.Instance != null )
		{
			BallMng_valdero.Instance.DeregistObserver( this, BallMng_valdero.Event.InitiatedMapSize );
		}
	}
	
	void OnMapSize( object result )
	{
		
	}

	public void UpdateState( bool inGoal, bool inBonus )
	{
		// Checking activeSelf means sprites are touched only when the in/out state actually
		// changes.
		if( inGoal && !spriteGoalCircleHighlight.gameObject.activeSelf )
		{
			spriteGoalCircleHighlight.gameObject.SetActive( true );
			spriteGoalCircle.enabled = false;
		}
		else if( !inGoal && spriteGoalCircleHighlight.gameObject.activeSelf )
		{
			spriteGoalCircle.enabled = true;
			spriteGoalCircleHighlight.gameObject.SetActive( false );
		}

		if( inBonus && !spriteBonusHighlight.gameObject.activeSelf )
		{
			spriteBonusHighlight.gameObject.SetActive( true );
		}
		else if( !inBonus && spriteBonusHighlight.gameObject.activeSelf )
		{
			spriteBonusHighlight.gameObject.SetActive( false );
		}
	}

	public void Reset( int zoneNum, int totalRoundForSize )
	{
		spriteGoalCircleHighlight.gameObject.SetActive( false );
		spriteGoalCircle.enabled = true;
		
		spriteBonusHighlight.gameObject.SetActive( false );
		
		// A total of 1 would divide by zero in the ratio below.
		if( totalRoundForSize <= 1 )
		{
			throw new UnityException( "Invalid total round: " + totalRoundForSize );
		}
		// For example, with 5 rounds, zone 1 gives ratio 0 and core 180, zone 3 gives ratio 0.5
		// and core 30 + 150 × 0.5 = 105, and any zone past 5 is clamped to ratio 1 and core 30.
		float ratio = Mathf.Max( 0f, Mathf.Min( 1f, (float)( zoneNum - 1 ) / (float)( totalRoundForSize - 1 ) ) );
		int core = (int)( minCoreSize + ( maxCoreSize - minCoreSize ) * ( 1f - ratio ) );
		spriteBonusHighlight.height = spriteBonusHighlight.width = spriteBonus.height = spriteBonus.width = core;
	}

	public void ResetPosition()
	{
		trs.localPosition = startPos;
	}
	
	public void UpdateSize( int outCircle, int bounceWidth, int bouceHeight )
	{
		spriteGoalCircle.width = outCircle * 2;
		spriteGoalCircle.height = outCircle * 2;
		spriteGoalCircleHighlight.width = outCircle * 2;
		spriteGoalCircleHighlight.height = outCircle * 2;
		
		// For example, with bounceWidth 600 and outCircle 50, the goal radius is 50 and spawnWidth
		// is 600 − 4 − 100 = 496. Both values stay 0 until this runs.
		spawnWidth = (int)( bounceWidth - SPAWN_GAP - this.goalRadius * 2 );
		spawnHeight = (int)( bouceHeight - SPAWN_GAP - this.goalRadius * 2 );
	}
	
	public void SetRandomGoalPosition()
	{
		// With spawnWidth 496 the half is 248. The integer Random.Range excludes its upper bound,
		// so x falls in −248..247.
		int halfWidth = (int)( spawnWidth * 0.5f );
		int halfHeight = (int)( spawnHeight * 0.5f );
		
		int rndX = UnityEngine.Random.Range( -halfWidth, halfWidth );
		int rndY = UnityEngine.Random.Range( -halfHeight, halfHeight );
		
		Vector2 position = new Vector2( rndX, rndY );
		
		trs.localPosition = position;
	}

	void OnDestroy()
	{
		trs = null;
	}
}
