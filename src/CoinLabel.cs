/*
 * Shows the running coin total on a label and saves it to PlayerPrefs under "CurCoin". The total
 * is the coin count from BallMng_valdero plus a mission reward bonus. Callbacks from
 * BallMng_valdero and MissionMng drive it: map setup and retry clear the bonus, a mission reward
 * sets it, coin changes recompute the sum, and game over disables the component.
 */
using UnityEngine;

public class CoinLabel : ObserverComponent 
{
	public UILabel label;
	public ParticleSystem coinEffect;

	/// <summary>
	/// The reward from the latest GotMissionReward event. Each new reward replaces it rather than
	/// adding to it, and map setup or retry sets it back to zero.
	/// </summary>
	int missionCoin;

	protected override void RegistToObserver()
	{
		// Map setup and retry share one handler, so both clear the bonus and redraw the total.
		BallMng_valdero.Instance.RegistObserver(this, OnRetryGame, BallMng_valdero.Event.InitiatedMapSize);
		BallMng_valdero.Instance.RegistObserver(this, OnCoinChanged, BallMng_valdero.Event.ChangedCoin);
		BallMng_valdero.Instance.RegistObserver(this, OnRetryGame, BallMng_valdero.Event.RetriedGame);
		BallMng_valdero.Instance.RegistObserver(this, OnGameOver, BallMng_valdero.Event.GameOver);
		MissionMng.Instance.RegistObserver(this, OnMissionReward, MissionMng.Event.GotMissionReward);
	}

	protected override void DeregistFromObserver()
	{
		if (BallMng_valdero.Instance != null) {
			BallMng_valdero.Instance.DeregistObserver (this, BallMng_valdero.Event.InitiatedMapSize);
			BallMng_valdero.Instance.DeregistObserver (this, BallMng_valdero.Event.ChangedCoin);
			BallMng_valdero.Instance.DeregistObserver (this, BallMng_valdero.Event.RetriedGame);
			BallMng_valdero.Instance.DeregistObserver (this, BallMng_valdero.Event.GameOver);
		}

		if (MissionMng.Instance != null) {
			MissionMng.Instance.DeregistObserver (this, MissionMng.Event.GotMissionReward);
		}
	}

	void OnCoinChanged(object result)
	{
		// The payload must be a boxed int. For example, 12 ball coins plus a 5 reward shows and
		// stores 17.
		int curCoin = ((int)result) + missionCoin;
		PlayerPrefs.SetInt ("CurCoin", curCoin);
		label.text = curCoin.ToString();

		// Stop then Play restarts the effect from the beginning. A total of zero, as after a
		// retry, updates the label without playing it.
		if (curCoin > 0)
		{
			coinEffect.Stop();
			coinEffect.Play();
		}
	}

	void OnRetryGame(object result)
	{
		missionCoin = 0;
		PlayerPrefs.SetInt("CurCoin", 0);

		OnCoinChanged(BallMng_valdero.Instance.coin);
	}

	void OnMissionReward(object result)
	{
		missionCoin = (int) result ;

		OnCoinChanged(BallMng_valdero.Instance.coin);
	}

	void OnGameOver(object result)
	{
		enabled = false;
	}
}
