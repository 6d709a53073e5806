/*
 * Shows the ball manager's score with group separators each time ChangedScore fires.
 */
using UnityEngine;

public class ScoreLabel : ObserverComponent 
{
	public UILabel label;
	
	protected override void RegistToObserver()
	{
		BallMng_valdero.Instance.RegistObserver( this, OnChanged, BallMng_valdero.Event.ChangedScore );
	}

	protected override void DeregistFromObserver()
	{
		if( BallMng_valdero.Instance != null )
		{
			BallMng_valdero.Instance.DeregistObserver( this, BallMng_valdero.Event.ChangedScore );
		}
	}
	
	void OnChanged( object result )
	{
		long score = (long)result;
		// 1234567 shows as "1,234,567" with the culture's separator. Zero uses the third section
		// and shows "0", and a negative score shows its digits without a sign.
		label.text = string.Format("{0:#,#;0;0}", score);
	}
}
