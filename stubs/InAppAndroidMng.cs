// Stand-in for the Android billing bridge. No store is reached: prices are never localised, and a
// purchase answers unpaid through the fail callback. Only a test's own call (SucceedNextPurchase) may
// make the next purchase succeed, with the receipt it gives.
using System.Collections;
using UnityEngine;

public class InAppAndroidMng : MonoBehaviour
{
	public enum SkuDetailState { None, Success, Fail }

	public delegate IEnumerator CallSuccessBuyProduct(int id, string receipt, string token);
	public delegate void CallFailBuyProduct();

	static InAppAndroidMng instance;
	static string nextReceipt;

	SkuDetailState skuState = SkuDetailState.None;

	public static InAppAndroidMng Instance
	{
		get
		{
			if (instance == null) instance = new GameObject("InAppAndroidMng").AddComponent<InAppAndroidMng>();
			return instance;
		}
	}

	/// <summary>For tests only: the next purchase succeeds with this receipt.</summary>
	public static void SucceedNextPurchase(string receipt) { nextReceipt = receipt; }

	internal static void Clear() { nextReceipt = null; }

	public void Init() { }
	public bool isSetup() { return true; }
	public void GetSkuDetail() { skuState = SkuDetailState.Fail; }
	public SkuDetailState GetStateSkuDetail() { return skuState; }

	public void BuyProduct(string productId, int id, CallSuccessBuyProduct success, CallFailBuyProduct fail)
	{
		string receipt = nextReceipt;
		nextReceipt = null;
		Debug.Log("Billing: " + productId + (receipt == null ? " not paid" : " paid"));
		if (receipt == null) fail();
		else StartCoroutine(success(id, receipt, null));
	}

	public void ConsumePurchase(int id) { Debug.Log("Billing: consumed " + id); }
}
