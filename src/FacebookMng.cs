/*
 * Wraps the Facebook SDK as an SNSInterface: Initiate calls FB.Init, and OnInitComplete then marks
 * it initiated and runs the stored callback, which may be null.
 */
using UnityEngine;
using Facebook;
using System.Collections.Generic;


public class FacebookMng : SNSInterface
{
    public override void Initiate(SNSInterface.InitDelegate callback)
    {
        if (initiated)
        {
            Debug.LogWarning("Already initiated facebook");
            return;
        }
        initCallback = callback;

        FB.Init(OnInitComplete);
    }

    public void LogEvent(string category, string eventName, string label)
    {
        var eventList = new Dictionary<string,object>();
        eventList.Add(eventName, label);

        // category becomes the Facebook event name, with a single parameter eventName mapped to
        // label and no value to sum.
        FB.AppEvents.LogEvent(category, null, eventList);
    }

    void OnInitComplete()
    {
        initiated = true;

        if (initCallback != null)
        {
            initCallback();
        }
    }
}
