/*
 * Shows either the current mission's target score, or a countdown to the mission's expiry once it
 * is complete and no reward is available. Setting decides which one runs, on every enable and on
 * every NewMission event. The remaining time is the manager's expiry ticks minus the notification
 * manager's current ticks.
 */
using UnityEngine;
using System.Collections;
using System;

public class MissionDialog : ObserverComponent 
{
	public GameObject missionGroup;
	public GameObject noMissionGroup;
	public UILabel labelMissionNumber;
	public UILabel labelTimer;

	protected override void RegistToObserver()
	{
		MissionMng.Instance.RegistObserver( this, OnNewMission, MissionMng.Event.NewMission );
	}
	
	protected override void DeregistFromObserver()
	{
		if( MissionMng.Instance != null )
		{
			MissionMng.Instance.DeregistObserver( this, MissionMng.Event.NewMission );
		}
	}
	
	void OnNewMission( object result )
	{
		Setting();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Setting();
	}

	void Setting()
	{
		if( MissionMng.Instance.isComplete && !MissionMng.Instance.abledReward )
		{
			noMissionGroup.SetActive( true );
			missionGroup.SetActive( false );

			DateTime expireDate = new DateTime( MissionMng.Instance.curMissionExpireDate );
			// For example, an expiry 5400 seconds ahead shows "01:30'00\"".
			int remainSeconds = (int)( ( expireDate.Ticks - NotificationMng.Instance.nowTicks ) / TimeSpan.TicksPerSecond ); 
			SetTimerLabel( remainSeconds );
			// Every OnEnable or NewMission starts the countdown again in place of the running one.
			StopAllCoroutines();
			StartCoroutine( TimerLabelUpdate( remainSeconds ) );
		}
		else
		{
			missionGroup.SetActive( true );
			noMissionGroup.SetActive( false );
           
			// The current mission is taken to be a ScoreMissionObj, and its targetScore goes
			// straight into the label text.
			labelMissionNumber.text = MissionMng.Instance.currentMission != null ? ( MissionMng.Instance.currentMission as ScoreMissionObj ).targetScore : "-";
		}
	}
	
	void SetTimerLabel( int remainSeconds )
	{
		// A mission that has already expired gives a negative value, which is shown as 00:00'00".
		remainSeconds = Mathf.Max( 0, remainSeconds );
		int hour = remainSeconds / 3600;
		int min = ( remainSeconds - hour * 3600 ) / 60;
		int sec = remainSeconds - hour * 3600 - min * 60;
		string timeString = string.Format( "{0:D02}:{1:D02}'{2:D02}\"", hour, min, sec );
		labelTimer.text = timeString;
	}
	
	/// <summary>
	/// Counts down locally once a second from the starting value and stops at zero, without
	/// rereading the clock.
	/// </summary>
	IEnumerator TimerLabelUpdate( int remainSeconds )
	{
		while( remainSeconds > 0 )
		{
			yield return new WaitForSeconds( 1f );
			--remainSeconds;
			SetTimerLabel( remainSeconds );
		}
	}
}
