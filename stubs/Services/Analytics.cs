// Stands in for the publisher's analytics service: each call writes its event to the host log.
using System;
using UnityEngine;

public static class Analytics
{
    static void Log(string line)
    {
        Host.WriteLog("Analytics: " + line);
    }

    public static void LogException(Exception ex, bool a)
    {
        Log("Exception " + ex.GetType().Name + ": " + ex.Message);
    }

    public static void CoinsForProductEvent(string action, string productId)
    {
        Log("CoinsForProduct " + action + " " + productId);
    }

    public static void VehicleSelected(int vehicle)
    {
        Log("VehicleSelected " + vehicle);
    }

    public static void FreeTrial(int vehicle, bool a, bool b)
    {
        Log("FreeTrial " + vehicle + " " + a + " " + b);
    }

    public static void xPromoResponded(bool accepted, string analyticsStr)
    {
        Log("xPromoResponded " + accepted + " " + analyticsStr);
    }

    public static void GameOverBanner(string banner, bool accepted)
    {
        Log("GameOverBanner " + banner + " " + accepted);
    }

    public static void GameReplay()
    {
        Log("GameReplay");
    }

    public static void GameOver(float distance, bool challenging)
    {
        Log("GameOver " + distance.ToString("F0", System.Globalization.CultureInfo.InvariantCulture) + " " + challenging);
    }
}
