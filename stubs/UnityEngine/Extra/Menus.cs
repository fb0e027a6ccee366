// Stands in for the Unity engine members that the game's menu pieces use beyond gaps.md Part 1
// (the screen rectangle of a rect transform).
namespace UnityEngine
{
    public partial class RectTransform
    {
        /// <summary>
        /// The four corners in world space: bottom left, top left, top right, bottom right. The
        /// stand-in keeps the pivot at the centre of a rectangle of sizeDelta.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            float x = sizeDelta.x * 0.5f;
            float y = sizeDelta.y * 0.5f;
            fourCornersArray[0] = TransformPoint(new Vector3(-x, -y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(-x, y, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(x, y, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(x, -y, 0f));
        }
    }
}
