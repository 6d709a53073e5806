/*
 * Map width is the given height times the camera aspect, truncated, and scores go to this class's
 * leaderboard id.
 */
using UnityEngine;

public class Round10Logic : RoundLogic {
	public override void Initiate(int maxMapHeight) {
		base.Initiate (maxMapHeight);

		mapHeight = maxMapHeight;
		mapWidth = (int)(mapHeight * Camera.main.aspect);
	}

	protected override void ReportScore(long score) {
		Social.ReportScore(score, "LEADERBOARD_ID_ROUND10_SCORE", CallLeaderboardScore);
	}
}
