/*
 * Base for a game mode's score keeping. It resets the current zone and score and stores them under
 * keys suffixed with modeName. It compares each finished run with the stored best round and best
 * score, recording and reporting new records. Subclasses size the map and report scores through
 * the virtual hooks.
 */
using UnityEngine;

public class RoundLogic : MonoBehaviour {

	public int modeIndex;

	public int mapWidth {
		get;
		protected set;
	}

	public int mapHeight {
		get;
		protected set;
	}

	public string modeName = string.Empty;
	public int maxRound;	// add state endless mode 1.2.0

	/// <summary>
	/// Only maxRound above 1 ends the game, e.g. maxRound 10 ends at round 10; maxRound 1 also
	/// never ends.
	/// </summary>
	public bool IsEndRound(int round)
	{
		// max < 0 : endless mode
		// max == 0 : no use
		return (maxRound > 1 ? round >= maxRound : false);
	}


	public virtual void Initiate(int maxMapHeight) {
		PlayerPrefs.SetInt ("BestRoundComplete", 0);
		PlayerPrefs.SetInt ("BestScoreComplete", 0);

		// Progress is stored per mode through DataKey, while the two Complete flags are shared by
		// all modes.
		AppDataMng.SetInt (DataKey("CurZone"), 1);
		AppDataMng.SetString(DataKey("CurScore"), "0");
	}

	public void RetriedGame() {
		PlayerPrefs.SetInt ("BestRoundComplete", 0);
		PlayerPrefs.SetInt ("BestScoreComplete", 0);

		AppDataMng.SetInt (DataKey("CurZone"), 1);
		AppDataMng.SetString(DataKey("CurScore"), "0");
	}

	/// <summary>
	/// e.g. "BestScore" with modeName "Round10" gives "BestScore_Round10".
	/// </summary>
	protected string DataKey(string keyName) {
		return keyName + "_" + modeName;
	}

	public void ChangeCurrentScore(int zoneNum, long score) {
		AppDataMng.SetInt (DataKey("CurZone"), zoneNum);
		AppDataMng.SetString(DataKey("CurScore"), score.ToString ());
	}

	public void BestScoreProcess(int zoneNum, long score) {
		if (AppDataMng.HasKey (DataKey("BestRound"))) {
			int zone = AppDataMng.GetInt (DataKey("BestRound"));
			// A new round record is stored and sent through ReportZoneScore; otherwise the round
			// goes straight to the best-round leaderboard.
			if (zone < zoneNum) {
				SetBestRound(zoneNum);
			} else {
				Social.ReportScore(zoneNum, "LEADERBOARD_ID_BEST_ROUND", CallLeaderboardRound);
			}
		} else {
			SetBestRound(zoneNum);
		}

		if (AppDataMng.HasKey (DataKey("BestScore"))) {
			string scoreTmp = AppDataMng.GetString (DataKey("BestScore"));
			long tmp;
			// If the stored text doesn't parse, tmp stays 0 and any positive score replaces it; an
			// equal score is reported but not stored.
			long.TryParse(scoreTmp, out tmp);

			if (tmp < score) {
				SetBestScore(score);				
			} else {
				ReportScore(score);
			}

		} else {
			SetBestScore(score);
		}
	}

	protected virtual void ReportScore(long score) {
		// nothing
	}

	protected virtual void ReportZoneScore(long zone) {
		// nothing
	}

	private void SetBestRound(int zoneNum) {
		AppDataMng.SetInt(DataKey("BestRound"), zoneNum);
		// Marks that this run set a record; Initiate and RetriedGame reset the flag to 0.
		PlayerPrefs.SetInt ("BestRoundComplete", 1);

		ReportZoneScore(zoneNum);
	}

	private void SetBestScore(long score) {
		AppDataMng.SetString(DataKey("BestScore"), score.ToString ());
		PlayerPrefs.SetInt ("BestScoreComplete", 1);

		ReportScore(score);
	}


	protected void CallLeaderboardRound(bool result) { 
		if (result) {
			Debug.Log ("Succesed round to leaderboard.");
		} else {
			Debug.Log ("Failed round to leaderboard.");
		}
	}

	protected void CallLeaderboardScore(bool result) { 
		if (result) {
			Debug.Log ("Succesed score to leaderboard.");
		} else {
			Debug.Log ("Failed score to leaderboard.");
		}
	}
}
