/*
 * Coroutine that starts in-app billing through InAppAndroidMng, parents it under this object,
 * waits for setup and then requests SKU details. It polls for each step instead of using
 * callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class RequestLocalizePriceInApp : SingletonMonoBehaviour<RequestLocalizePriceInApp>
{
	StringBuilder sb = new StringBuilder();

	public IEnumerator  CallRequestLocalizePrice()
	{
		int waitCount = 0;
		bool bOut = false;
		InAppAndroidMng.Instance.Init();
		InAppAndroidMng.Instance.transform.parent = transform;

		while(!InAppAndroidMng.Instance.isSetup()) 
		{
			Debug.Log("Check Setup In App Purchase Billing");
			yield return new WaitForSeconds(0.5f);
			
			++waitCount;
			// Setup is checked before each half-second wait, so the coroutine gives up after the
			// fourth wait, about two seconds.
			if(waitCount > 3)
			{
				bOut = true;
				Debug.Log("Over wait count by inapp");
				break;
			}
		}
		if(bOut == false)
		{
			InAppAndroidMng.Instance.GetSkuDetail();
			// Polls every 0.35 seconds until the SKU detail state leaves None.
			while(((int)InAppAndroidMng.Instance.GetStateSkuDetail()) == ((int)InAppAndroidMng.SkuDetailState.None))
			{
				switch(InAppAndroidMng.Instance.GetStateSkuDetail())
				{
				case InAppAndroidMng.SkuDetailState.None:
					yield return new WaitForSeconds(0.35f);
					break;
					
				case InAppAndroidMng.SkuDetailState.Success:
					break;
					
				case InAppAndroidMng.SkuDetailState.Fail:
					break;
				}
			}
		}

		yield return null;
	}
}
