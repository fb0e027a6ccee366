using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A category button's background colours: BGHighlightedColor while the button is selected
/// with a gamepad, BGColor otherwise, shown on the button's image.
/// </summary>
public class SelectionCategoryContainer : MonoBehaviour
{
    public Color BGColor = Color.white;
    public Color BGHighlightedColor = Color.white;

    private Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    private void Update()
    {
        bool highlighted = Gamepad.UsingGamepad() && Gamepad.GetCurrentlySelected() == gameObject;
        image.color = highlighted ? BGHighlightedColor : BGColor;
    }
}
