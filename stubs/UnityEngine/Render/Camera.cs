// Stands in for UnityEngine.Camera (a perspective camera; nothing is rendered).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        static readonly List<Camera> enabledCameras = new List<Camera>();

        public float fieldOfView { get; set; } = 60f;

        // The first enabled camera (Unity takes the first one tagged MainCamera).
        public static Camera main
        {
            get
            {
                enabledCameras.RemoveAll(c => c == null);
                return enabledCameras.Count > 0 ? enabledCameras[0] : null;
            }
        }

        void OnEnable()
        {
            enabledCameras.Add(this);
        }

        void OnDisable()
        {
            enabledCameras.Remove(this);
        }

        // A ray from the camera through a screen point in pixels (origin bottom left).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 dir = new Vector3((2f * pos.x / Screen.width - 1f) * tan * aspect, (2f * pos.y / Screen.height - 1f) * tan, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }
}
