using UnityEngine;

/// <summary>
/// The showroom's car on display: it holds one model child for each vehicle, in vehicle index
/// order, and shows only the chosen one.
/// </summary>
public class CarSelection : MonoBehaviour
{
    public static CarSelection instance;

    private void Awake()
    {
        instance = this;
    }

    public void SetCar(int index)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == index);
        }
    }
}
