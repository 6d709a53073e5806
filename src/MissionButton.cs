/*
 * Sends the "Setting" event to the attached PlayMaker state machine whenever the mission manager
 * announces a new mission or a collected mission reward.
 */
using UnityEngine;

public class MissionButton : ObserverComponent 
{
	public PlayMakerFSM fsm;
	
	protected override void RegistToObserver()
	{
		MissionMng.Instance.RegistObserver( this, OnNewMission, MissionMng.Event.NewMission );
		MissionMng.Instance.RegistObserver( this, OnGotReward, MissionMng.Event.GotMissionReward );
	}

	protected override void DeregistFromObserver()
	{
		if( MissionMng.Instance != null )
		{
			MissionMng.Instance.DeregistObserver( this, MissionMng.Event.NewMission );
			MissionMng.Instance.DeregistObserver( this, MissionMng.Event.GotMissionReward );
		}
	}
	
	void OnNewMission( object result )
	{
		fsm.SendEvent( "Setting" );
	}
	
	void OnGotReward( object result )
	{
		fsm.SendEvent( "Setting" );
	}
}
