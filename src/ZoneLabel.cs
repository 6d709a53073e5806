/*
 * Rewrites a label each time the ball manager reports a zone change. The label shows the linked
 * UITextGlobalLabel's text for the current language, followed by a space and the zone number.
 */
using UnityEngine;

public class ZoneLabel : ObserverComponent
{
    public UILabel label;
    public UITextGlobalLabel globalLabel;

    protected override void RegistToObserver()
    {
        SingletonSubjectMonoBehaviour<BallMng_valdero, BallMng_valdero.Event>.Instance.RegistObserver(
            this, OnChanged, BallMng_valdero.Event.ChangedZone);
    }
    protected override void DeregistFromObserver()
    {
        if (SingletonSubjectMonoBehaviour<BallMng_valdero, BallMng_valdero.Event>.Instance != null)
            SingletonSubjectMonoBehaviour<BallMng_valdero, BallMng_valdero.Event>.Instance.DeregistObserver(
                this, BallMng_valdero.Event.ChangedZone);
    }

    private void OnChanged(System.Object result = null)
    {
        // The notification payload must be a boxed int; unboxing any other type throws.
        int currentZone = (int)result;
        string strZoneDesc = string.Empty;
        if (DataTableManager.Instance != null)
        {
            // Only these two languages set text; any other language leaves the string empty and
            // clears the label.
            switch (DefineCurlliard.Define.m_language)
            {
                case DefineCurlliard.Langauge.ENGLISH:
                    // The prefix comes from the same text_id as globalLabel, so both show the same
                    // table entry.
                    strZoneDesc = string.Format("{0} {1}", DataTableManager.Instance.GetUITextInfo(globalLabel.text_id.ToString()).m_Text_ENG, currentZone);
                    break;
                case DefineCurlliard.Langauge.KOREA:
                    strZoneDesc = string.Format("{0} {1}", DataTableManager.Instance.GetUITextInfo(globalLabel.text_id.ToString()).m_Text, currentZone);
                    break;
            }
            
        }
        else
        {
            // Without the table, zone 3 shows "Round 3".
            strZoneDesc = string.Format("{0} {1}", "Round", currentZone);
        }
        label.text = strZoneDesc;
    }

    /// <summary>
    /// Drops the ChangedZone registration so later zone changes no longer update the label.
    /// </summary>
    private void OnGameOver(System.Object result = null)
    {
        DeregistFromObserver();
    }
}
