/*
 * Each time it is enabled, activates one randomly chosen object and hides the rest; the random
 * sequence is seeded from WorldBuilder.rngSeed, so it repeats for the same seed.
 */
using UnityEngine;
using System;

public class RandomObjectOnEnable : MonoBehaviour
{
    public GameObject[] objects;

    System.Random rng;

    void Awake()
    {
        rng = new System.Random(WorldBuilder.rngSeed);
    }

    void OnEnable()
    {
        int chosen = rng.Next(objects.Length);

        for (int j = 0; j < objects.Length; j++)
        {
            objects[j].SetActive(j == chosen);
        }
    }
}
