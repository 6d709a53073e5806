/*
 * Runs a recurring mission whose target is a number the player must score exactly, and persists
 * its number, fire and expire ticks, and completion and reward flags through AppDataMng. Setting
 * picks the current mission in one of three ways: from the latest delivered local notification,
 * from saved data, or by starting a new one. It then tops up the schedule of future notifications,
 * each carrying a random number that becomes the next target when it arrives. WaitForNewMission
 * polls until no reward is pending and a notification has arrived, and Update then reruns Setting.
 * The ScoreMissionObj on missionGameObject reports back through MissionComplete and MissionFailed,
 * and observers hear of each event.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DefineCurlliard;

public class MissionMng : SingletonSubjectMonoBehaviour<MissionMng, MissionMng.Event>
{
	public enum Event
	{
		MissionComplete = 0,
		MissionFailed = 1,
		NewMission = 2,
		GotMissionReward = 3,
	}
	/// <summary>
	/// 10080 minutes, one week; when a pending-reward mission's saved fire date is at least this
	/// far from now in either direction, Setting restarts its window from today instead of carrying
	/// it forward.
	/// </summary>
	public const int TOO_LATE_MINUTES = 7 * 24 * 60;	//login check for prevent cheat.
	/// <summary>
	/// AppDataMng keys; StartedGame also mirrors the complete and reward flags into PlayerPrefs as
	/// 0 or 1.
	/// </summary>
	public const string KEY_MISSION_COMPLETE = "MissionComplete";
	public const string KEY_MISSION_PRIMENUM = "MissionPrimeNum";
	public const string KEY_MISSION_DATE = "MissionDate";
	public const string KEY_EXPIRE_DATE = "MissionExpireDate";
	public const string KEY_REWARD_ABLE = "MissionRewardAble";

	public GameObject missionGameObject;
	/// <summary>
	/// CheckRegistNotification tops the schedule up to this many notifications, and
	/// ScheduleLocalNoti refuses more once NotificationMng's slots are full.
	/// </summary>
	public int preScheduleMissionNum = 10;
	/// <summary>
	/// Target used on first run, when no mission date has ever been saved.
	/// </summary>
	public int firstMissionNum = 11;

	//Environment vars
	public int notiHour = 12;
	/// <summary>
	/// Together with notiHour, the local time of day at which each new mission window starts, 12:00
	/// by default.
	/// </summary>
	public int notiMinutes = 0;
	/// <summary>
	/// Id of the UI text row whose Korean or English text begins each notification body.
	/// </summary>
	public int missionGlobalId = 10047;

	/// <summary>
	/// Inclusive bounds for random targets; GetPrimeNum adds 1 to the maximum because the int
	/// overload of Random.Range excludes its upper bound, and any integer in the range can be
	/// drawn.
	/// </summary>
	public int minPrimeNum = 11;
	public int maxPrimeNum = 199;

	public int missionRewardCoin = 100;

	/// <summary>
	/// One mission window in minutes, 1440 (one day) by default; each expire date is its fire date
	/// plus this, and scheduled notifications are spaced by it.
	/// </summary>
	public int missionCycleMinutes = 1 * 24 * 60;

	/// <summary>
	/// A component added to missionGameObject; ClearMission destroys it before Setting adds the
	/// next one.
	/// </summary>
	public MissionObj currentMission { get; protected set; }
	public bool isComplete { get { return currentMission != null ? currentMission.complete : false; } }

	/// <summary>
	/// True from MissionComplete until GetMissionReward; while it is true, Setting restores the
	/// completed mission instead of starting a new one and WaitForNewMission keeps waiting.
	/// </summary>
	public bool abledReward { get; protected set; }

	/// <summary>
	/// Local DateTime ticks of the current mission's start; the expire ticks below mark its end.
	/// </summary>
	public long curMissionFireDate { get; protected set; }
	public long curMissionExpireDate { get; protected set; }

	/// <summary>
	/// Set when WaitForNewMission finishes and consumed by Update, which then reruns Setting.
	/// </summary>
	bool needSetting;

	protected override void Awake()
	{
		base.Awake();
		Setting();

		StartCoroutine("WaitForNewMission");
	}

	/// <summary>
	/// With the defaults 11 and 199, returns a value from 11 to 199 inclusive.
	/// </summary>
	long GetPrimeNum()
	{
		return UnityEngine.Random.Range( minPrimeNum, maxPrimeNum + 1 );
	}

	/// <summary>
	/// When a reward is pending, the completed mission is restored and its dates realigned.
	/// Otherwise a delivered notification starts a mission with its number, a missing saved date
	/// starts firstMissionNum, and an expired date starts a random mission. An unexpired mission is
	/// restored whether complete or not. Every path ends by rescheduling notifications.
	/// </summary>
	public void Setting()
	{
		// ClearMission also resets abledReward, which the next line reloads from storage.
		ClearMission();
		abledReward = AppDataMng.GetBool( KEY_REWARD_ABLE );

		if( !abledReward )
		{
			// A delivered notification takes priority over saved state, and
			// ProcessedLocalNotification afterwards empties the delivered list so the same
			// notification cannot start a second mission.
			if( NotificationMng.Instance != null && NotificationMng.Instance.localNotificationNum != 0 )
			{
				//추후 local notification 중 가장 마지막 날짜의 것을 적용시킨다.
				NotificationMng.Noti notiInfo = NotificationMng.Instance.GetLastLocalNotification();
				long primeNum = 0L;
				// The payload is the number as text, as stored by CheckRegistNotification; a
				// non-numeric value throws out of Setting.
				if( !long.TryParse( (string)notiInfo.userData[ "UserData" ], out primeNum ) )
				{
					throw new UnityEngine.UnityException( "Invalid prime num: " + notiInfo.userData[ "UserData" ] );
				}

				NewMission( primeNum );
				NotificationMng.Instance.ProcessedLocalNotification();
			}
			else
			{
				string strDate = AppDataMng.GetString( KEY_MISSION_DATE );
				if( string.IsNullOrEmpty( strDate ) )
				{
					NewMission( firstMissionNum );
				}
				else
				{
					long expireDateTicks = 0L;
					if( !long.TryParse( AppDataMng.GetString( KEY_EXPIRE_DATE ), out expireDateTicks ) )
					{
						Debug.LogError( "Failed to parse expired date tick string: " + AppDataMng.GetString( KEY_EXPIRE_DATE ) );
					}
					long checkTicks = NotificationMng.Instance.nowTicks;

					// Example: a mission fired yesterday at 12:00 expires today at 12:00, so a
					// launch at 13:00 replaces it with a random target.
					if( expireDateTicks < checkTicks )
					{
						long primeNum = GetPrimeNum();
						NewMission( primeNum );
					}
					else
					{
						bool complete = AppDataMng.GetBool( KEY_MISSION_COMPLETE );

						long fireDateTicks = 0L;
						if( !long.TryParse( AppDataMng.GetString( KEY_MISSION_DATE ), out fireDateTicks ) )
						{
							Debug.LogError( "Failed to parse mission fire date tick string: " + AppDataMng.GetString( KEY_MISSION_DATE ) );
						}
						if( !long.TryParse( AppDataMng.GetString( KEY_EXPIRE_DATE ), out expireDateTicks ) )
						{
							Debug.LogError( "Failed to parse mission expire date tick string: " + AppDataMng.GetString( KEY_EXPIRE_DATE ) );
						}

						// A completed mission is rebuilt already marked complete with its stored
						// target text, so game events do not complete it a second time.
						if( complete )
						{
							string primeNumStr = AppDataMng.GetString( KEY_MISSION_PRIMENUM );
							currentMission = missionGameObject.AddComponent<ScoreMissionObj>();
							( currentMission as ScoreMissionObj ).targetScore = primeNumStr;
							( currentMission as ScoreMissionObj ).SetAlreadyComplete( true );
						}
						else
						{
							// An unfinished mission goes through NewMission again with its stored
							// number, or a random one if that text does not parse; NewMission
							// restamps the dates to today.
							long primeNum = 0L;
							if( !long.TryParse( AppDataMng.GetString( KEY_MISSION_PRIMENUM ), out primeNum ) )
							{
								Debug.LogWarning( "Failed to parse already exist mission number: " + AppDataMng.GetString( KEY_MISSION_PRIMENUM ) );
								primeNum = GetPrimeNum();
								NewMission( primeNum );
							}
							else
							{
								NewMission( primeNum );
							}
						}
						// Puts the saved dates back over those NewMission stamped, so an unexpired
						// mission keeps its original window.
						curMissionFireDate = fireDateTicks;
						curMissionExpireDate = expireDateTicks;
						AppDataMng.SetString( KEY_MISSION_DATE, curMissionFireDate.ToString() );
						AppDataMng.SetString( KEY_EXPIRE_DATE, curMissionExpireDate.ToString() );
					}
				}
			}
		}
		else
		{
			// A reward is still pending: the completed mission is restored, and only its dates are
			// moved to follow the clock.
			string primeNumStr = AppDataMng.GetString( KEY_MISSION_PRIMENUM );
			currentMission = missionGameObject.AddComponent<ScoreMissionObj>();
			( currentMission as ScoreMissionObj ).targetScore = primeNumStr;
			( currentMission as ScoreMissionObj ).SetAlreadyComplete( true );

			long fireDateTicks = 0L;
			if( !long.TryParse( AppDataMng.GetString( KEY_MISSION_DATE ), out fireDateTicks ) )
			{
				Debug.LogError( "Failed to parse already exist mission fire date num: " + AppDataMng.GetString( KEY_MISSION_DATE ) );
			}

			//login check for cheat
			long check = NotificationMng.Instance.nowTicks;
			// The absolute minutes between now and the saved fire date; a gap of a week or more,
			// such as a clock moved far forward or back, restarts the window at today's
			// notiHour:notiMinutes.
			if( Mathf.Abs( (int)( ( check - fireDateTicks ) / TimeSpan.TicksPerMinute ) ) >= TOO_LATE_MINUTES )
			{
				DateTime now = DateTime.Now;
				DateTime newFireDate = new DateTime( now.Year, now.Month, now.Day, notiHour, notiMinutes, 0 );
				curMissionFireDate = newFireDate.Ticks;

				DateTime newExpireDate = NotificationMng.Instance.AddMinutes( newFireDate, missionCycleMinutes );
				curMissionExpireDate = newExpireDate.Ticks;
			}
			else
			{
				if( fireDateTicks < check )
				{
					//미션 시간이 지난채로 실행했을 경우..
					long missedCycle = ( check - fireDateTicks ) / ( missionCycleMinutes * TimeSpan.TicksPerMinute );
					fireDateTicks += missedCycle * ( missionCycleMinutes * TimeSpan.TicksPerMinute );
				}

				long expireDateTicks = fireDateTicks + ( missionCycleMinutes * TimeSpan.TicksPerMinute );

				curMissionFireDate = fireDateTicks;
				curMissionExpireDate = expireDateTicks;
			}
			AppDataMng.SetString( KEY_MISSION_DATE, curMissionFireDate.ToString() );
			AppDataMng.SetString( KEY_EXPIRE_DATE, curMissionExpireDate.ToString() );
		}
		// Runs after every path, so the notification schedule is always rebuilt from the current
		// fire date.
		CheckRegistNotification();
	}

	/// <summary>
	/// The component is destroyed immediately so that the next ScoreMissionObj can be added in the
	/// same frame; missionGameObject stays hidden until StartedGame or Retry shows it.
	/// </summary>
	void ClearMission()
	{
		if( currentMission != null )
		{
			DestroyImmediate( currentMission );
			currentMission = null;
		}
		abledReward = false;
		missionGameObject.SetActive( false );
	}

	/// <summary>
	/// Stamps the window as today at notiHour:notiMinutes even when that time has passed; example:
	/// at 18:00 it fires at 12:00 today and expires at 12:00 tomorrow. It then stores the target,
	/// clears both flags, flushes, and passes the number to observers.
	/// </summary>
	void NewMission( long primeNum )
	{
		DateTime now = DateTime.Now;
		DateTime fireDate = new DateTime( now.Year, now.Month, now.Day, notiHour, notiMinutes, 0 );
		curMissionFireDate = fireDate.Ticks;

		DateTime expireDate = NotificationMng.Instance.AddMinutes( fireDate, missionCycleMinutes );
		curMissionExpireDate = expireDate.Ticks;

		AppDataMng.SetString( KEY_MISSION_DATE, curMissionFireDate.ToString() );
		AppDataMng.SetString( KEY_EXPIRE_DATE, curMissionExpireDate.ToString() );

		AppDataMng.SetString( KEY_MISSION_PRIMENUM, primeNum.ToString() );
		currentMission = missionGameObject.AddComponent<ScoreMissionObj>();
		( currentMission as ScoreMissionObj ).targetScore = primeNum.ToString();
		AppDataMng.SetBool( KEY_MISSION_COMPLETE, false );

		AppDataMng.SetBool( KEY_REWARD_ABLE, false );
		abledReward = false;

		AppDataMng.Flush();

		ResponseToObserver( Event.NewMission, primeNum );
	}

	/// <summary>
	/// Writes the in-memory state back to AppDataMng without flushing; with no mission, the stored
	/// target becomes an empty string.
	/// </summary>
	public void RestoreMissionInfo()
	{
		AppDataMng.SetBool( KEY_MISSION_COMPLETE, isComplete );
		AppDataMng.SetString( KEY_MISSION_PRIMENUM, currentMission != null ? ( currentMission as ScoreMissionObj ).targetScore : string.Empty );
		AppDataMng.SetString( KEY_MISSION_DATE, curMissionFireDate.ToString() );
		AppDataMng.SetString( KEY_EXPIRE_DATE, curMissionExpireDate.ToString() );

		AppDataMng.SetBool( KEY_REWARD_ABLE, abledReward );
	}

	/// <summary>
	/// Drops expired notifications, then adds enough to reach preScheduleMissionNum. Each new one
	/// fires (size + 1) cycles after the current fire date; example: with 3 already scheduled and a
	/// one-day cycle, the loop adds notifications for days 4 through 10.
	/// </summary>
	void CheckRegistNotification()
	{
		NotificationMng.Instance.CheckExpiredNoti();

		DateTime fireDate = new DateTime( curMissionFireDate );
		string tempMissionText = string.Empty;
		// Without the data table, or for another language, the text stays empty and the body is
		// just a space and the number.
		if( DataTableManager.Instance != null )
		{
			switch( Define.m_language )
			{
				case Langauge.KOREA: { tempMissionText = DataTableManager.Instance.GetUITextInfo( missionGlobalId.ToString() ).m_Text.Replace( "\\n", "\n" ); break; }
				case Langauge.ENGLISH: { tempMissionText = DataTableManager.Instance.GetUITextInfo( missionGlobalId.ToString() ).m_Text_ENG.Replace( "\\n", "\n" ); break; }
			}
		}

		int size = NotificationMng.Instance.scheduledNotificationNum;
		// Prepare and After bracket the loop so that the slots added in this batch are counted
		// once, at the end.
		NotificationMng.Instance.PrepareScheduleProc();

		for( ; size < preScheduleMissionNum; size++ )
		{
			long primeNum = GetPrimeNum();

			DateTime nextFireDate = NotificationMng.Instance.AddMinutes( fireDate, ( size + 1 ) * missionCycleMinutes );
			DateTime nextExpiredDate = NotificationMng.Instance.AddMinutes( nextFireDate, missionCycleMinutes );

			// The same number goes into the body and into userData, which Setting parses when the
			// notification is delivered.
			string body = tempMissionText + " " + primeNum;
			NotificationMng.Instance.ScheduleLocalNoti( body, nextFireDate, nextExpiredDate, primeNum.ToString() );
		}
		NotificationMng.Instance.AfterScheduleProc();
	}

	/// <summary>
	/// Checks every 5 seconds and finishes once no reward is pending and at least one notification
	/// has been delivered, handing off to Update through needSetting.
	/// </summary>
	IEnumerator WaitForNewMission()
	{
		while( abledReward || NotificationMng.Instance.localNotificationNum == 0 )
		{
			yield return new WaitForSeconds( 5f );
		}
		needSetting = true;
	}

	/// <summary>
	/// The flag is cleared before Setting, so an exception thrown by Setting is not repeated every
	/// frame; the coroutine is restarted to wait for the next notification.
	/// </summary>
	void Update()
	{
		if( needSetting )
		{
			needSetting = false;
			Setting();
			StartCoroutine( "WaitForNewMission" );
		}
	}

	static bool completedMission = false;
	/// <summary>
	/// Called through MissionObj.Complete. Both flags are stored before the reward is claimed, and
	/// the closing Flush saves the cleared reward flag together with the completion.
	/// </summary>
	public void MissionComplete()
	{
		completedMission = true;
		AppDataMng.SetBool( KEY_MISSION_COMPLETE, true );

		AppDataMng.SetBool( KEY_REWARD_ABLE, true );
		abledReward = true;

		missionGameObject.SetActive( false );

		ResponseToObserver( Event.MissionComplete, missionRewardCoin );
		// The reward is granted at once; GetMissionReward clears the flag.
		GetMissionReward();

		AppDataMng.Flush();
		GoogleAnalyticsMng.Instance.LogEvent( GoogleAnalyticsMng.Instance.currentSceneName, KEY_MISSION_COMPLETE, KEY_MISSION_COMPLETE, 5 );
	}

	/// <summary>
	/// Returns false without side effects when no reward is pending; otherwise the flag is cleared
	/// before coins are added, so a second call in a row grants nothing.
	/// </summary>
	public bool GetMissionReward()
	{
		if( !abledReward )
		{
			Debug.LogWarning( "Not abled reward." );
			return false;
		}

		AppDataMng.SetBool( KEY_REWARD_ABLE, false );
		abledReward = false;

		PurchaseMng.Instance.GetCoin( missionRewardCoin );
		ResponseToObserver( Event.GotMissionReward, missionRewardCoin );
		return true;
	}

	/// <summary>
	/// Only records the failure and hides the mission; target and completion are unchanged, so
	/// Retry can show it again, and StartedGame resets the flag to 0.
	/// </summary>
	public void MissionFailed()
	{
		PlayerPrefs.SetInt( "MissionFailed", 1 );

		missionGameObject.SetActive( false );

		ResponseToObserver( Event.MissionFailed, null );
	}

	/// <summary>
	/// Stops WaitForNewMission so that Setting does not rerun during a game, then mirrors both
	/// flags into PlayerPrefs.
	/// </summary>
	public void StartedGame()
	{
		StopCoroutine( "WaitForNewMission" );

		PlayerPrefs.SetInt( KEY_MISSION_COMPLETE, isComplete ? 1 : 0 );
		PlayerPrefs.SetInt( KEY_REWARD_ABLE, abledReward ? 1 : 0 );

		PlayerPrefs.SetInt( "MissionFailed", 0 );

		//Mission을 클리어 한 게 아니면
		if( currentMission != null && !currentMission.complete )
		{
			missionGameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Shows the mission again for another attempt unless it is already complete.
	/// </summary>
	public void Retry()
	{
		if( !isComplete )
		{
			missionGameObject.SetActive( true );
		}
	}
}
