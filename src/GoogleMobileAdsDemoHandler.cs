using UnityEngine;
using GoogleMobileAds.Api;

public class GoogleMobileAdsDemoHandler: IInAppPurchaseHandler
{
    // This is the ProductID corresponding to an android.test.purchased product.
    private readonly string[] validSkus = { "android.test.purchased" };

    // This is called automatically when a purchase completes.
    public void OnInAppPurchaseFinished(IInAppPurchaseResult result)
    {
        // You must Finish the result to let Google know you've handled the purchase.
        result.FinishPurchase();

        GoogleAdsMng.OutputMessage = "Purchase Succeeded! Credit user here.";
    }
    
    // This is used to check if the sku in the purchase request is valid.
    public bool IsValidPurchase(string sku)
    {
        foreach (string availableSku in validSkus)
        {
            if (sku == availableSku)
            {
                return true;
            }
        }
        return false;
    }
    
    // The Public Key is required if verifying a purchase on device.
    public string AndroidPublicKey
    {
        // Returning null gives no key for verifying purchases on the device.
        get { return null; }
    }
}
