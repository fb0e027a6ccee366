// Stands in for UnityEngine.Light (a light; only its transform's direction is read).
namespace UnityEngine
{
    public partial class Light : Behaviour
    {
    }
}
