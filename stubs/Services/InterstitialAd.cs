// Stands in for the ad SDK's full-screen interstitial ads: none is ever open.
public static class InterstitialAd
{
    public static bool IsClosed()
    {
        return true;
    }
}
