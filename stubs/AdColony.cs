// Stands in for the AdColony ad SDK's types that src/AdColony/AdColonyBridge.cs names (declarations only).
namespace AdColony
{
    public class Options
    {
    }

    public class AppOptions : Options
    {
    }

    public class AdOptions : Options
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
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 3
    }
}
