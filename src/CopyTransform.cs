using UnityEngine;

/// <summary>
/// Keeps this object on its target's position and rotation, e.g. a highlight following the
/// selected category button.
/// </summary>
public class CopyTransform : MonoBehaviour
{
    public Transform target;

    private void LateUpdate()
    {
        if (target == null)
        {
            return;
        }

        transform.position = target.position;
        transform.rotation = target.rotation;
    }
}
