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
		// An empty value hides the whole root; a non-empty value shows it again with the text.
		string value = (string)result;
		if( string.IsNullOrEmpty( value ) )
		{
			root.SetActive( false );
		}
		else
		{
			root.SetActive( true );
			label.text = value;
		}
	}
}
