/// <summary>
/// Mission whose target is a score held as text: an equal score completes it, a numerically higher
/// score fails it, and a lower one leaves it open.
/// </summary>
public class ScoreMissionObj : MissionObj
{
	public string targetScore = string.Empty;

	public override string GetMissionText()
	{
		return targetScore;
	}

	protected override void CheckMissionClear()
	{
		string score = BallMng_valdero.Instance.score.ToString();
		if( string.Compare( targetScore, score ) == 0 )
		{
			Complete();
		}
		else
		{
			long numTarget = 0L, numScore = 0L;
			if( long.TryParse( score, out numScore ) && long.TryParse( targetScore, out numTarget ) && numScore > numTarget )
			{
				Failed();
			}
		}
	}
}
