/*
 * Steers the camera toward a target once per physics step, using one mode chosen by flag priority:
 * a timed static move, a zoom toward zoomTarget, rotate-only tracking, a damped slow follow, or a
 * fixed offset. After the mode runs, a shake pass jitters the camera while currentShakeTime stays
 * positive. ShakeCamera starts that countdown. ResetCamera clears the mode flags and their timers,
 * which puts the camera back in rotate-only tracking.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    public Transform target;
    public Vector3 viewDist;
    public bool isZoomView;
    public bool isSlowFollow;
    public bool isStaticMove;
    public Transform zoomTarget;

    public float positionDamping = 3.0f;
    public float rotationDamping = 100.0f;
    public float zoomTime = 1.0f;

    private float currentZoomTime = 0;
    private float currentStaticMoveTime = 0;
    private float currentShakeTime = 0;

    public void ResetCamera()
    {
        // The shake countdown is not reset here, so a shake that is running carries on after a
        // reset.
        currentStaticMoveTime = currentZoomTime = 0.0f;
        isSlowFollow = isZoomView = isStaticMove = false;
    }

    void FixedUpdate()
    {
        if (null == target) { return; }

        if (isStaticMove)
        {
            // Lerp clamps its factor, so the offset grows from zero to (-1, 1, 1.5) over the first
            // 1.5 seconds and then holds.
            Vector3 adjustVector = Vector3.Lerp(Vector3.zero, new Vector3(-1, 1, 1.5f), currentStaticMoveTime / 1.5f);
            transform.position = Vector3.Lerp(transform.position, target.transform.position + adjustVector, Time.deltaTime * 8);
            transform.LookAt(target.transform);

            currentStaticMoveTime += Time.deltaTime;
        }
        else if (isZoomView)
        {
            if (null == zoomTarget) { return; }

            // 줌화면으로 변경하려고~~
            float adjustZoomValue = EasingCurveCalc.easeInQuad(0, 1, currentZoomTime/ zoomTime);
            // Moves toward a point 2 units behind zoomTarget along its own forward axis, by the
            // eased fraction of zoomTime that has passed.
            transform.position = Vector3.Lerp(transform.position, zoomTarget.TransformPoint(0, 0, -2), adjustZoomValue);

            currentZoomTime += Time.deltaTime;

            Quaternion adjustRotation = Quaternion.LookRotation(zoomTarget.position - transform.position, target.up);
            // Starts each step from zoomTarget's rotation. With a 0.02 s step and damping 100 the
            // factor is 2, which Slerp clamps to 1, so the camera fully faces zoomTarget.
            transform.rotation = Quaternion.Slerp(zoomTarget.rotation, adjustRotation, Time.deltaTime * rotationDamping);
        }
        else if (!isStaticMove && !isSlowFollow)
        {
            // isStaticMove is already false here, so this branch runs whenever slow follow is off.
            // It turns the camera toward the target without moving it.
            Quaternion adjustRotation = Quaternion.LookRotation(target.position - transform.position, target.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, adjustRotation, Time.deltaTime * rotationDamping);
        }
        else if (isSlowFollow && null == zoomTarget)
        {
            // Reached only when isSlowFollow is set and no zoomTarget is assigned.
            Quaternion adjustRotation = Quaternion.LookRotation(target.position - transform.position, target.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, adjustRotation, Time.deltaTime * rotationDamping);

            // Subtracting (0, 0, -2) puts the goal 2 units past the target on world Z. The camera
            // closes in by a Lerp factor of Time.deltaTime * positionDamping each step.
            Vector3 p = target.transform.position - new Vector3(0, 0, -2);
            transform.position = Vector3.Lerp(transform.position, p, Time.deltaTime * positionDamping);
        }
        else
        {
            // Only slow follow with a zoomTarget set reaches this branch: the camera snaps to the
            // target plus viewDist.
            transform.position = target.position + viewDist;
            transform.LookAt(target, target.up);
        }

        if(currentShakeTime > 0.0f)
        {
            currentShakeTime -= Time.deltaTime;

            // Each axis gets up to 0.1 units of random offset. The offset is added to the position
            // and to the look point.
            Vector3 objectRandomXZPos = new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));

            transform.localPosition += objectRandomXZPos;
            transform.LookAt(target.transform.position + objectRandomXZPos);
        }
    }

    public void ShakeCamera(float shakeTime)
    {
        currentShakeTime = shakeTime;
    }
}
