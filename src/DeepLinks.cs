/*
 * Reads the URL that launched or resumed the Android activity and skips an intent it has already
 * handled. It dispatches URLs whose scheme matches deeplinkProtocol to the handler registered
 * under the URL's host. ResumeApplication re-arms the check, and DoDeepPendingDeeplinks runs it at
 * most once per arming.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using android.app;
using android.os;


public class DeepLinks
{
    /// <summary>
    /// Compared against Uri.Scheme, which is lower-case; while this is null, no URL matches.
    /// </summary>
    public static string deeplinkProtocol = null;
    static float lastDeeplinkTimestamp = -1.0f;
    static bool bWaitingToCheckForDeeplinks = true;
    static Dictionary<string, Action<string, Dictionary<string, object>>> registeredDeeplinkTypes = new Dictionary<string, Action<string, Dictionary<string, object>>>();
    public static void ResumeApplication()
    {
        bWaitingToCheckForDeeplinks = true;
    }

    public static void DoDeepPendingDeeplinks()
    {
        if (!bWaitingToCheckForDeeplinks)
        {
            return;
        }

        bWaitingToCheckForDeeplinks = false;

        string url = string.Empty;
        AndroidJavaObject intent = Activity.current.getIntent();
        url = intent.Call<string>("getDataString");
        // Putting any extra makes the intent hold an extras bundle, so getExtras has one to wrap
        // even when the launch intent carried none.
        AndroidJavaObject dummyValue = intent.Call<AndroidJavaObject>("putExtra", "DUMMY_VALUE", string.Empty);
        android.os.Bundle extras = new android.os.Bundle(intent.Call<AndroidJavaObject>("getExtras"));

        // The timestamp is written onto the intent itself. A link handled at Time.time 12.5 stamps
        // 12.5, and when the same intent comes back, 12.5 <= 12.5 ends the call. A fresh intent
        // has no key and passes.
        if (extras.containsKey("KEY_TIMESTAMP"))
        {
            float oldTimestamp = extras.getFloat("KEY_TIMESTAMP");
            if (oldTimestamp <= lastDeeplinkTimestamp)
            {
                return; // When we resume the application after backgrounding it, Unity throws this method at us. We don't want to process a deeplink twice so we use this method to detect a duplicate.
            }
        }
        lastDeeplinkTimestamp = Time.time;
        intent.Call<AndroidJavaObject>("putExtra", "KEY_TIMESTAMP", lastDeeplinkTimestamp);

        if (string.IsNullOrEmpty (url))
        {
            return;
        }

        try
        {
            System.Uri dest = new System.Uri(url);

            if (dest.Scheme != deeplinkProtocol)
            {
                return;
            }


            // Query keeps its leading '?', hence Substring(1); a query that splits into an odd
            // number of parts yields null arguments.
            Dictionary<string, object> queryArguments = string.IsNullOrEmpty(dest.Query) ? null : GetQueryArguments(dest.Query.Substring(1));

            ExecuteDeeplink(dest.Host, dest.AbsolutePath.Substring(1), queryArguments);
        }
        catch (UriFormatException e)
        {
        }
    }

    static Dictionary<string, object> GetQueryArguments (string query)
    {
        Dictionary<string, object> ret = new Dictionary<string, object>();

        char[] delimiters = { '=', '&', ';'};
        // '=', '&' and ';' split alike, so "a=1&b=2" gives four parts taken as pairs; an odd count
        // returns null, and a repeated key keeps its last value.
        string []pairs = query.Split(delimiters);
        if (pairs.Length % 2 != 0)
        {
            return null;
        }

        for (int i = 0; i < pairs.Length; i+=2)
        {
            ret[pairs[i]] = pairs[i+1];
        }
        return ret;
    }

    public static void ExecuteDeeplink(string command, string pathname = "", Dictionary<string, object> queryArguments = null)
    {
        if (!registeredDeeplinkTypes.ContainsKey(command))
        {
            return;
        }

        registeredDeeplinkTypes[command](pathname, queryArguments);
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException when the command is already registered.
    /// </summary>
    public static void RegisterDeeplinkHandler(string command, Action<string, Dictionary<string, object>> handler) {
        registeredDeeplinkTypes.Add(command, handler);
    }
}
