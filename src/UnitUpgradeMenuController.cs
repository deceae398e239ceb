/*
 * Drives the unit upgrade menu: enabling it hides the main camera, redraws the five equip slots
 * from the player's slot array and rebuilds one list item per unit database entry. A slot value of
 * -10 means a locked slot that can be bought, -1 means an open empty slot, and any other value is
 * the index of the equipped unit. selectedUnitListIndex is shared by the list, the detail dialog
 * and the slot buttons, and it is used both as a list position and as a unit index. Equipping
 * takes two steps: RequestEuqipUnit highlights the slots, then a slot tap in OnSelectedUnitSlot
 * places the unit and UnRequestEuqipUnit leaves that mode.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Util;
using UnityEngine;

public class UnitUpgradeMenuController : MonoBehaviour
{
	public GameObject unitInfoDialog;
	public GameObject[] upUnitSlots;
	public List<GameObject> unitLists;
	public UIScrollView unitScrollView;
	public GameObject eventBG;

	/// <summary>
	/// Holds the list item or unit the menu is acting on; -1 means nothing is selected.
	/// OnStartUpgrade, OnEndUpgrade and OnBuyUnit index unitLists with it, so they need it to be 0
	/// or more.
	/// </summary>
	private int selectedUnitListIndex = -1;

	/// <summary>
	/// True while the menu is in equip mode, which begins in RequestEuqipUnit and ends in
	/// UnRequestEuqipUnit. In this mode a slot tap places the selected unit instead of opening that
	/// slot's details.
	/// </summary>
	private bool isChangeUnitSlot;
	/// <summary>
	/// Unit shown in the detail dialog, so the dialog's equip button can send it to
	/// RequestEuqipUnit.
	/// </summary>
	private int unitInfoDialogUnitIndex;
	/// <summary>
	/// Whether the upgrade-cost event was active on the last frame. Update compares it with the
	/// current percentage so it refreshes the dialog only when the event starts or ends.
	/// </summary>
	private bool isUpgradeEvent;

	void OnEnable()
	{
		if (null != InGameManager._instance)
			InGameManager._instance.mainCameraObj.GetComponent<Camera>().enabled = false;

		// The menu is fully rebuilt each time it is enabled, so slots and list reflect any changes
		// made while it was hidden.
		OnOpenUnitDialog();
	}

	private void OnOpenUnitDialog()
	{
		// equip unit slot reset
		for (int i = 0; i < 5; i++)
		{
			if (Common.mainUserInfo.unitIndexInSlots[i] == -10)
			{
				// For a locked slot the open cost is read from the game database under "Slot_"
				// plus the slot number and shown on the lock.
				LockUnitSlot(i, UInt64.Parse(GameDataBase.GetInstance().gameDatabase[ "Slot_" + i ]));
			}
			else if (Common.mainUserInfo.unitIndexInSlots[i] == -1)
			{
				// A cost of 0 hides both the lock and the icon, which is how an open but empty
				// slot is drawn.
				LockUnitSlot(i, 0);
			}
			else
			{
				SetUnitSlot(i, GameDataBase.GetInstance().unitDatabase[Common.mainUserInfo.unitIndexInSlots[i]]);
			}

			upUnitSlots[i].transform.Find("SelectedLine").gameObject.SetActive(false);
		}

		// unit list update
		for (int i = 0; i < unitLists.Count; i++)
		{
			// Items from the previous opening are destroyed first, so reopening does not stack
			// duplicate rows.
			Destroy(unitLists[i]);
		}

		unitLists.Clear();
		unitScrollView.ResetPosition();
		GameObject prefabGameObject = Common.ResourceLoad("Prefabs/UI/UnitUpgradeListItem", FileType.prefab, true) as GameObject;
		for (int i = 0; i < GameDataBase.GetInstance().unitDatabase.Count; i++)
		{
			GameObject unitListItem = Instantiate(prefabGameObject);
			// The item's name and its list position both equal i, so later code can look a unit up
			// by either one.
			unitListItem.name = i.ToString();
			unitListItem.transform.parent = unitScrollView.transform;
			unitListItem.transform.localScale = Vector3.one;
			// Rows are stacked downward 120 units apart: item 0 sits at y 0 and item 3 at y -360.
			unitListItem.transform.localPosition = new Vector3(0, i * -120, 0);
			unitListItem.GetComponent<UnitUpgradeListItemController>().menuController = this;
			unitListItem.GetComponent<UnitUpgradeListItemController>().SetUnitData(GameDataBase.GetInstance().unitDatabase[i]);
			unitLists.Add(unitListItem);
		}
		
		unitScrollView.ResetPosition();
		// Rebuilding the list drops any earlier selection.
		selectedUnitListIndex = -1;
		ResetEventUI();

		// The tutorial buttons are registered only once per session, guarded by the flag set on
		// the next line.
		if (GameManager.Instance.isTutorial && GameManager.Instance.isAddTutorialEventButtonUnit == false){
			GameManager.Instance.isAddTutorialEventButtonUnit = true;
			// 5 : 1015 유닛 장착
			InGameManager._instance.tutorialController.AddEventButtonList(5, gameObject.transform.Find("Layer/UnitSlotList/BaseScrollView/0/EquipButton").gameObject);
			// 6 : 1019 유닛 업그레이드 탭
			InGameManager._instance.tutorialController.AddEventButtonList(6, gameObject.transform.Find("Layer/TopUnitSlot/TopSlot/0").gameObject);
			// 7 : 1020 유닛 업그레이드 버튼
			InGameManager._instance.tutorialController.AddEventButtonList(7, gameObject.transform.Find("Layer/UnitSlotList/BaseScrollView/0/OnUpgradeButton").gameObject);
			// 8 : 1021 닫기 버튼
			InGameManager._instance.tutorialController.AddEventButtonList(8, gameObject.transform.Find("Layer/CloseButton").gameObject);

		}
	}

	public void ResetEventUI()
	{
		InGameManager._instance.eventManager.SetEventMark( eventBG, GameEventType.UPGRADE_UNIT_PERB );
	}

	public void CloseButton()
	{
		InGameManager._instance.mainCameraObj.GetComponent<Camera>().enabled = true;
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Besides drawing the icon and level, this also records the unit as equipped in the player's
	/// data. When a list item is selected, that item is refreshed with the same unit data.
	/// </summary>
	public void SetUnitSlot(int slotIndex, UnitData unitData)
	{
		upUnitSlots[slotIndex].transform.Find("UnitIcon").gameObject.SetActive(true);
		upUnitSlots[slotIndex].transform.Find("UnitIcon").GetComponent<UISprite>().spriteName = "Worker_" + unitData.index;
		upUnitSlots[slotIndex].transform.Find("UnitIcon/Level").GetComponent<UILabel>().text = "LV" + unitData.level;
		upUnitSlots[slotIndex].transform.Find("SelectedLine").gameObject.SetActive(false);
		upUnitSlots[slotIndex].transform.Find("Lock").gameObject.SetActive(false);

		Common.mainUserInfo.SetEquipUnit(slotIndex, unitData.index);
		if (selectedUnitListIndex >= 0)
			unitLists[selectedUnitListIndex].GetComponent<UnitUpgradeListItemController>().SetUnitData(unitData);
	}

	private void LockUnitSlot(int slotIndex, ulong openCost)
	{
		upUnitSlots[slotIndex].transform.Find("SelectedLine").gameObject.SetActive(false);
		upUnitSlots[slotIndex].transform.Find("UnitIcon").gameObject.SetActive(false);
		upUnitSlots[slotIndex].transform.Find("Lock/CoinLabel").GetComponent<UILabel>().text = FMUtil.ToShortString(openCost);
		// The lock and its price show only when there is a cost to pay, so a cost of 0 gives a
		// bare, empty slot.
		upUnitSlots[slotIndex].transform.Find("Lock").gameObject.SetActive(openCost != 0);
	}

	public void OnSelectedUnitSlot(GameObject selectedObject)
	{
		// Slot buttons are named by their slot number, and that name is parsed here to get the
		// index.
		int selectedButtonIndex = Int32.Parse(selectedObject.name);
		if (Common.mainUserInfo.unitIndexInSlots[selectedButtonIndex] == -10)
		{
			Action yesEvent = () =>
			{
				// The price is recomputed when the player confirms, not when the dialog opens. If
				// coins are short, the shop opens instead and nothing is charged.
				ulong cost = FMUtil.GetShortValue(UInt64.Parse(GameDataBase.GetInstance().gameDatabase[ "Slot_" + selectedButtonIndex ]));
				if (cost > Common.mainUserInfo.coin)
				{
					InGameManager._instance.OnShop();
					return;
				}

				Common.mainUserInfo.UseCoin( cost, "OpenSlot_" + selectedButtonIndex );
				Common.mainUserInfo.OpenUnitSlot(selectedButtonIndex);
				// After purchase the slot is drawn as open and empty, and the HUD currency and the
				// slot mission are refreshed.
				LockUnitSlot(selectedButtonIndex, 0);
				InGameManager._instance.OnUpdateDiaGold();
				MissionManager.Instance.CheckSingleMissionData(MissionType.MinerSlot);
			};
			
			DialogController.CreateDialog(DialogController.DialogType.MB_OKCANCEL, StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_BuyItemDesc"), yesEvent);
			
		}
		else
		{
			// Equip mode with a chosen unit: first the list item of the unit now in this slot is
			// told to unequip, then any other slot already holding the chosen unit is emptied, so
			// one unit never occupies two slots.
			if (isChangeUnitSlot && selectedUnitListIndex != -1)
			{
				UnitData selectedListUnit = unitLists[selectedUnitListIndex].GetComponent<UnitUpgradeListItemController>().unitData;
				for (int i = 0; i < unitLists.Count; i++)
				{
					UnitData itemUnitData = unitLists[i].GetComponent<UnitUpgradeListItemController>().unitData;
					if (itemUnitData.index == Common.mainUserInfo.unitIndexInSlots[selectedButtonIndex])
					{
						unitLists[i].GetComponent<UnitUpgradeListItemController>().OnRequestUnEquipUnit();
					}
				}

				for (int i = 0; i < 5; i++)
				{
					if (selectedListUnit.index == Common.mainUserInfo.unitIndexInSlots[i])
					{
						LockUnitSlot(i, 0);
						Common.mainUserInfo.SetEquipUnit(i, -1);
					}
				}

				// The unit is placed last, then equip mode ends, in-game units are rebuilt and the
				// selection is cleared.
				SetUnitSlot(selectedButtonIndex, selectedListUnit);
				UnRequestEuqipUnit();
				InGameManager._instance.OnResetUnits();
				selectedUnitListIndex = -1;
			}
			else if (!isChangeUnitSlot)
			{
				selectedUnitListIndex = Common.mainUserInfo.unitIndexInSlots[selectedButtonIndex];
				if (selectedUnitListIndex >= 0)
					OnOpenUnitDetail(GameDataBase.GetInstance().unitDatabase[selectedUnitListIndex]);
			}
		}
	}

	public void OnOpenUnitDetail(UnitData unitData)
	{
		unitInfoDialogUnitIndex = unitData.index;
		unitInfoDialog.transform.Find("Icon").GetComponent<UISprite>().spriteName = "Worker_" + unitData.index;
		unitInfoDialog.transform.Find("Name").GetComponent<UILabel>().text = StringDatabase.GetString("UI_UNIT" + unitData.index + "_NAME");
		unitInfoDialog.transform.Find("Name/Level").GetComponent<UILabel>().text = "LV" + unitData.level;
		unitInfoDialog.transform.Find("TotalMiningValue").GetComponent<UILabel>().text = unitData.totalMiningPerSec.ToString("0.###");
		unitInfoDialog.transform.Find("DescLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_UNIT" + unitData.index + "_DESC");
		
		// Fills one ability row per stone type from the unit's per-stone mining values.
		for (int i = 0; i < Common.MaxStoneCount; i++)
		{
			unitInfoDialog.transform.Find("AbilityGroup/" + i + "/Value").GetComponent<UILabel>().text = unitData.miningDatas[i].ToString("0.#####");
		}

		// 현재 자신이 소유하고 있는 유닛
		unitInfoDialog.transform.Find("ButtonAnchor/Grid/OnUpgradeButton").gameObject.SetActive(Common.mainUserInfo.GetUnitLevel(unitData.index) > 0);
		unitInfoDialog.transform.Find("ButtonAnchor/Grid/UseButton").gameObject.SetActive(Common.mainUserInfo.GetUnitLevel(unitData.index) > 0);
		
		// 현재 자신이 소유하고 있지 않은 유닛
		unitInfoDialog.transform.Find("ButtonAnchor/Grid/BuyButton").gameObject.SetActive(Common.mainUserInfo.GetUnitLevel(unitData.index) <= 0);
		unitInfoDialog.transform.Find("ButtonAnchor/Grid").GetComponent<UIGrid>().repositionNow = true;


		// 이벤트
		float eventAddPerb = InGameManager._instance.eventManager.GetUpgradeUnitAddPerb();
		ulong baseCost = unitData.upgradeCost;
		// The event adds a percentage of the base cost, with the fraction truncated. For example,
		// 1000 with 0.25 gives 1000 + 250 = 1250. The cast goes through long, so a negative
		// product converts to a defined value before the unsigned addition.
		ulong upgradeCost = baseCost + (ulong)(long)(baseCost * eventAddPerb);

		// SetEventMark is called with no target object here; its returned color marks the price
		// label while the event is on.
		unitInfoDialog.transform.Find( "ButtonAnchor/Grid/OnUpgradeButton/CoinLabel" ).GetComponent<UILabel>().color =
			InGameManager._instance.eventManager.SetEventMark( null, GameEventType.UPGRADE_UNIT_PERB );
		unitInfoDialog.transform.Find("ButtonAnchor/Grid/OnUpgradeButton/CoinLabel").GetComponent<UILabel>().text = upgradeCost.ToShortString();

		selectedUnitListIndex = unitData.index;
		// At max level the price label is replaced with "-".
		if (unitData.maxUpgradeLevel <= unitData.level)
			unitInfoDialog.transform.Find("ButtonAnchor/Grid/OnUpgradeButton/CoinLabel").GetComponent<UILabel>().text = "-";

		unitInfoDialog.SetActive(true);
	}

	public void SelectedListItem(int selectedListItemIndex)
	{
		// Tapping the item that is already selected clears the selection, and tapping another item
		// moves it. Any tap also ends equip mode.
		if (selectedUnitListIndex != -1)
		{
			unitLists[selectedUnitListIndex].GetComponent<UnitUpgradeListItemController>().OnUnSelectedListItem();
			if (selectedUnitListIndex == selectedListItemIndex)
			{
				selectedUnitListIndex = -1;
				UnRequestEuqipUnit();
			}
			else
			{
				selectedUnitListIndex = selectedListItemIndex;
				UnRequestEuqipUnit();
			}
		}
		else
		{
			selectedUnitListIndex = selectedListItemIndex;
			UnRequestEuqipUnit();
		}
	}

	public void OnInfoDialogEquipUnit()
	{
		RequestEuqipUnit(unitInfoDialogUnitIndex);
	}

	public void RequestEuqipUnit(int selectedUnitListIndex)
	{
		this.selectedUnitListIndex = selectedUnitListIndex;
		unitInfoDialog.SetActive(false);

		// Every slot except locked ones (-10) is highlighted with a restarted tween as a valid
		// target, including empty slots.
		for (int i = 0; i < upUnitSlots.Length; i++)
		{
			if (Common.mainUserInfo.unitIndexInSlots[i] != -10)
			{
				UIHelper.ResetForwardTweener(upUnitSlots[i].transform.Find("SelectedLine").gameObject, true);
				upUnitSlots[i].transform.Find("SelectedLine").gameObject.SetActive(true);
			}
			else
			{
				upUnitSlots[i].transform.Find("SelectedLine").gameObject.SetActive(false);
			}
		}

		isChangeUnitSlot = true;

		for (int i = 0; i < 5; i++)
		{
			// Info buttons on slot icons are disabled so taps reach the slot itself during equip
			// mode.
			upUnitSlots[i].transform.Find("UnitIcon/InfoButton").gameObject.GetComponent<BoxCollider>().enabled = false;
		}
	}

	public void OnStartUpgrade()
	{
		unitLists[selectedUnitListIndex].GetComponent<UnitUpgradeListItemController>().OnStartUpgrade();
	}

	public void OnEndUpgrade()
	{
		unitLists[selectedUnitListIndex].GetComponent<UnitUpgradeListItemController>().OnEndUpgrade();
	}

	public void UnRequestEuqipUnit()
	{
		for (int i = 0; i < upUnitSlots.Length; i++)
		{
			// Restores the normal slot state that RequestEuqipUnit set up: highlights are removed
			// and the info buttons are enabled again.
			upUnitSlots[i].transform.Find("SelectedLine").gameObject.SetActive(false);
		}

		isChangeUnitSlot = false;

		for (int i = 0; i < 5; i++)
		{
			upUnitSlots[i].transform.Find("UnitIcon/InfoButton").gameObject.GetComponent<BoxCollider>().enabled = true;
		}
	}

	public void ResetUpSlot(UnitData unitData)
	{
		// Updates the level label on any slot holding this unit, then redraws the detail dialog if
		// it is open so its price and level stay current.
		for (int i = 0; i < 5; i++)
		{
			if (unitData.index == Common.mainUserInfo.unitIndexInSlots[i])
			{
				upUnitSlots[i].transform.Find("UnitIcon/Level").GetComponent<UILabel>().text = "LV" + unitData.level;
			}
		}

		if (unitInfoDialog.gameObject.activeInHierarchy)
		{
			OnOpenUnitDetail(unitData);
		}
	}

	public void OnBuyUnit()
	{
		unitLists[selectedUnitListIndex].GetComponent<UnitUpgradeListItemController>().OnBuyUnitButton();
		// The dialog is redrawn from the item's unit data after the buy call, so the buttons
		// switch from buy to upgrade and use.
		OnOpenUnitDetail(unitLists[selectedUnitListIndex].GetComponent<UnitUpgradeListItemController>().unitData);
	}

	public void UnSelectedListItem()
	{
		selectedUnitListIndex = -1;
	}

	private void Update()
	{
		// 이벤트로 강화 가격 갱신
		float eventAddPerb = InGameManager._instance.eventManager.GetUpgradeUnitAddPerb();
		// Refreshes the open dialog only on the frame the event percentage turns non-zero or back
		// to zero, not every frame.
		if (isUpgradeEvent == false && eventAddPerb != 0)
		{
			if (unitInfoDialog.gameObject.activeInHierarchy)
			{
				OnOpenUnitDetail(GameDataBase.GetInstance().unitDatabase[selectedUnitListIndex]);
			}
			isUpgradeEvent = true;
		}
		else if (isUpgradeEvent == true && eventAddPerb == 0)
		{
			if (unitInfoDialog.gameObject.activeInHierarchy)
			{
				OnOpenUnitDetail(GameDataBase.GetInstance().unitDatabase[selectedUnitListIndex]);
			}
			isUpgradeEvent = false;
		}
	}

	public void OnSelectSlotUnitDetail(GameObject selectedObject)
	{
		// Slot details are ignored in equip mode, because there a slot tap means "place here".
		if (isChangeUnitSlot)
		{
			return;
		}

		int selectedButtonIndex = Int32.Parse(selectedObject.name);
		int unitIndex = Common.mainUserInfo.unitIndexInSlots[selectedButtonIndex];
		// The slot's unit index is used directly as a list position, which depends on list items
		// being created in unit database order.
		UnitData unitData = unitLists[unitIndex].GetComponent<UnitUpgradeListItemController>().unitData;

		if (unitData != null)
		{
			OnOpenUnitDetail(unitData);
		}
	}
}
