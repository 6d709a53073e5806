/*
 * Shows only the label whose array index equals the ball manager's roundLogicIndex, refreshed each
 * time the manager raises InitiatedMapSize.
 */
using UnityEngine;

public class GameModeLabel : ObserverComponent
{
	public GameObject[] labels;
	
	protected override void RegistToObserver()
	{
		BallMng_valdero.Instance.RegistObserver( this, OnChanged, BallMng_valdero.Event.InitiatedMapSize );
	}

	protected override void DeregistFromObserver()
	{
		if( BallMng_valdero.Instance != null )
		{
			BallMng_valdero.Instance.DeregistObserver( this, BallMng_valdero.Event.InitiatedMapSize );
		}
	}

	private void OnChanged( object result )
	{
		int index = BallMng_valdero.Instance.roundLogicIndex;

		// An index outside the array hides every label.
		for( int i = 0; i < labels.Length; ++i )
		{
			labels[i].SetActive( index == i );
		}
	}
}
