/*
 * Any collision or trigger contact credits or debits a coin through mng (by isMinus), fires the
 * sound event, then hides the coin.
 */
using UnityEngine;

public class CoinState : MonoBehaviour {
	public BallMng mng;
	public bool isMinus;
	public PlayMakerFSM fsm;

	void OnCollisionEnter2D(Collision2D coll)
	{
		if(isMinus == false)
		{
			mng.EarnCoin();
		}
		else
		{
			mng.CostCoin();
		}

		fsm.SendEvent("Event_Sound");
		// Deactivating stops further physics callbacks, so each coin counts once.
		gameObject.SetActive(false);
	}
	
	
	void OnTriggerEnter2D(Collider2D coll)
	{
		if(isMinus == false)
		{
			mng.EarnCoin();
		}
		else
		{
			mng.CostCoin();
		}

		fsm.SendEvent("Event_Sound");
		gameObject.SetActive(false);
	}
}
