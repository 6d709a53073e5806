/*
 * Sends each configured PlayMaker event when the purchase manager reports UpdatedInfo. Registering
 * also fires the events at once if the manager already has updatedInfo set, so an update from
 * before registration still triggers them.
 */
using UnityEngine;
using System; 

public class WaitCloudLoading : ObserverComponent
{
    [Serializable] public class AlertObj
    {
        public PlayMakerFSM fsm;
        public string eventName;
    }
    public AlertObj[] alertObjs;

    protected override void RegistToObserver()
    {
        SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>.Instance.RegistObserver(this, OnUpdated, PurchaseMng.Event.UpdatedInfo);
        if (SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>.Instance.updatedInfo)
            OnUpdated();
    }
    protected override void DeregistFromObserver()
    {
        // Skips deregistration when the manager instance is already null.
        if (SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>.Instance != null)
            SingletonSubjectMonoBehaviour<PurchaseMng, PurchaseMng.Event>.Instance.DeregistObserver(this, PurchaseMng.Event.UpdatedInfo);
    }

    private void OnUpdated(System.Object result = null)
    {
        if (alertObjs != null)
        {
            for (int i = 0; i < alertObjs.Length; ++i)
            {
                // Each entry needs an assigned fsm; the event name goes to it unchanged.
                alertObjs[i].fsm.SendEvent(alertObjs[i].eventName);
            }
        }
    }
}
