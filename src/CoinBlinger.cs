using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends coins flying across the HUD canvas to the coin counter (the Target child), one after
/// another; when the last one lands onFinishedBling is raised.
/// </summary>
public class CoinBlinger : MonoBehaviour
{
    public static CoinBlinger instance;

    public static event Action onFinishedBling;

    public RectTransform canvasRect;

    private const int MAX_COINS = 10;
    private const float COIN_INTERVAL = 0.05f;
    private const float FLIGHT_TIME = 0.6f;

    private class Coin
    {
        public GameObject coinObject;
        public Vector3 from;
        // Negative until the coin sets off.
        public float time;
    }

    private GameObject coinTemplate;
    private Transform target;
    private List<Coin> coins = new List<Coin>();

    private void Awake()
    {
        instance = this;

        canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        coinTemplate = transform.Find("Coin").gameObject;
        coinTemplate.SetActive(false);
        target = transform.Find("Target");
    }

    /// <summary>
    /// Position is in canvasRect's local space. One coin flies per unit of the amount, up to ten.
    /// </summary>
    public void SpawnBling(Vector3 position, int amount)
    {
        int count = Mathf.Clamp(amount, 1, MAX_COINS);
        for (int i = 0; i < count; i++)
        {
            Coin coin = new Coin();
            coin.coinObject = Instantiate(coinTemplate);
            coin.coinObject.transform.SetParent(canvasRect, false);
            coin.coinObject.transform.localPosition = position;
            coin.from = position;
            coin.time = -i * COIN_INTERVAL;
            coins.Add(coin);
        }
    }

    private void Update()
    {
        if (coins.Count == 0)
        {
            return;
        }

        Vector3 to = canvasRect.InverseTransformPoint(target.position);
        for (int i = coins.Count - 1; i >= 0; i--)
        {
            Coin coin = coins[i];
            // Unscaled time, since the game's time scale may still be slowed after the crash.
            coin.time += Time.unscaledDeltaTime;
            if (coin.time < 0f)
            {
                continue;
            }

            if (coin.time >= FLIGHT_TIME)
            {
                Destroy(coin.coinObject);
                coins.RemoveAt(i);
                continue;
            }

            coin.coinObject.SetActive(true);
            coin.coinObject.transform.localPosition = Vector3.Lerp(coin.from, to, coin.time / FLIGHT_TIME);
        }

        if (coins.Count == 0 && onFinishedBling != null)
        {
            onFinishedBling();
        }
    }
}
