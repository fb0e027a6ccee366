// Stands in for the Unity engine members that the game's UI pieces use beyond gaps.md Part 1
// (the fader's canvas and image, the showroom skybox).
namespace UnityEngine
{
    public partial class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public partial class Canvas
    {
        public int sortingOrder { get; set; }
    }

    public partial class RectTransform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    }
}
