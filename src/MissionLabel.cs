using UnityEngine;

public class MissionLabel : ObserverComponent 
{
	public GameObject root;
	public UILabel label;
	
	protected override void RegistToObserver()
	{
		BallMng_valdero.Instance.RegistObserver( this, OnMissionChanged, BallMng_valdero.Event.ChangedMission );
	}

	protected override void DeregistFromObserver()
	{
		if( BallMng_valdero.Instance != null )
		{
			BallMng_valdero.Instance.DeregistObserver( this, BallMng_valdero.Event.ChangedMission );
		}
	}
	
	void OnMissionChanged( object result )
	{
		// An empty value hides the whole root. A non-empty value sets the text but never
		// re-activates root.
		string value = (string)result;
		if( string.IsNullOrEmpty( value ) )
		{
			root.SetActive( false );
		}
		else
		{
			label.text = value;
		}
	}
}
