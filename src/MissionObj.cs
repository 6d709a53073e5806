/// <summary>
/// Base mission component that subscribes to the GameOver and ClearRound events and, on each one
/// while not yet complete, calls the overridable CheckMissionClear. Subclasses end an attempt
/// through Complete or Failed, which set the flag and forward to MissionMng; Failed leaves complete
/// false, so later events keep checking.
/// </summary>
public class MissionObj : ObserverComponent
{
	public bool complete { get; protected set; }

	public void SetAlreadyComplete( bool comp )
	{
		complete = comp;
	}

	public virtual string GetMissionText()
	{
		return "invalid";
	}

	protected override void RegistToObserver()
	{
		BallMng_valdero.Instance.RegistObserver( this, OnGameOver, BallMng_valdero.Event.GameOver );
		BallMng_valdero.Instance.RegistObserver( this, OnClearRound, BallMng_valdero.Event.ClearRound );
	}
	protected override void DeregistFromObserver()
	{
		if( BallMng_valdero.Instance != null )
		{
			BallMng_valdero.Instance.DeregistObserver( this, BallMng_valdero.Event.GameOver );
			BallMng_valdero.Instance.DeregistObserver( this, BallMng_valdero.Event.ClearRound );
		}
	}

	void OnGameOver( object result )
	{
		if( !complete )
		{
			CheckMissionClear();
		}
	}
	void OnClearRound( object result )
	{
		if( !complete )
		{
			CheckMissionClear();
		}
	}

	protected virtual void CheckMissionClear()
	{
	}

	protected void Complete()
	{
		complete = true;
		MissionMng.Instance.MissionComplete();
	}

	protected void Failed()
	{
		complete = false;
		MissionMng.Instance.MissionFailed();
	}
}
