using UnityEngine;

/// <summary>
/// Follows the player's vehicle from behind, or from the cockpit; after a crash it follows the
/// rider from behind. The cockpit view is kept in PlayerPrefs "CockpitView" (1 = cockpit).
/// </summary>
public class CameraManager : MonoBehaviour
{
    public static CameraManager instance;

    public Vector3 chaseOffset = new Vector3(0f, 3f, -7f);
    public float chasePitch = 15f;
    public Vector3 cockpitOffset = new Vector3(0f, 1.4f, 0.3f);

    bool cockpitView;

    void Awake()
    {
        instance = this;
        cockpitView = PlayerPrefs.GetInt("CockpitView", 0) == 1;
    }

    /// <summary>
    /// Switches between the cockpit and the chase view; true when the cockpit view is on.
    /// </summary>
    public bool ToggleView()
    {
        cockpitView = !cockpitView;
        PlayerPrefs.SetInt("CockpitView", cockpitView ? 1 : 0);
        return cockpitView;
    }

    void LateUpdate()
    {
        Vehicle vehicle = GameManager.instance.playerVehicle;
        Transform target = vehicle.transform;
        if (cockpitView && !vehicle.crashed)
        {
            transform.position = target.position + target.rotation * cockpitOffset;
            transform.rotation = target.rotation;
        }
        else
        {
            Vector3 focus = vehicle.crashed ? vehicle.myDriver.pelvis.transform.position : target.position;
            transform.position = focus + chaseOffset;
            transform.rotation = Quaternion.Euler(chasePitch, 0f, 0f);
        }
    }
}
