/*
 * Builds and refreshes the scrollable list of upgrade rows for one drill part type, and shows the
 * total drill power. OnEnable stops the preview drill, opens the third tab, turns off the main
 * camera and refreshes the power label. OnSelectedTab destroys and rebuilds every row.
 * OnListUpdate restyles the existing rows in place, so it relies on drillListItems still holding
 * one row per data entry for selectedParts. Update polls the event manager each frame: when the
 * upgrade bonus starts or ends it rebuilds the current tab, and when the mining bonus starts or
 * ends it refreshes the power. CloseButton turns the camera back on and hides the menu.
 */
using UnityEngine;
using Assets.Scripts.Util;
using System.Collections.Generic;

public class DrillUpgradeMenuController : MonoBehaviour {
	public DrillController upgradeDrillController;
	public GameObject[] tabButtons;
	/// <summary>
	/// The lock-limit divider row. At most one exists, and it sits just above the first row whose
	/// prerequisite level is below that row's frontLevel.
	/// </summary>
	private GameObject levelBlockItem;
	public UIScrollView scrollViews;
	public UILabel drillPowerLabel;

	/// <summary>
	/// Cast to int, this indexes both tabButtons and drillLevels, so the tab order must match the
	/// enum order.
	/// </summary>
	private DrillPartsType selectedParts = DrillPartsType.Screw;
	/// <summary>
	/// Rows in data order. OnListUpdate indexes this list by data position.
	/// </summary>
	private List<DrillUpgradeListItemController> drillListItems = new List<DrillUpgradeListItemController>();

	public GameObject eventBG;

	public GameObject tutorialBGTap;
	public GameObject tutorialBGItem;
	public GameObject tutorialBGItem_Screw;
	public GameObject tutorialBGItem_Base;
	public GameObject tutorialBGItem_Amp;


	/// <summary>
	/// Both flags hold whether the matching event bonus was nonzero when last checked, so Update
	/// reacts only when a bonus starts or ends.
	/// </summary>
	bool isUpgradeEvent = false;
	bool isUpgradeMiningEvent = false;




	// Use this for initialization
	private void Awake () {
		eventBG.SetActive(false);

		SetTutorialBGTap(false);
		// Any type other than Screw, Base or Amp takes the final branch, so this hides all three
		// part highlights along with the item overlay.
		SetTutorialBGItem(false, DrillPartsType.Size);
	}
	
	private void OnEnable() {
		upgradeDrillController.SetStopDrill();

		// The same object is passed as the second argument only because it is non-null, which
		// makes the scroll view reset its position.
		OnSelectedTab(tabButtons[2], tabButtons[2]);

		if(null != InGameManager._instance) {
			// The main camera stays off while the menu is open; CloseButton turns it back on.
			InGameManager._instance.mainCameraObj.GetComponent<Camera>().enabled = false;
		}

		// Rebuilds the drill object and power while leaving the amp unreset.
		OnResetDrill(true, false);
	}

	public void OnSelectedTab(GameObject selectedObject, GameObject isReposition) {
		// Clears the highlight on the previously selected tab before switching.
		tabButtons[(int)this.selectedParts].transform.Find("Selected").gameObject.SetActive(false);

		// The tab object's name must match a DrillPartsType member name.
		DrillPartsType type = EnumUtil<DrillPartsType>.Parse(selectedObject.name); 

		if(levelBlockItem != null) {
			Destroy(levelBlockItem);
		}

		for(int i = 0; i < drillListItems.Count; ++i) {
			Destroy(drillListItems[i].gameObject);
		}
		drillListItems.Clear();

		GameObject listItemPrefab = Common.ResourceLoad("Prefabs/UI/DrillUpgradeListItem", FileType.prefab, true) as GameObject;

		List<DrillRootData> datas = GameDataBase.GetInstance().drillDatabases[type];

		bool isAddBlockItem = false;

		for(int i = 0; i < datas.Count; ++i) {

			// The first entry has no prerequisite; int.MaxValue can never be below its frontLevel.
			int maxLevel = int.MaxValue;

			if(i != 0) {
				// The previous entry's level in the same part type gates this entry. For example,
				// previous level 3 with frontLevel 5 means 3 < 5, so the entry is gated.
				maxLevel = Common.mainUserInfo.drillLevels[(int)type][i-1];
			}



			DrillRootData data = datas[i];

			// Only the first gated entry gets the divider; every later row moves down one slot.
			if(isAddBlockItem == false) {
				if(maxLevel < data.frontLevel) {
					levelBlockItem = Instantiate(Common.ResourceLoad("Prefabs/UI/LockLimitLine", FileType.prefab, true)) as GameObject;

					levelBlockItem.transform.parent = scrollViews.transform;
					levelBlockItem.transform.localScale = Vector3.one;
					// Rows are spaced 125 units apart going downward, and the divider takes slot
					// i.
					levelBlockItem.transform.localPosition = new Vector3(0.0f, i * -125.0f, 0.0f);

					levelBlockItem.transform.Find("BlockLabel").GetComponent<UILabel>().text = "LV" + data.frontLevel;

					isAddBlockItem = true;
				}
			}


			GameObject item = Instantiate(listItemPrefab);
			item.name = i.ToString();
			item.transform.parent = scrollViews.transform;
			item.transform.localScale = Vector3.one;

			// With the divider at i = 2, row 1 sits at y = -125, the divider at -250, row 2 at
			// -375 and row 3 at -500.
			item.transform.localPosition = new Vector3(0.0f, (i + (isAddBlockItem == false ? 0 : 1)) * -125.0f, 0.0f);

			item.GetComponent<DrillUpgradeListItemController>().Initilaize(type, datas[i]);
			item.GetComponent<DrillUpgradeListItemController>().menuController = this;
			item.GetComponent<DrillUpgradeListItemController>().equipGroup.SetActive(false);

			// A level above zero means the part is owned, so the row shows its upgrade button. The
			// equipped part also gets a light background and the equip group.
			if(Common.mainUserInfo.GetDrillLevel(type, i) > 0) {
				if(Common.mainUserInfo.GetEquipDrillParts(type) == data.index) {
					item.transform.Find("BG").GetComponent<UISprite>().color = NGUIMath.HexToColor(0xDFFFE6FF);
					item.GetComponent<DrillUpgradeListItemController>().equipGroup.SetActive(true);
				} else {
					//잠금해제.
					item.transform.Find("BG").GetComponent<UISprite>().color = NGUIMath.HexToColor(0x5F80B2FF);
				}

				item.transform.Find("OnUpgradeButton").gameObject.SetActive(true);
				item.transform.Find("OnBuyButton").gameObject.SetActive(false);
				item.transform.Find("LockIcon").gameObject.SetActive(false);

				item.transform.Find("Icon").GetComponent<UISprite>().GrayScale(false);



			} else {
				//얼리기.
				item.transform.Find("Icon").GetComponent<UISprite>().GrayScale(true);
				// An unowned row starts grayed out and locked, with neither button shown.
				item.transform.Find("OnUpgradeButton").gameObject.SetActive(false);
				item.transform.Find("OnBuyButton").gameObject.SetActive(false);
				item.transform.Find("LockIcon").gameObject.SetActive(true);
				item.transform.Find("BG").GetComponent<UISprite>().color = NGUIMath.HexToColor(0x94949496);

				// Once the previous entry reaches frontLevel, the lock gives way to a buy button
				// showing the opening stone type and cost.
				if(maxLevel >= data.frontLevel) {
					//활성화.
					item.transform.Find("OnBuyButton").gameObject.SetActive(true);
					item.transform.Find("LockIcon").gameObject.SetActive(false);
					item.transform.Find("OnBuyButton/StoneTypeLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_Stone_" + data.openStoneType);
					item.transform.Find("OnBuyButton/Value").GetComponent<UILabel>().text = data.openStoneCnt.ToShortString();
					item.transform.Find("OnBuyButton/Value/Type").GetComponent<UISprite>().spriteName = "Stone_" + data.openStoneType.ToString();
					item.transform.Find("OnBuyButton/Value/Type/BG").GetComponent<UISprite>().spriteName = "Stone_" + data.openStoneType.ToString();
				}
			}

			drillListItems.Add(item.GetComponent<DrillUpgradeListItemController>());
		}

		// Update passes null here, so event-driven rebuilds keep the current scroll position.
		if(isReposition != null) {
			scrollViews.ResetPosition();
		}

		selectedObject.transform.GetChildFromName("Selected").gameObject.SetActive(true);
		this.selectedParts = type;


		// During the tutorial, the first row's upgrade button is registered as event button 2 and
		// the close button as event button 3. This needs at least one row.
		if(GameManager.Instance.isTutorial == true) {	
			GameManager.Instance.isAddTutorialEventButtonDrill = true;

			InGameManager._instance.tutorialController.AddEventButtonList(2, drillListItems[0].transform.Find("OnUpgradeButton").gameObject);
			InGameManager._instance.tutorialController.AddEventButtonList(3, base.gameObject.transform.Find("UpLayer/CloseButton").gameObject);
		}
	}

	public void OnListUpdate() {
		List<DrillRootData> datas = GameDataBase.GetInstance().drillDatabases[selectedParts];

		bool isAddBlockItem = false;

		for(int i = 0; i < datas.Count; ++i) {

			int maxLevel = int.MaxValue;

			if(i != 0) {
				maxLevel = Common.mainUserInfo.drillLevels[(int)selectedParts][i-1];
			}
			
			DrillRootData data = datas[i];


			if(isAddBlockItem == false) {
				if(maxLevel < data.frontLevel) {
					// This method never creates a divider. If none exists, rows are not shifted
					// even when an entry is gated.
					if(levelBlockItem != null) {
						levelBlockItem.transform.localPosition =
							new Vector3(0.0f, 
							            i * -125.0f,
							            0.0f);

						levelBlockItem.transform.Find("BlockLabel").GetComponent<UILabel>().text = "LV" + data.frontLevel;

						isAddBlockItem = true;
					}
				}
			}

			GameObject item = drillListItems[i].gameObject;
			item.name = i.ToString();
			item.transform.parent = scrollViews.transform;
			item.transform.localScale = Vector3.one;
			
			item.transform.localPosition = new Vector3(0.0f, (i + (isAddBlockItem == false ? 0 : 1)) * -125.0f, 0.0f);
			
			item.GetComponent<DrillUpgradeListItemController>().Initilaize(selectedParts, datas[i]);
			item.GetComponent<DrillUpgradeListItemController>().menuController = this;
			item.GetComponent<DrillUpgradeListItemController>().equipGroup.SetActive(false);
			
			if(Common.mainUserInfo.GetDrillLevel(selectedParts, i) > 0) {
				if(Common.mainUserInfo.GetEquipDrillParts(selectedParts) == data.index) {
					item.transform.Find("BG").GetComponent<UISprite>().color = NGUIMath.HexToColor(0xDFFFE6FF);
					item.GetComponent<DrillUpgradeListItemController>().equipGroup.SetActive(true);
				} else {
					//잠금해제.
					item.transform.Find("BG").GetComponent<UISprite>().color = NGUIMath.HexToColor(0x5F80B2FF);
				}
				
				item.transform.Find("OnUpgradeButton").gameObject.SetActive(true);
				item.transform.Find("OnBuyButton").gameObject.SetActive(false);
				item.transform.Find("LockIcon").gameObject.SetActive(false);
				item.transform.Find("Icon").GetComponent<UISprite>().GrayScale(false);
			} else {
				//얼리기.
				item.transform.Find("Icon").GetComponent<UISprite>().GrayScale(true);
				item.transform.Find("OnUpgradeButton").gameObject.SetActive(false);
				item.transform.Find("OnBuyButton").gameObject.SetActive(false);
				item.transform.Find("LockIcon").gameObject.SetActive(true);
				item.transform.Find("BG").GetComponent<UISprite>().color = NGUIMath.HexToColor(0x94949496);

				if(maxLevel >= data.frontLevel) {
					//활성화.
					item.transform.Find("OnBuyButton").gameObject.SetActive(true);
					item.transform.Find("LockIcon").gameObject.SetActive(false);
					item.transform.Find("OnBuyButton/StoneTypeLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_Stone_" + data.openStoneType);
					item.transform.Find("OnBuyButton/Value").GetComponent<UILabel>().text = data.openStoneCnt.ToShortString();
					item.transform.Find("OnBuyButton/Value/Type").GetComponent<UISprite>().spriteName = "Stone_" + data.openStoneType.ToString();
					item.transform.Find("OnBuyButton/Value/Type/BG").GetComponent<UISprite>().spriteName = "Stone_" + data.openStoneType.ToString();
				}
			}

			drillListItems[i] = item.GetComponent<DrillUpgradeListItemController>();
		}


		// When no entry is gated any more, for example after a level-up, an active divider is
		// removed.
		if(isAddBlockItem == false) {
			if(null != levelBlockItem && true == levelBlockItem.activeInHierarchy) {
				Destroy(levelBlockItem);
			}
		}

		// The flag stops double registration. The lookup expects the first row, named "0", under
		// UpLayer/ScrollView.
		if(GameManager.Instance.isTutorial == true && GameManager.Instance.isAddTutorialEventButtonDrill == false) {	
			GameManager.Instance.isAddTutorialEventButtonDrill = true;
			InGameManager._instance.tutorialController.AddEventButtonList(2, base.gameObject.transform.Find("UpLayer/ScrollView/0/OnUpgradeButton").gameObject);
			InGameManager._instance.tutorialController.AddEventButtonList(3, base.gameObject.transform.Find("UpLayer/CloseButton").gameObject);
		}
	}

	private void Update() {
		// Polled every frame. Only a change between zero and nonzero triggers a rebuild.
		float value = InGameManager._instance.eventManager.GetUpgradeDrillAddPerb();

		if(isUpgradeEvent == false && value != 0) {
			OnSelectedTab(tabButtons[(int)selectedParts], null);
			isUpgradeEvent = true;
			// Returning here puts off the mining-bonus check until the next frame.
			return;
		} else if(isUpgradeEvent == true && value == 0) {
			OnSelectedTab(tabButtons[(int)selectedParts], null);
			isUpgradeEvent = false;
			return;
		}

		value = InGameManager._instance.eventManager.GetMinningAddPerb();
		
		if(isUpgradeMiningEvent == false && value != 0) {
			// A change in the mining bonus affects only the power total, so the list is not
			// rebuilt.
			OnResetDrill(true, false);
			isUpgradeMiningEvent = true;
		} else if(isUpgradeMiningEvent == true && value == 0) {
			OnResetDrill(true, false);
			isUpgradeMiningEvent = false;
		}



	}


	public void CloseButton() {
		InGameManager._instance.mainCameraObj.GetComponent<Camera>().enabled = true;

		base.gameObject.SetActive(false);
	}

	public void OnResetDrill(bool isResetObject = true, bool isResetAmp = true) {
		if(isResetObject == true) {
			upgradeDrillController.SetDrillObject();
		}

		InGameManager._instance.OnResetDrill(isResetAmp);

		// After the reset, the drill-power mission is rechecked. The daily check runs only while
		// dailyMissionState is at most zero and today's daily mission is of the DrillPower type.
		MissionManager.Instance.CheckSingleMissionData(MissionType.DrillPower);

		if(Common.mainUserInfo.dailyMissionState <= 0) {
			if(MissionManager.Instance.dailyMissionData != null && MissionManager.Instance.dailyMissionData.type == DailyMissionType.DrillPower) {
				MissionManager.Instance.CheckDailyData(DailyMissionType.DrillPower);
			}
		}
		
		float minningValue = InGameManager._instance.eventManager.GetMinningAddPerb();

		// The cast to ulong drops any fractional part of the power for display.
		drillPowerLabel.text = ((ulong)InGameManager._instance.totalDrillPower).ToString();
		drillPowerLabel.color = InGameManager._instance.eventManager.SetEventMark(eventBG, GameEventType.MinnigPowerPer);

		// SetEventMark also toggles eventBG. The label colour finally comes from the sign of the
		// mining bonus: green if positive, red if negative, white if zero.
		Color result = Color.white;
		
		if(minningValue > 0) {
			result = Color.green;
		} else if (minningValue < 0) {
			result = Color.red;
		} else {
			result = Color.white;
		}

		drillPowerLabel.color = result;

	}

	public void SetTutorialBGTap(bool isSet) {
		tutorialBGTap.SetActive(isSet);
	}

	/// <summary>
	/// The item overlay follows isSet, but the three part highlights are chosen only by type,
	/// whatever isSet is.
	/// </summary>
	public void SetTutorialBGItem(bool isSet, DrillPartsType type) {
		tutorialBGItem.SetActive(isSet);

		if(type == DrillPartsType.Screw) {
			tutorialBGItem_Screw.SetActive(true);
			tutorialBGItem_Base.SetActive(false);
			tutorialBGItem_Amp.SetActive(false);
		} else if(type == DrillPartsType.Base) {
			tutorialBGItem_Screw.SetActive(false);
			tutorialBGItem_Base.SetActive(true);
			tutorialBGItem_Amp.SetActive(false);
		} else if(type == DrillPartsType.Amp) {
			tutorialBGItem_Screw.SetActive(false);
			tutorialBGItem_Base.SetActive(false);
			tutorialBGItem_Amp.SetActive(true);
		} else {
			tutorialBGItem_Screw.SetActive(false);
			tutorialBGItem_Base.SetActive(false);
			tutorialBGItem_Amp.SetActive(false);
		}
	}

}
