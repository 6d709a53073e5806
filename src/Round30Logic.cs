/*
 * Map width is height times camera aspect, truncated (e.g. 20 × 1.78 gives 35); scores use this
 * class's leaderboard id.
 */
using UnityEngine;

public class Round30Logic : RoundLogic {

	public override void Initiate(int maxMapHeight) {
		base.Initiate (maxMapHeight);

		mapHeight = maxMapHeight;
		mapWidth = (int)(mapHeight * Camera.main.aspect);
	}

	protected override void ReportScore(long score) {
		Social.ReportScore(score, "LEADERBOARD_ID_ROUND30_SCORE", CallLeaderboardScore);
	}
}
