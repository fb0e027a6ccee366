// Stands in for UnityEngine.RenderSettings (the ambient light colours and the skybox, kept as data).
namespace UnityEngine
{
    public class RenderSettings : Object
    {
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
        public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
        public static Material skybox { get; set; }
    }
}
