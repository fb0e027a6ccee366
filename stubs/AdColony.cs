// Stands in for the AdColony ad SDK's types that src/AdColony/AdColonyBridge.cs names (declarations only).
namespace AdColony
{
    public class AppOptions
    {
    }

    public class AdOptions
    {
    }

    public class Zone
    {
    }

    public class InterstitialAd
    {
    }

    public class PubServicesVIPInformation
    {
    }

    [System.Flags]
    public enum PubServicesPushNotificationType
    {
    }
}
