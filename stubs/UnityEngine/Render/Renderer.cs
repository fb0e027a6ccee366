// Stands in for UnityEngine.Renderer, MeshRenderer and Material (render settings kept as data; nothing is drawn).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class Material : Object
    {
        public Material()
        {
        }
    }
}
