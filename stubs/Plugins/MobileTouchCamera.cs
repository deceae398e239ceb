// Stand-in for BitBender Games' "Mobile Touch Camera" asset (BitBenderGames.MobileTouchCamera,
// TouchInputController). There are no touch gestures: the camera (this object's transform) moves
// by cameraScrollVelocity and stays within BoundaryMin/BoundaryMax; zoom limits are kept as set.
using UnityEngine;

namespace BitBenderGames
{
    public class MobileTouchCamera : MonoBehaviour
    {
        public float CamZoomMin { get; set; }
        public float CamZoomMax { get; set; }
        public Vector2 BoundaryMin { get; set; } = new Vector2(-10f, -10f);
        public Vector2 BoundaryMax { get; set; } = new Vector2(10f, 10f);

        // The velocity of the finger's scroll: the camera moves the other way, as content dragged
        // up brings the camera down. InGameManager sets (0, 20, 0) to follow the deepening floor.
        public Vector3 cameraScrollVelocity;

        void Update()
        {
            transform.position = transform.position - cameraScrollVelocity * Time.deltaTime;
            ResetCameraBoundaries();
        }

        // Applies the current boundaries to the camera at once.
        public void ResetCameraBoundaries()
        {
            Vector3 pos = transform.position;
            pos.x = Mathf.Clamp(pos.x, BoundaryMin.x, BoundaryMax.x);
            pos.y = Mathf.Clamp(pos.y, BoundaryMin.y, BoundaryMax.y);
            transform.position = pos;
        }
    }

    public class TouchInputController : MonoBehaviour
    {
    }
}
