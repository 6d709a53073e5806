/*
 * Keeps up to maxNotificationNum scheduled local notifications in a fixed array whose slot index
 * doubles as the Android notification id. Each slot is mirrored in PlayerPrefs as
 * "fireTicks_expireTicks_userData", together with a count. ScheduleLocalNoti fills a free slot and
 * asks an Android Java class to post the notification after a delay. Every five seconds,
 * CheckLocalNotification moves slots whose fire time has passed into a delivered list, then stops
 * collecting until ProcessedLocalNotification clears it. CheckExpiredNoti frees slots whose expire
 * time has passed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NotificationMng : SingletonMonoBehaviour<NotificationMng>
{
	/// <summary>
	/// One notification: fire and expire times plus a Hashtable whose "UserData" entry holds the
	/// text payload.
	/// </summary>
	public class Noti
	{
		public DateTime fireDate;
		public DateTime expiredDate;
		public Hashtable userData = null;

		public Noti()
		{
			userData = null;
		}
		/// <summary>
		/// Copies both times and builds a separate Hashtable from the source's entries.
		/// </summary>
		public Noti( Noti src )
		{
			fireDate = src.fireDate;
			expiredDate = src.expiredDate;
			userData = new Hashtable( src.userData );
		}
		public Noti( DateTime _fd, DateTime _ed, string _ud )
		{
			fireDate = _fd;
			expiredDate = _ed;
			userData = new Hashtable();
			userData[ "UserData" ] = _ud;
		}
		/// <summary>
		/// Parses the stored form; example: "100_200_37" gives ticks 100 and 200 and UserData "37".
		/// Any other shape, including an underscore inside the payload, logs an error and leaves
		/// userData null, which CollectScheduledNoti uses to skip the entry.
		/// </summary>
		public Noti( string val )
		{
			string[] splits = val.Split( '_' );
			long fireDateTicks = 0L;
			long expiredDateTicks = 0L;
			if( splits != null && splits.Length == 3
				&& long.TryParse( splits[ 0 ], out fireDateTicks )
				&& long.TryParse( splits[ 1 ], out expiredDateTicks ) )
			{
				fireDate = new DateTime( fireDateTicks );
				expiredDate = new DateTime( expiredDateTicks );
				userData = new Hashtable();
				userData[ "UserData" ] = splits[ 2 ];
				return;
			}
			Debug.LogError( "Invalid noti string: " + val );
			fireDate = DateTime.Now;
			expiredDate = DateTime.Now;
			userData = null;
		}

		public override string ToString()
		{
			return "[LocalNotification] fireDate: " + fireDate + ", expireDate: " + expiredDate + ", userData: " + ( ( userData != null ) ? userData[ "UserData" ] : "null" );
		}
	}
	/// <summary>
	/// Size of the slot array, the number of PlayerPrefs keys scanned, and one more than the
	/// highest id passed to SendNotification.
	/// </summary>
	public int maxNotificationNum = 10;

	int _scheduledNotificationNum = 0;
	/// <summary>
	/// Count of occupied slots, kept in step with SCHEDULED_NOTI_NUM in PlayerPrefs; reads and
	/// writes take lock(this).
	/// </summary>
	public int scheduledNotificationNum
	{
		get
		{
			lock( this )
			{
				return _scheduledNotificationNum;
			}
		}
		protected set
		{
			lock( this )
			{
				_scheduledNotificationNum = value;
			}
		}
	}
	int _localNotificationNum = 0;
	/// <summary>
	/// Number of delivered notifications waiting to be handled.
	/// </summary>
	public int localNotificationNum { get { return lstLocalNoti.Count; } }

	static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";
	static string mainActivityClassName = "com.unity3d.player.UnityPlayerNativeActivity";

	Noti[] arScheduledNoti = null;
	/// <summary>
	/// Slots filled since PrepareScheduleProc; AfterScheduleProc adds this to the count.
	/// </summary>
	int addedNotification = 0;
	List<Noti> lstLocalNoti = null;
	/// <summary>
	/// While true, CheckLocalNotification collects nothing, so the delivered list stays fixed until
	/// ProcessedLocalNotification.
	/// </summary>
	bool waitForProcessedNoti = false;

	public long nowTicks { get { return DateTime.Now.Ticks; } }

	int dotTemp = 0;
	/// <summary>
	/// Slots are loaded, then expired ones dropped, then due ones collected, so a notification that
	/// fired while the app was closed is delivered on launch unless its expire time has also
	/// passed.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		//build scheduled notification..
		lstLocalNoti = new List<Noti>();
		CollectScheduledNoti();
		CheckExpiredNoti();
		CheckLocalNotification();

		StartCoroutine( ReceiveNotificationCoroutine( 5f ) );
	}

	/// <summary>
	/// Rebuilds the slot array from PlayerPrefs, skipping unparsable entries; if the saved count
	/// disagrees with the slots found, the found number is kept and saved.
	/// </summary>
	void CollectScheduledNoti()
	{
		arScheduledNoti = new Noti[ maxNotificationNum ];
		scheduledNotificationNum = PlayerPrefs.GetInt( "SCHEDULED_NOTI_NUM", 0 );

		int collectNum = 0;
		for( int i = 0; i < maxNotificationNum; i++ )
		{
			string val = PlayerPrefs.GetString( "SCHEDULED_NOTI_" + i, string.Empty );
			if( !string.IsNullOrEmpty( val ) )
			{
				Noti noti = new Noti( val );
				if( noti.userData != null )
				{
					arScheduledNoti[ i ] = noti;
					collectNum++;
				}
			}
		}

		if( collectNum != scheduledNotificationNum )
		{
			Debug.LogWarning( "Not matched scheduled notification num: " + scheduledNotificationNum + ", collected: " + collectNum );
			scheduledNotificationNum = collectNum;
			PlayerPrefs.SetInt( "SCHEDULED_NOTI_NUM", scheduledNotificationNum );
		}
	}

	/// <summary>
	/// delay is in seconds and is passed on in milliseconds; the color is packed as 0xRRGGBB, so
	/// white gives 255*65536 + 255*256 + 255 = 16777215.
	/// </summary>
	public void SendNotification( int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "" )
	{
		using( AndroidJavaClass notificationManager = new AndroidJavaClass( fullClassName ) )
		{
			if( notificationManager != null )
			{
				notificationManager.CallStatic( "SetNotification", id, delay * 1000, title, message, message, ( sound ? 1 : 0 ), ( vibrate ? 1 : 0 ), ( lights ? 1 : 0 ), bigIcon, "@drawable/app_icon", bgColor.r * 65536 + bgColor.g * 256 + bgColor.b, 0, mainActivityClassName );
			}
		}
	}

	/// <summary>
	/// Frees every slot whose expire time is before now, deleting its PlayerPrefs key, then saves
	/// the new count.
	/// </summary>
	public void CheckExpiredNoti()
	{
		long now = nowTicks;
		for( int i = 0; i < maxNotificationNum; i++ )
		{
			Noti noti = arScheduledNoti[ i ];
			if( noti != null )
			{
				long expiredTicks = noti.expiredDate.Ticks;
				if( expiredTicks < now )
				{
					arScheduledNoti[ i ] = null;
					PlayerPrefs.DeleteKey( "SCHEDULED_NOTI_" + i );
					scheduledNotificationNum--;
				}
			}
		}

		PlayerPrefs.SetInt( "SCHEDULED_NOTI_NUM", scheduledNotificationNum );
	}

	public void ScheduleLocalNoti( string body, DateTime fireDate, DateTime expiredDate, string userData = "" )
	{
		// The slot index doubles as the notification id, so at most maxNotificationNum ids are
		// ever used; the ones added in this batch count too.
		if( scheduledNotificationNum + addedNotification >= maxNotificationNum )
		{
			Debug.LogWarning( "Already notification queue is full." );
			return;
		}

		// Takes the first free slot; i stops at that index and becomes the id given to
		// SendNotification.
		int i = 0;
		for( ; i < maxNotificationNum; i++ )
		{
			if( arScheduledNoti[ i ] == null )
			{
				arScheduledNoti[ i ] = new Noti( fireDate, expiredDate, userData );

				long fireDateTicks = fireDate.Ticks;
				long expiredDateTicks = expiredDate.Ticks;
				string toSave = fireDateTicks + "_" + expiredDateTicks + "_" + userData;

				PlayerPrefs.SetString( "SCHEDULED_NOTI_" + i, toSave );
				addedNotification++;
				break;
			}
		}
		// The slot is kept even when the fire time is less than a second away or already past;
		// only the Android notification is skipped, and the next CheckLocalNotification pass
		// delivers the slot.
		long delayTicks = fireDate.Ticks - nowTicks;
		if( delayTicks < TimeSpan.TicksPerSecond )
		{
			Debug.LogWarning( "Too short delay notification.. ticks: " + delayTicks + ", fireDate: " + fireDate );
			return;
		}
		SendNotification( i, delayTicks / TimeSpan.TicksPerSecond, "Curlliard", body, Color.white );
	}

	/// <summary>
	/// Starts a batch: until AfterScheduleProc, the full check in ScheduleLocalNoti adds this
	/// batch's count itself.
	/// </summary>
	public void PrepareScheduleProc()
	{
		addedNotification = 0;
	}

	public void AfterScheduleProc()
	{
		scheduledNotificationNum += addedNotification;
		PlayerPrefs.SetInt( "SCHEDULED_NOTI_NUM", scheduledNotificationNum );
	}

	public Noti GetLocalNotification( int idx )
	{
		if( idx < 0 || idx >= localNotificationNum )
		{
			throw new UnityEngine.UnityException( "Overflow local notification index: " + idx );
		}
		return lstLocalNoti[ idx ];
	}

	/// <summary>
	/// Returns the delivered notification with the latest fire time, so of fire dates on days 2 and
	/// 5 it picks day 5; on an empty list index 0 fails the range check and throws.
	/// </summary>
	public Noti GetLastLocalNotification()
	{
		int returnIdx = 0;
		long returnTicks = 0L;
		for( int i = 0; i < lstLocalNoti.Count; i++ )
		{
			if( lstLocalNoti[ i ].fireDate.Ticks > returnTicks )
			{
				returnIdx = i;
				returnTicks = lstLocalNoti[ i ].fireDate.Ticks;
			}
		}
		return GetLocalNotification( returnIdx );
	}

	/// <summary>
	/// Drops all delivered notifications and lets CheckLocalNotification collect again.
	/// </summary>
	public void ProcessedLocalNotification()
	{
		waitForProcessedNoti = false;
		lstLocalNoti.Clear();
	}

	IEnumerator ReceiveNotificationCoroutine( float termTime )
	{
		while( true )
		{
			yield return new WaitForSeconds( termTime );
			CheckLocalNotification();
		}
	}

	/// <summary>
	/// Skips the scan while a delivered batch is waiting or nothing is scheduled. Otherwise every
	/// slot due at or before now moves into the delivered list, freeing its slot and PlayerPrefs
	/// key, so several due at once are all delivered together.
	/// </summary>
	private void CheckLocalNotification()
	{
		string checkMessage = string.Empty;
		for( int i = 0; i < dotTemp; i++ )
		{
			checkMessage += ".";
		}
		dotTemp++;
		if( dotTemp > 10 )
		{
			dotTemp = 0;
		}

		if( !waitForProcessedNoti && scheduledNotificationNum != 0 )
		{
			long now = nowTicks;

			for( int i = 0; i < arScheduledNoti.Length; i++ )
			{
				Noti noti = arScheduledNoti[ i ];
				if( noti != null )
				{
					long fireTime = noti.fireDate.Ticks;
					if( fireTime <= now )
					{
						lstLocalNoti.Add( noti );
						arScheduledNoti[ i ] = null;
						PlayerPrefs.DeleteKey( "SCHEDULED_NOTI_" + i );
						scheduledNotificationNum--;
						PlayerPrefs.SetInt( "SCHEDULED_NOTI_NUM", scheduledNotificationNum );
					}
				}
			}

			if( lstLocalNoti.Count > 0 )
			{
				waitForProcessedNoti = true;
			}
		}
	}

	/// <summary>
	/// Exactly 24 hours later in ticks, not midnight of the next calendar day.
	/// </summary>
	public DateTime Tomorrow( DateTime date )
	{
		return Tomorrow( date.Ticks );
	}

	public DateTime Tomorrow( long ticks )
	{
		ticks += TimeSpan.TicksPerDay;
		DateTime tomorrow = new DateTime( ticks );
		return tomorrow;
	}

	/// <summary>
	/// addDay times the long TicksPerDay is computed as a long, so large day counts do not overflow
	/// int.
	/// </summary>
	public DateTime AddDay( DateTime date, int addDay )
	{
		DateTime newDate = new DateTime( date.Ticks + addDay * TimeSpan.TicksPerDay );
		return newDate;
	}

	/// <summary>
	/// Example: 12:00 plus 1440 minutes is 12:00 the next day; negative values move back in time.
	/// </summary>
	public DateTime AddMinutes( DateTime date, int addMinutes )
	{
		DateTime newDate = new DateTime( date.Ticks + addMinutes * TimeSpan.TicksPerMinute ); //600000000 is ticks per minutes
		return newDate;
	}
}
