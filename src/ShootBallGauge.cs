/*
 * Splits a fill fraction between the gauge and its background, so their two fill amounts always
 * add to one.
 */
using UnityEngine;

public class ShootBallGauge : MonoBehaviour 
{
	public UISprite gauge;
	public UISprite backGauge;

	public void Fill( float amount )
	{
		gauge.fillAmount = amount;
		backGauge.fillAmount = 1f - amount;
	}
}
