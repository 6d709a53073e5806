/*
 * Runs in-app purchases. BuyItem starts a store purchase through InAppAndroidMng, and on success
 * RequestBuyCash grants coins, consumes the purchase, calls the caller's callback and saves. Each
 * purchase is written to PlayerPrefs as an "id|receipt" entry (plus "id|token") before coins are
 * granted and removed afterwards. Start uses those stored entries to replay leftovers one by one
 * before requesting localized prices. Touch input stays locked and m_bPurchasing stays set from
 * purchase start until success or failure.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using DefineCurlliard;

public class comGetInApp : MonoBehaviour {
    public UILabel[] arLabelPrice;
    public UICamera camUI;

    /// <summary>
    /// Guards Init so the price labels are filled only once.
    /// </summary>
    private bool m_bInit = false;
    /// <summary>
    /// Blocks a second BuyItem until RequestBuyCash or RequestBuyCashFail clears it.
    /// </summary>
    private bool m_bPurchasing = false;


    UILabel labelAdTimeCount = null;
    bool bWatching = false;
    long countMillisecond = 0;
    long currentMillisecond = 0;
    
    private Define.CallbackSuccessInApp callSuccessInApp;
    private Define.CallbackFailedInApp callFailedInApp;

    /// <summary>
    /// PlayerPrefs keys for the purchase entries; the two lists mirror what is written under them.
    /// </summary>
    private string m_strKeyReceipt = "ToyRaceReceipts";
    private string m_strKeyToken = "ToyRaceTokens";
    private List<string> m_listReceipt = new List<string>();
    private List<string> m_listToken = new List<string>();
    /// <summary>
    /// Shared builder, emptied after each entry is formatted.
    /// </summary>
    private StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Setting the UI camera's mask to the Default layer stops UI widgets from receiving touches;
    /// UnlockTouchEvent restores the UI layer.
    /// </summary>
    void LockTouchEvent()
    {
        if (camUI != null)
        {
            camUI.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
    }
    void UnlockTouchEvent()
    {
        if (camUI != null)
        {
            camUI.eventReceiverMask = 1 << LayerMask.NameToLayer("UI");
        }
    }

    IEnumerator Start()
    {
        // A leftover single-purchase pair is replayed once. The keys are deleted before the
        // replay, and RequestBuyCash then stores the purchase under its own keys.
        if(PlayerPrefs.HasKey("ReceiptStorage"))
        {
            string _storageReceipt = PlayerPrefs.GetString("ReceiptStorage");
            if (PlayerPrefs.HasKey("ProductIDStorage"))
            {
                int _storageProductId = PlayerPrefs.GetInt("ProductIDStorage");

                PlayerPrefs.DeleteKey("ProductIDStorage");
                PlayerPrefs.DeleteKey("ReceiptStorage");

                if (PlayerPrefs.HasKey("PurchaseToken"))
                {
                    yield return StartCoroutine(RequestBuyCash(_storageProductId, _storageReceipt, PlayerPrefs.GetString("PurchaseToken")));
                    
                    PlayerPrefs.DeleteKey("PurchaseToken");
                }
                else
                {
                    yield return StartCoroutine(RequestBuyCash(_storageProductId, _storageReceipt));
                }
            }
        }

        m_listReceipt.Clear();
        m_listToken.Clear();

        if (PlayerPrefs.HasKey(m_strKeyToken))
        {
            // The stored arrays are copied first because every RequestBuyCash call overwrites them
            // with the in-memory lists, which start empty here. That drains the stored entries as
            // they replay.
            string[] arrReceipt = PlayerPrefsX.GetStringArray(m_strKeyReceipt);
            string[] arrToken = PlayerPrefsX.GetStringArray(m_strKeyToken);

            for (int i = 0; i < arrReceipt.Length; ++i)
            {
                string[] receiptInfo = arrReceipt[i].Split("|"[0]);
                // Tokens are matched to receipts by index, so the token array needs an entry for
                // every receipt.
                string[] tokenInfo = arrToken[i].Split("|"[0]);

                // For an entry like "5|r", Split on '|' gives id "5" at index 0 and receipt "r" at
                // index 1.
                yield return StartCoroutine(RequestBuyCash(Convert.ToInt32(receiptInfo[0]), receiptInfo[1], tokenInfo[1]));
            }
        }
        else
        {
            string[] arrReceipt = PlayerPrefsX.GetStringArray(m_strKeyReceipt);

            for (int i = 0; i < arrReceipt.Length; ++i)
            {
                string[] receiptInfo = arrReceipt[i].Split("|"[0]);

                yield return StartCoroutine(RequestBuyCash(Convert.ToInt32(receiptInfo[0]), receiptInfo[1]));
            }
        }
        

        countMillisecond = -1;

        // Localized prices are requested only after all pending purchases have been replayed.
        yield return StartCoroutine(RequestLocalizePriceInApp.Instance.CallRequestLocalizePrice());
    }

    void Init()
    {
        countMillisecond = -1;

        if (!m_bInit)
        {
            m_bInit = true;
            // Labels map to IAP table rows by index, so they are filled only when both counts
            // match. Each label takes a price cached under its product id.
            if (arLabelPrice.Length == DataTableManager.Instance.GetIAPCount())
                for (int i = 0; i < arLabelPrice.Length; ++i)
                {
                    DT_IAP_Appstore_Info iapInfo = DataTableManager.Instance.GetIAPInfo(i);
                    if(PlayerPrefs.HasKey(iapInfo.m_ProductID))
                        arLabelPrice[i].text = PlayerPrefs.GetString(iapInfo.m_ProductID);
                }
        }
    }

    public IEnumerator BuyItem(int id, Define.CallbackSuccessInApp sucess = null, Define.CallbackFailedInApp fail = null)
    {
        string productId = DataTableManager.Instance.GetIAPInfo(id.ToString()).m_ProductID;
        // The callbacks are stored even when the purchase is skipped below, and they replace those
        // of any purchase already in progress.
        callSuccessInApp = sucess;
        callFailedInApp = fail;

        if (!string.IsNullOrEmpty(productId) && !m_bPurchasing)
        {
            LockTouchEvent();
            m_bPurchasing = true;
            // Records the pending id; Start replays it only if a ReceiptStorage entry also exists.
            PlayerPrefs.SetInt("ProductIDStorage", id);
            InAppAndroidMng.Instance.BuyProduct(productId, id, new InAppAndroidMng.CallSuccessBuyProduct(RequestBuyCash), new InAppAndroidMng.CallFailBuyProduct(RequestBuyCashFail));
        }

        // Returns after one frame; the result arrives later through the success or failure
        // callback.
        yield return null;
    }
    /// <summary>
    /// Calls the caller's failure callback, then releases the touch lock and the purchase guard.
    /// </summary>
    void RequestBuyCashFail()
    {
        if (callFailedInApp != null)
        {
            callFailedInApp();
        }

        UnlockTouchEvent();
        m_bPurchasing = false;
    }

    IEnumerator RequestBuyCash(int id, string receipt, string token = null)
    {
        // The purchase is written to PlayerPrefs before coins are granted, so an interruption
        // leaves it for Start to replay.
        sb.AppendFormat("{0}|{1}", id.ToString(), receipt);
        m_listReceipt.Add(sb.ToString());
        PlayerPrefsX.SetStringArray(m_strKeyReceipt, m_listReceipt.ToArray());
        sb.Remove(0, sb.Length);

        if (token != null)
        {
            sb.AppendFormat("{0}|{1}", id.ToString(), token);
            m_listToken.Add(sb.ToString());
            PlayerPrefsX.SetStringArray(m_strKeyToken, m_listToken.ToArray());
            sb.Remove(0, sb.Length);
        }

        // Id 30000 skips the coin grant and the consume call, but still runs the callback and
        // removes its stored entry.
        if (id == 30000)
        {
        }
        else
        {
            // 충전
            Define.m_coins += DataTableManager.Instance.GetIAPInfo(id.ToString()).m_ItemValue;
            PlayerPrefs.SetInt("Coin", Define.m_coins);
            // Coins are written to both stores; only CustomUtils.PlayerPrefs is flushed below.
            CustomUtils.PlayerPrefs.SetInt("Coin", Define.m_coins);
            InAppAndroidMng.Instance.ConsumePurchase(id);
        }

        if (callSuccessInApp != null)
        {
            callSuccessInApp(id);
        }

        CustomUtils.PlayerPrefs.Flush();

        // Removing the last element drops the entry this call appended, since nothing between the
        // append and here yields.
        m_listReceipt.RemoveAt(m_listReceipt.Count - 1);
        PlayerPrefsX.SetStringArray(m_strKeyReceipt, m_listReceipt.ToArray());

        if (token != null)
        {
            m_listToken.RemoveAt(m_listToken.Count - 1);
            PlayerPrefsX.SetStringArray(m_strKeyToken, m_listToken.ToArray());
        }

        // Ends the purchase state, letting the next BuyItem proceed.
        UnlockTouchEvent();
        m_bPurchasing = false;
        yield return null;
    }
}
