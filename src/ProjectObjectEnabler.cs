/*
 * Activates every object in bikesObjects once, when the component starts.
 */
using UnityEngine;

public class ProjectObjectEnabler : MonoBehaviour
{
    public GameObject[] bikesObjects, brakesObjects;

    void Start()
    {
        for(int i = 0; i < bikesObjects.Length; i++)
        {
            bikesObjects[i].SetActive(true);
        }
    }
}
