using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The purchase packs: finds the pack that bundles an item and opens a pack's contents screen
/// (its sibling "PackContentsScreen"). Packs come from PurchasePacks' cache.
/// </summary>
public class AllPacksScreen : MonoBehaviour
{
    /// <summary>
    /// Raised with the pack ID of a "pack" deep link, e.g. failyrider://pack/{packID}.
    /// </summary>
    public static event Action<string> onPackDeeplink;

    private bool packsLoaded = false;

    static AllPacksScreen()
    {
        DeepLinks.RegisterDeeplinkHandler("pack", (path, args) =>
        {
            if (onPackDeeplink != null)
            {
                onPackDeeplink(path);
            }
        });
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Back from the background, a link that opened the app may be waiting. Every scene has
        // this screen, so the main menu acts on a link that came while a showroom was open.
        if (!pauseStatus)
            DeepLinks.ResumeApplication();
    }

    /// <summary>
    /// Gives the ID of a pack, valid now, that bundles the product, or null when there is none.
    /// </summary>
    public string GetPackID(string productId)
    {
        LoadPacks();
        PurchasePacks.Pack[] packs = PurchasePacks.GetPacksFromBundledItemProductID(productId);
        if (packs == null)
        {
            return null;
        }

        foreach (PurchasePacks.Pack pack in packs)
        {
            if (pack.isValid())
            {
                return pack.productID;
            }
        }
        return null;
    }

    public string GetPackName(string packID)
    {
        LoadPacks();
        return PurchasePacks.GetPackFromPackProductID(packID).title;
    }

    /// <summary>
    /// Shows the pack's contents. The screens showing beside it are handed to the contents screen,
    /// which shows them again when it closes (their callers hide them after this call).
    /// </summary>
    public void GoToPack(string packID)
    {
        LoadPacks();
        PurchasePacks.Pack pack = PurchasePacks.GetPackFromPackProductID(packID);
        // A deep link can name a pack that is not (or no longer) here.
        if (pack == null)
        {
            return;
        }

        PackContentsScreen packContentsScreen = transform.parent.Find("PackContentsScreen").GetComponent<PackContentsScreen>();

        List<GameObject> shownScreens = new List<GameObject>();
        Transform parent = transform.parent;
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject sibling = parent.GetChild(i).gameObject;
            if (sibling.activeSelf && sibling != gameObject && sibling != packContentsScreen.gameObject)
            {
                shownScreens.Add(sibling);
            }
        }

        packContentsScreen.Show(pack, shownScreens.ToArray());
    }

    /// <summary>
    /// Reads the cached packs once for each screen, since the screen may never be activated.
    /// </summary>
    private void LoadPacks()
    {
        if (!packsLoaded)
        {
            PurchasePacks.LoadAllFromCache();
            packsLoaded = true;
        }
    }
}
