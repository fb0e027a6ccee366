// Stands in for the publisher's cross-promotion service: the server has no promotion to show, so
// the URL, game, studio, message and sprite stay empty and onUpdatedInfo is never raised.
using System;
using UnityEngine;

public class XPromo
{
    public static XPromo instance = new XPromo();

    public event Action onUpdatedInfo;

    /// <summary>
    /// Path of the promotion button under the main menu's splash.
    /// </summary>
    public string xPromoButtonName = "XPromoButton";
    public string xPromoCustomMessage;
    public string xPromoAnalyticsStr;
    public string xPromotionURL;
    public string xPromoGame;
    public string xPromoStudio;
    public Sprite xPromoSprite;
}
