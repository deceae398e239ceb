// Stand-in for the maker's analytics SDK (ExtraSDKManager): each event is one Debug.Log line.
using UnityEngine;

public class ExtraSDKManager : SA.Common.Pattern.Singleton<ExtraSDKManager>
{
    // Nothing to start.
    public void Initialize()
    {
    }

    public void LogEvent(string eventName, string category, BuyType buyType, string value)
    {
        Debug.Log("Analytics: " + eventName + " " + category + " " + buyType + " " + value);
    }
}
