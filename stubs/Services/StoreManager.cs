// Stands in for the app store (in-app purchases): it answers unpaid. No product is for sale unless a
// test puts one up with PutUpForSale; every payment request ends in Failed; nothing is deferred.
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

    static readonly Dictionary<string, StoreProduct> productsForSale = new Dictionary<string, StoreProduct>();

    static StoreManager()
    {
        Host.onReset += () => productsForSale.Clear();
    }

    /// <summary>
    /// For tests: the store lists this product at this price until the next Host.Reset.
    /// </summary>
    public static void PutUpForSale(string productIdentifier, string price)
    {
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
