/*
 * Base for theme objects: it subscribes to BallMng_valdero's InitiatedMapSize event and calls the
 * overridable ThemeSetting when it fires; subclasses call base to keep this subscription.
 */
using UnityEngine;

public class PoolThemeObj : ObserverComponent 
{
	public virtual void ThemeSetting()
	{}

	protected override void RegistToObserver()
	{
		BallMng_valdero.Instance.RegistObserver(this, OnMapSize, BallMng_valdero.Event.InitiatedMapSize);
	}
	
	protected override void DeregistFromObserver()
	{
		if (BallMng_valdero.Instance != null) {
			BallMng_valdero.Instance.DeregistObserver (this, BallMng_valdero.Event.InitiatedMapSize);
		}
	}

	protected void OnMapSize(object result)
	{
		ThemeSetting();
	}
}
