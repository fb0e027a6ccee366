// Stands in for the app store (in-app purchases): it lists the game's vehicles and costumes from the
// small catalogue below, and answers unpaid: every payment request ends in Failed; nothing is deferred.
// Only a test's own call (PutUpForSale) changes what it lists.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class StoreManager
{
    public enum SKPaymentTransactionState
    {
        Purchasing,
        Purchased,
        Failed,
        Deferred,
        Canceled,
        Initiated
    }

    public class StoreProduct
    {
        public string price;
    }

    public static event Action<string, SKPaymentTransactionState> TransactionUpdateEvent;

    // The catalogue: each vehicle and costume id of Resources/VehicleSet.json and CostumeSet.json, and its price.
    static readonly string[,] catalogue =
    {
        { "sedan", "$0.99" }, { "hatchback", "$0.99" }, { "pickup", "$0.99" }, { "scooter", "$0.99" },
        { "sportscar", "$1.99" }, { "limo", "$2.99" }, { "tank", "$1.99" }, { "icecream", "$1.99" },
        { "rider", "$0.99" }, { "racer", "$0.99" }, { "astronaut", "$1.99" }, { "pilot", "$0.99" },
        { "chicken", "$0.99" }, { "popstar", "$0.99" }, { "firefighter", "$0.99" }, { "witch", "$0.99" },
        { "santa", "$0.99" }, { "robot", "$0.99" }
    };

    static readonly Dictionary<string, StoreProduct> productsForSale = new Dictionary<string, StoreProduct>();

    static StoreManager()
    {
        Host.onReset += ListCatalogue;
        ListCatalogue();
    }

    static void ListCatalogue()
    {
        productsForSale.Clear();
        for (int i = 0; i < catalogue.GetLength(0); i++)
            PutUpForSale(catalogue[i, 0], catalogue[i, 1]);
    }

    /// <summary>
    /// For tests: the store lists this product at this price (or not at all, with a null price) until
    /// the next Host.Reset.
    /// </summary>
    public static void PutUpForSale(string productIdentifier, string price)
    {
        if (price == null)
        {
            productsForSale.Remove(productIdentifier);
            return;
        }
        StoreProduct product = new StoreProduct();
        product.price = price;
        productsForSale[productIdentifier] = product;
    }

    public static void GetStoreProducts(string[] productIdentifiers, Action<Dictionary<string, StoreProduct>> onProducts)
    {
        Dictionary<string, StoreProduct> products = new Dictionary<string, StoreProduct>();
        foreach (string id in productIdentifiers)
        {
            StoreProduct product;
            if (productsForSale.TryGetValue(id, out product))
            {
                products[id] = product;
            }
        }
        onProducts(products);
    }

    public static bool IsTransactionDeferred(string productIdentifier)
    {
        return false;
    }

    public static void RequestProductPayment(string productIdentifier)
    {
        if (TransactionUpdateEvent != null)
        {
            TransactionUpdateEvent(productIdentifier, SKPaymentTransactionState.Failed);
        }
    }

    public static void EnableAppReceiptRefresh()
    {
    }
}
