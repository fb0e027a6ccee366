/// <summary>
/// An image drawn from a signed-distance-field sprite, so it stays sharp at any size.
/// </summary>
public class SdfImage : UnityEngine.UI.Image
{
}
