/*
 * Slides the object once along its world forward direction by frontMoveValue over
 * frontMoveSpendTime seconds. The move starts from the world position the object has at Start and
 * is eased with EasingCurveCalc.easeInCubic.
 */
using UnityEngine;

public class LocalPositionFrontMove : MonoBehaviour
{
    public float frontMoveValue = 0;
    public float frontMoveSpendTime = 0.5f;

    private float currentPlayTime = 0;
    private Vector3 targetPosition;

    private Vector3 startPosition;

	void Awake()
    {
    }

    void Start()
    {
        startPosition = gameObject.transform.position;
        targetPosition = startPosition + gameObject.transform.forward.normalized * frontMoveValue;
    }

    void Update()
    {
        // Once the elapsed time passes frontMoveSpendTime, the object stays where the last step
        // left it.
        if (currentPlayTime > frontMoveSpendTime) { return; }

        transform.position = Vector3.Lerp(startPosition, targetPosition, EasingCurveCalc.easeInCubic(0, frontMoveSpendTime, currentPlayTime / frontMoveSpendTime));
        currentPlayTime += Time.deltaTime;
    }
}
