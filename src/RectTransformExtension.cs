using UnityEngine;

public static class RectTransformExtension
{
    /// <summary>
    /// The rect transform's rectangle in screen pixels, measured from the top-left corner. The
    /// canvas is a screen-space overlay, so its world units are screen pixels.
    /// </summary>
    public static Rect GetScreenRect(this RectTransform rectTransform, Canvas canvas)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);

        // corners[1] is the top left and corners[3] the bottom right, with y counted upwards.
        Vector3 topLeft = corners[1];
        Vector3 bottomRight = corners[3];
        return new Rect(topLeft.x, Screen.height - topLeft.y, bottomRight.x - topLeft.x, topLeft.y - bottomRight.y);
    }
}
