/*
 * Keeps the event ground label over the last floor and shows the ground model for that floor's
 * event type. Start takes both cameras from InGameManager, and Update uses them each frame to
 * place the label 0.9 units above this object.
 */
using UnityEngine;
using Assets.Scripts.Util;

public class LastFloorController : MonoBehaviour {
	public GameObject eventGroundUI;
	
	private Vector3 lastFloorUIAddPos = new Vector3(0.0f, 0.9f, 0.0f);

	private Camera mainCamera;
	private Camera uiCamera;

	private FloorEventType currentFloorType;

	public GameObject[] groundModel;


	// Use this for initialization
	void Start () {
		mainCamera = InGameManager._instance.mainCameraObj.GetComponent<Camera>();
		uiCamera = InGameManager._instance.uiCamera;
	}
	
	// Update is called once per frame
	void Update () {

		this.eventGroundUI.transform.position = FMUtil.GetUIHudPosition(this.transform, mainCamera, uiCamera, lastFloorUIAddPos);
	}

	public void SetLastGroundModel(FloorEventType eventType)
	{
		for(int i = 0; i < groundModel.Length; i++) {
			groundModel[i].SetActive(false);
		}

		// The enum's integer value indexes the array, so the models must be ordered like
		// FloorEventType.
		groundModel[(int)eventType].SetActive(true);

		currentFloorType = eventType;
	}
}
