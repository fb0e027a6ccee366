using UnityEngine;

/// <summary>
/// The showroom window for special vehicles: it shows the icon of the selected vehicle's special
/// ability, one child for each ability named after its Vehicle.Ability value.
/// </summary>
public class SpecialWindow : MonoBehaviour
{
    public static Vehicle.Ability selectedAbility = Vehicle.Ability.None;

    private static readonly Vehicle.Ability[] abilities = new Vehicle.Ability[]
    {
        Vehicle.Ability.Missiles,
        Vehicle.Ability.Shield,
        Vehicle.Ability.Armor,
        Vehicle.Ability.LMG,
        Vehicle.Ability.Hourglass
    };

    private GameObject[] abilityIcons;

    private void Awake()
    {
        abilityIcons = new GameObject[abilities.Length];
        for (int i = 0; i < abilities.Length; i++)
        {
            abilityIcons[i] = transform.Find(abilities[i].ToString()).gameObject;
        }
    }

    private void Update()
    {
        // Read every frame: the screen sets the ability just after it activates this window.
        for (int i = 0; i < abilities.Length; i++)
        {
            abilityIcons[i].SetActive(abilities[i] == selectedAbility);
        }
    }
}
