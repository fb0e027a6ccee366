/*
 * Declares the option enums and two service interfaces for the AdColony ad SDK and a
 * publisher-services layer. Ad code is driven through IAds and the publisher-services side through
 * IPubServices; no implementation of either appears here. Calls pass the enums as plain values;
 * PubServicesNotificationType is a bit-flag set.
 */
using System.Collections;
using System.Collections.Generic;

namespace AdColony
{
    #region Enum's
    /// <summary>
    /// The members take the values 0, 1 and 2 in declaration order, so AdColonyOrientationAll is 2
    /// and not a combination of the other two.
    /// </summary>
    public enum AdOrientationType
    {
        AdColonyOrientationPortrait,
        AdColonyOrientationLandscape,
        AdColonyOrientationAll
    }

    public enum AdZoneType
    {
        AdColonyZoneTypeInterstitial,
        AdColonyZoneTypeBanner,
        AdColonyZoneTypeNative
    }

    public enum AdsIAPEngagementType
    {
        AdColonyIAPEngagementEndCard,
        AdColonyIAPEngagementOverlay
    }

    /// <summary>
    /// Unknown is 0, so a default or zeroed field of this type reads as Unknown.
    /// </summary>
    public enum AdMetadataGenderType
    {
        Unknown,
        Male,
        Female
    }

    public enum AdMetadataMaritalStatusType
    {
        Unknown,
        Single,
        Married
    }

    /// <summary>
    /// The values rise from Unknown (0) to GraduateDegree (7) in declaration order, so comparing
    /// two levels with &lt; or &gt;= follows this ordering.
    /// </summary>
    public enum AdMetadataEducationLevelType
    {
        Unknown,
        GradeSchool,
        SomeHighSchool,
        HighSchool,
        SomeCollege,
        AssociateDegree,
        BachelorDegree,
        GraduateDegree
    }
    #endregion

    /// <summary>
    /// Ads interface.
    /// </summary>
    public interface IAds
    {
        /// <summary>
        /// Because zoneIds is a params array, a call may list any number of zones, including none,
        /// after the options.
        /// </summary>
        void Configure(string appId, AppOptions options, params string[] zoneIds);

        string GetSDKVersion();

        void RequestInterstitialAd(string zoneId, AdOptions adOptions);

        Zone GetZone(string zoneId);

        string GetUserID();

        void SetAppOptions(AppOptions options);

        AppOptions GetAppOptions();

        void SendCustomMessage(string type, string content);

        void LogInAppPurchase(string transactionId, string productId, int purchasePriceMicro, string currencyCode);

        /// <summary>
        /// Shows the ad.
        /// </summary>
        /// <param name="ad">The ad.</param>
        void ShowAd(InterstitialAd ad);

        /// <summary>
        /// Cancels the ad.
        /// </summary>
        /// <param name="ad">The ad.</param>
        void CancelAd(InterstitialAd ad);

        /// <summary>
        /// Destroies the ad.
        /// </summary>
        /// <param name="id">ID of AdView to be destroied.</param>
        void DestroyAd(string id);
    }

    /// <summary>
    /// Most members are queries or single actions; the stat members return a bool from SetStat and
    /// IncrementStat to report whether the change was taken.
    /// </summary>
    public interface IPubServices
    {
        void Configure(Hashtable initParams);

        /// <summary>
        /// PubServicesNotificationType is a [Flags] enum, so Toast | Modal (1 | 2 = 3) asks for
        /// both kinds, and None (0) asks for neither.
        /// </summary>
        void SetNotificationsAllowed(PubServicesNotificationType value);

        bool IsServiceAvailable();

        void ShowOverlay();

        void CloseOverlay();

        bool IsOverlayVisible();

        Hashtable GetExperiments();

        PubServicesVIPInformation GetVIPInformation();

        void PurchaseProductGoogle(string googleReceiptJson, string googleSignature, string purchaseLocale, long purchasePriceMicro, int inGameCurrencyQuantityForProduct);

        Dictionary<string, long> GetStats();

        long GetStat(string name);

        bool SetStat(string name, long value);

        bool IncrementStat(string name, long value);

        void RefreshStats();

        void MarkStartRound();

        void MarkEndRound();

        void RegisterForPushNotifications(PubServicesPushNotificationType type);

        void UnregisterForPushNotifications();

        void SetUnityInitialized();
    }

    /// <summary>
    /// Notification type to show when a reward has been granted.
    /// </summary>
    [System.Flags]
    public enum PubServicesNotificationType
    {
        /// <summary>
        /// No notification.
        /// </summary>
        None,
        /// <summary>
        /// An iOS 6-style UIAlert.
        /// </summary>
        Toast = 1,
        /// <summary>
        /// A standard UIViewController presentViewController:modal
        /// </summary>
        Modal = 2,
    };
}
