// Stands in for UnityEngine.Canvas (the root of a UI; nothing is drawn).
namespace UnityEngine
{
    public partial class Canvas : Behaviour
    {
    }
}
