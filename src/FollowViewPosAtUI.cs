/*
 * Each frame, moves this object to the HUD position computed from the target's transform, both
 * cameras and the uiAddPos offset.
 */
using UnityEngine;


public class FollowViewPosAtUI : MonoBehaviour
{

    public Camera mainCamera;
    public Camera uiCamera;
    public GameObject targetObject;
    public Vector3 uiAddPos = Vector3.zero;

    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
        this.transform.position = Assets.Scripts.Util.FMUtil.GetUIHudPosition(targetObject.transform, mainCamera, uiCamera, uiAddPos);
    }
}
