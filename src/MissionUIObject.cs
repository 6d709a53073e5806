/*
 * Plays a show-then-hide animation on the complete or failed object when the mission manager
 * reports the result. On game over the behaviour is disabled. WaitAniEnd polls every 0.05 s until
 * the show clip ends, then plays the hide clip and waits for that to finish as well.
 */
using UnityEngine;
using System.Collections;

public class MissionUIObject : ObserverComponent 
{
	public GameObject root;
	public GameObject completeObj;
	public GameObject failedObj;
	
	protected override void RegistToObserver()
	{
		MissionMng.Instance.RegistObserver( this, OnMissionComplete, MissionMng.Event.MissionComplete );
		MissionMng.Instance.RegistObserver( this, OnMissionFailed, MissionMng.Event.MissionFailed );
		BallMng_valdero.Instance.RegistObserver( this, OnGameOver, BallMng_valdero.Event.GameOver );
	}

	protected override void DeregistFromObserver()
	{
		if( MissionMng.Instance != null )
		{
			MissionMng.Instance.DeregistObserver( this, MissionMng.Event.MissionComplete );
			MissionMng.Instance.DeregistObserver( this, MissionMng.Event.MissionFailed );
		}
		if( BallMng_valdero.Instance != null )
		{
			BallMng_valdero.Instance.DeregistObserver( this, BallMng_valdero.Event.GameOver );
		}
	}
	
	void OnGameOver( object result )
	{
		// Disabling a MonoBehaviour does not stop coroutines that are already running, so a result
		// animation in progress still finishes.
		enabled = false;
	}
	
	void OnMissionComplete( object result )
	{
		// The object is activated first so the animation can play on it.
		completeObj.SetActive( true );
		completeObj.animation.Play( "ShowMissionResult" );
		StartCoroutine( WaitAniEnd( completeObj ) );
	}
	
	void OnMissionFailed( object result )
	{
		failedObj.SetActive( true );
		failedObj.animation.Play( "ShowMissionResult" );
		StartCoroutine( WaitAniEnd( failedObj ) );
	}
	
	IEnumerator WaitAniEnd( GameObject obj )
	{
		while( obj.animation.isPlaying )
		{
			yield return new WaitForSeconds( 0.05f );
		}
		obj.animation.Play( "HideMissionResult" );
		
		// The object stays active after the hide clip ends.
		while( obj.animation.isPlaying )
		{
			yield return new WaitForSeconds( 0.05f );
		}
	}
}
