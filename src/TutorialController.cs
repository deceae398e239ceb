/*
 * Runs a step-by-step in-game tutorial of four stages, each a run of numbered sub-steps, tracked
 * by tutoralIndex and subTutoralIndex. StartTutoral resumes at the stage saved in the user's
 * tutorialClearIndex. Each later advance runs OnClickNextTutoral, which WaitingShowDrill calls and
 * whose first click handler the highlight copies receive. A step shows either a text popup or a
 * button popup with a highlighted copy of a real UI button, with text from the key
 * "TUTORIAL_{stage}_{sub}". After the last stage, the saved index is raised, rewards are paid and
 * the controller hides itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialController : MonoBehaviour {

	/// <summary>
	/// Keys are event-button slots 0 to 11, which StartTutoral pre-fills with null;
	/// AddEventButtonList then places scene buttons in slots 0, 1, 4 and 9.
	/// </summary>
	public Dictionary<int, GameObject> eventButtons = new Dictionary<int, GameObject>();

	/// <summary>
	/// Slot i is shown at the sub-step listed here. Slots 0 to 3 belong to stage 0, 4 to 8 to stage
	/// 1 and 9 to 11 to stage 2, so StartTutoral starts at slot 4 or 9 when resuming those stages.
	/// </summary>
	private int[] eventButtonShowIndex = 
		{   4,		//1 드릴
			6,		//2 드릴
			12,		//3 드릴 부품
			13,		//4 드릴 부품
			0,		//5 유닛
			3,		//6 유닛
			4,		//7 유닛
			7,		//8 유닛
			10,		//9 유닛
			0,		//10 보관함
			2,		//11 보관함
			4};		//12 보관함

	/// <summary>
	/// For each stage, the sub-step that must be passed to save progress. Once subTutoralIndex
	/// exceeds it in the stage equal to tutorialClearIndex, that index rises by one; for example,
	/// stage 3 passes 1 at sub-step 2, which makes tutorialClearIndex 4.
	/// </summary>
	private int[] subtutoralClearIndex = {12, 7, 2, 1};

	/// <summary>
	/// For each stage, the last sub-step. Going past it moves to the next stage at sub-step 0, so
	/// stage 0 runs sub-steps 0 to 14.
	/// </summary>
	private int[] subTutoralCount = {14, 11, 4, 3};

	public GameObject drillBG;
	public GameObject bg;
	public GameObject scroll_BG;
	public GameObject worker;
	public GameObject back_bg;
	public GameObject show_unit_BG;

	public GameObject tutorialTextPopup;
	public GameObject tutorialButtonPopup;
	public UILabel tutorialTextPopupLabel;
	public UILabel tutorialButtonPopupLabel;
	public GameObject tutoralButton;
	private GameObject eventButton;
	private GameObject eventButton_UI;
	public UIButton nextTutorialButton;

	public GameObject coinEffect;
	public GameObject diaEffect;

	/// <summary>
	/// These flags are not read in this class; StartTutoral, Go1Floor and EndTutorialAddReward set
	/// them.
	/// </summary>
	public bool isTutorialDrillStop;
	public bool isTutorialFastDrill;
	Animator unitAnimator;

	/// <summary>
	/// The next unused slot of eventButtonShowIndex; SetEventButton reads it before callers
	/// increment it.
	/// </summary>
	int showEventButtonIndex;
	int tutoralIndex;
	int subTutoralIndex;

	/// <summary>
	/// Ends the tutorial: hides the controller and its popups, removes highlight copies, clears
	/// isTutorial, pays the clear rewards in dia and coin and refreshes the shown totals.
	/// EndTutorialAddReward calls it by name through Invoke, so renaming it breaks that call.
	/// </summary>
	void ResetTutorial()
	{
		gameObject.SetActive(false);
		showEventButtonIndex = 0;
		tutoralIndex = 0;
		subTutoralIndex = 0;
		tutoralButton.SetActive(false);
		tutorialTextPopup.SetActive(false);
		tutorialButtonPopup.SetActive(false);
		DestroyEventButton();
		eventButtons.Clear();
		GameManager.Instance.isTutorial = false;
		back_bg.SetActive(false);
		Common.mainUserInfo.PlusDia((ulong)GameDataBase.GetInstance().tutorialClearRewardDia, "TutorialClearRewardDia");
		Common.mainUserInfo.PlusCoin((ulong)GameDataBase.GetInstance().tutorialClearRewardCoin, "TutorialClearRewardCoin");
		InGameManager._instance.OnUpdateDiaGold ();
	}
		
	public void StartTutoral () {

		// The Animator on child Worker_0 is cached here for ShowWorker, so StartTutoral must run
		// first.
		unitAnimator = worker.transform.Find("Worker_0").gameObject.GetComponent<Animator>();
		worker.SetActive(false);
		bg.SetActive(false);
		drillBG.SetActive(false);
		scroll_BG.SetActive(false);
		back_bg.SetActive(true);
		show_unit_BG.SetActive(false);

		showEventButtonIndex = 0;
		tutoralIndex = 0;
		subTutoralIndex = 0;

		GameManager.Instance.isTutorial = true;

		// Pre-filling slots 0 to 11 means that later eventButtons[...] reads always find their
		// key.
		eventButtons.Clear();
		for(int i=0; i<eventButtonShowIndex.Length; i++)
		{
			eventButtons.Add(i, null);
		}

		gameObject.SetActive(true);
		tutoralButton.SetActive(true);

		AddEventButtonList(0, InGameManager._instance.bottomAnchor.gameObject.transform.Find("DownArrowButton").gameObject);
		AddEventButtonList(1, InGameManager._instance.bottomAnchor.gameObject.transform.Find("Buttons/DrillButton").gameObject);
		AddEventButtonList(4, InGameManager._instance.bottomAnchor.gameObject.transform.Find("Buttons/UnitIcon").gameObject);
		AddEventButtonList(9, InGameManager._instance.bottomAnchor.gameObject.transform.Find("Buttons/StorageButton").gameObject);

		// Resume at the saved stage, always from sub-step 0.
		tutoralIndex = Common.mainUserInfo.tutorialClearIndex;

		// When resuming stage 1 with no floor yet (currentFloor 0 or less), a floor is added after
		// 0.5 s, and any unit in slot 0 is unassigned by setting it to -1.
		if(tutoralIndex == 1) {
			if(Common.mainUserInfo.currentFloor <= 0) {
				StartCoroutine(AddGoFloor());
			}

			if(Common.mainUserInfo.unitIndexInSlots[0] >= 0) {
				Common.mainUserInfo.unitIndexInSlots[0] = -1;
			}
		}

		if(Common.mainUserInfo.tutorialClearIndex > 0) {

			// Stage 1 starts at slot 4 and stage 2 at slot 9; stage 3 has no button and shows only
			// text.
			if(Common.mainUserInfo.tutorialClearIndex == 1) showEventButtonIndex = 4;
			else if(Common.mainUserInfo.tutorialClearIndex == 2) showEventButtonIndex = 9;
			if(Common.mainUserInfo.tutorialClearIndex == 3) {
				tutorialTextPopup.SetActive(true);
				tutorialButtonPopup.SetActive(false);
				tutorialTextPopupLabel.text = StringDatabase.GetString("TUTORIAL_" + tutoralIndex + "_" + subTutoralIndex);
				
			} else {
				SetEventButton(eventButtons[showEventButtonIndex]);
				
				tutorialTextPopup.SetActive(false);
				tutorialButtonPopup.SetActive(true);
				tutorialButtonPopupLabel.text = StringDatabase.GetString("TUTORIAL_" + tutoralIndex + "_" + subTutoralIndex);
			}

			// Marks the starting slot as used. In stage 3 the index becomes 1, whose sub-step 6
			// lies outside that stage's sub-steps 0 to 3.
			showEventButtonIndex ++;

		} else {
			tutorialTextPopup.SetActive(true);
			tutorialButtonPopup.SetActive(false);
			tutorialTextPopupLabel.text = StringDatabase.GetString("TUTORIAL_" + tutoralIndex + "_" + subTutoralIndex);
		}

		if(tutoralIndex == 1 || tutoralIndex == 2) {
			bg.SetActive(true);
		} else {
			bg.SetActive(false);
		}

		isTutorialDrillStop = true;
	}

	/// <summary>
	/// Starts the wait once the scroll overlay is up and the view follows the last floor. The
	/// coroutine hides scroll_BG in its first, synchronous part, so the check fails on later frames
	/// and only one wait starts.
	/// </summary>
	void Update() 
	{
		if(scroll_BG.activeInHierarchy && InGameManager._instance.isFollowLastFloor) {
			StartCoroutine(WaitingShowDrill());
		}
	}

	/// <summary>
	/// Pairs with stage 0 sub-step 4, where OnClickNextTutoral opens scroll_BG; after one second
	/// behind back_bg, it advances a step.
	/// </summary>
	IEnumerator WaitingShowDrill()
	{
		back_bg.SetActive(true);
		scroll_BG.SetActive(false);
		drillBG.SetActive(false);
		yield return new WaitForSeconds(1f);
		OnClickNextTutoral();
	}

	/// <summary>
	/// Order matters here. Old copies are destroyed while the old indexes still hold, because
	/// DestroyEventButton checks them. Then the sub-step moves, the stage may roll over or finish,
	/// and progress may be saved. Only then is the step type chosen, so the tutorialClearIndex
	/// checks below already see any rise made on this call.
	/// </summary>
	public void OnClickNextTutoral () {
		
		DestroyEventButton();

		// At stage 0 sub-step 12, a click gives 13 and raises tutorialClearIndex to 1. The next
		// click lands here, and Go1Floor moves to sub-step 14 itself after 2.5 s.
		if(Common.mainUserInfo.tutorialClearIndex == 1 && subTutoralIndex == 13) {
			StartCoroutine(Go1Floor());
			return;
		}

		subTutoralIndex ++;

		// Example: at stage 1 sub-step 11, a click makes 12, which exceeds 11, so stage 2 begins
		// at sub-step 0.
		if(subTutoralCount[tutoralIndex] < subTutoralIndex) {
			tutoralIndex = tutoralIndex + 1;
			subTutoralIndex = 0;
		}

		// Past stage 3 there is nothing left, and the per-stage arrays have only four entries.
		if(tutoralIndex >= subtutoralClearIndex.Length) {
			ResetTutorial();
			return;
		}

		// Requiring the current stage to equal the saved index means each stage raises it at most
		// once.
		if(subtutoralClearIndex[tutoralIndex] < subTutoralIndex && tutoralIndex == Common.mainUserInfo.tutorialClearIndex) {
			Common.mainUserInfo.tutorialClearIndex = Common.mainUserInfo.tutorialClearIndex + 1;
		}

		// A button step happens when the next unused slot's sub-step equals the current one; the
		// bounds check stops after all 12 slots are used.
		if(showEventButtonIndex < eventButtonShowIndex.Length && eventButtonShowIndex[showEventButtonIndex] == subTutoralIndex) {

			bg.SetActive(true);	

			// Stage 0 sub-step 4 uses slot 0 without copying a button. It opens scroll_BG for the
			// player to scroll, and Update resumes once the view follows the last floor.
			if(Common.mainUserInfo.tutorialClearIndex == 0 && subTutoralIndex == 4) {
				scroll_BG.SetActive(true);
				back_bg.SetActive(false);
				tutorialTextPopup.SetActive(false);
				tutorialButtonPopup.SetActive(false);
				bg.SetActive(false);
				drillBG.SetActive(false);
				showEventButtonIndex ++;
			} else {

				if(Common.mainUserInfo.tutorialClearIndex == 0 && subTutoralIndex == 2 && bg.activeInHierarchy) {
					scroll_BG.SetActive(false);
					bg.SetActive(false);
					drillBG.SetActive(false);
				} else if(!bg.activeInHierarchy && drillBG.activeInHierarchy) {
					scroll_BG.SetActive(false);
					bg.SetActive(true);
					drillBG.SetActive(false);
				}

				if(bg.activeInHierarchy && drillBG.activeInHierarchy) {
					drillBG.SetActive(false);
				}

				// Stage 0 sub-step 12 switches the drill menu to tab 2, marks the Size part and
				// lays a copy of that tab, with its collider off, over the original.
				if(tutoralIndex == 0 && subTutoralIndex == 12) {
					InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().OnSelectedTab(
						InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().tabButtons[2],
						InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().tabButtons[2]);

					scroll_BG.SetActive(false);
					bg.SetActive(false);
					drillBG.SetActive(false);

					InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().SetTutorialBGTap(false);
					InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().SetTutorialBGItem(true, DrillPartsType.Size);

					GameObject target = InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().tabButtons[2];
					eventButton_UI = Instantiate(target, Vector3.zero, Quaternion.identity, tutoralButton.transform); 
					eventButton_UI.transform.position = target.transform.position;
					eventButton_UI.GetComponent<BoxCollider>().enabled = false;
					eventButton_UI.name = eventButton_UI.name.Replace("(Clone)", string.Empty);

				} else if(tutoralIndex == 0 && subTutoralIndex == 13) {
					InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().SetTutorialBGTap(false);
					InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().SetTutorialBGItem(false, DrillPartsType.Size);
				} else if((tutoralIndex == 1 && (subTutoralIndex == 3 || subTutoralIndex == 7))) {
					GameObject target = InGameManager._instance.unitMenu.GetComponent<UnitUpgradeMenuController>().gameObject.transform.Find("Layer/UnitSlotList/BaseScrollView/0").gameObject;
					eventButton_UI = Instantiate(target, Vector3.zero, Quaternion.identity, tutoralButton.transform); 
					eventButton_UI.transform.position = target.transform.position;
					eventButton_UI.GetComponent<UIButton>().enabled = false;
					eventButton_UI.GetComponent<BoxCollider>().enabled = false;
					eventButton_UI.transform.Find("EquipButton").GetComponent<BoxCollider>().enabled = false;
					eventButton_UI.transform.Find("OnUpgradeButton").GetComponent<BoxCollider>().enabled = false;
					eventButton_UI.GetComponent<UIButton>().onClick.Add(nextTutorialButton.onClick[0]);
					eventButton_UI.name = eventButton_UI.name.Replace("(Clone)", string.Empty);
						
				} else if(tutoralIndex == 2 && subTutoralIndex == 2) {
					GameObject target = InGameManager._instance.sellStoneMenu.GetComponent<SellStonMenuController>().gameObject.transform.Find("ScrollGroup/ScrollView/0").gameObject;
					eventButton_UI = Instantiate(target, Vector3.zero, Quaternion.identity, tutoralButton.transform); 
					eventButton_UI.transform.position = target.transform.position;
					eventButton_UI.GetComponent<UIButton>().enabled = false;
					eventButton_UI.GetComponent<BoxCollider>().enabled = false;
					eventButton_UI.transform.Find("OnAllSellButton").GetComponent<BoxCollider>().enabled = false;
					eventButton_UI.transform.Find("On10SellButton").GetComponent<BoxCollider>().enabled = false;
					eventButton_UI.GetComponent<UIButton>().onClick.Add(nextTutorialButton.onClick[0]);
					eventButton_UI.name = eventButton_UI.name.Replace("(Clone)", string.Empty);

				}

				tutorialTextPopup.SetActive(false);
				tutorialButtonPopup.SetActive(true);
				tutorialButtonPopupLabel.text = StringDatabase.GetString("TUTORIAL_" + tutoralIndex + "_" + subTutoralIndex);
				
				// SetEventButton reads showEventButtonIndex before the increment, so the index
				// names the slot being copied.
				SetEventButton(eventButtons[showEventButtonIndex]);

				showEventButtonIndex ++;
			}

		} else {
			// Stage 1 raises tutorialClearIndex to 2 at sub-step 8, so its last sub-step, 11,
			// plays the worker sequence instead of text.
			if(Common.mainUserInfo.tutorialClearIndex == 2 && subTutoralIndex == 11) {
				StartCoroutine(ShowWorker_New());
			} else if(Common.mainUserInfo.tutorialClearIndex == 4 && subTutoralIndex == 2) {
				EndTutorialAddReward();
			} else {

				// When drillBG is up without bg, bg replaces it, except at stage 0 sub-step 5,
				// where both are hidden.
				if(!bg.activeInHierarchy && drillBG.activeInHierarchy) {
					if(tutoralIndex == 0 && subTutoralIndex == 5) {
						bg.SetActive(false);
						drillBG.SetActive(false);
					} else {
						bg.SetActive(true);
						drillBG.SetActive(false);
					}
				}

				if(tutoralIndex == 3) {
					bg.SetActive(false);
				}

				tutorialTextPopup.SetActive(true);
				tutorialButtonPopup.SetActive(false);
				tutorialTextPopupLabel.text = StringDatabase.GetString("TUTORIAL_" + tutoralIndex + "_" + subTutoralIndex);

				// This step's text has the dia and coin clear rewards formatted in as its first
				// two arguments.
				if(tutoralIndex == 3 && subTutoralIndex == 1) {
					tutorialTextPopupLabel.text = string.Format(StringDatabase.GetString("TUTORIAL_" + tutoralIndex + "_" + subTutoralIndex), GameDataBase.GetInstance().tutorialClearRewardDia, GameDataBase.GetInstance().tutorialClearRewardCoin);
				}
			}

			// Runs only on text steps, after the popup is set; sub-step 8 turns the drill menu's
			// tab highlight on.
			if(tutoralIndex == 0  && subTutoralIndex == 8) {
				scroll_BG.SetActive(false);
				bg.SetActive(false);
				drillBG.SetActive(false);

				InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().SetTutorialBGTap(true);
				InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().SetTutorialBGItem(false, DrillPartsType.Size);

			} else if(tutoralIndex == 0 && (subTutoralIndex == 9 || subTutoralIndex == 10 || subTutoralIndex == 11)) {
				scroll_BG.SetActive(false);
				bg.SetActive(false);
				drillBG.SetActive(false);
				if(subTutoralIndex == 10) {
					InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().OnSelectedTab(
						InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().tabButtons[0],
						InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().tabButtons[0]);
				} else if(subTutoralIndex == 11) {
					InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().OnSelectedTab(
						InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().tabButtons[1],
						InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().tabButtons[1]);
				}
				InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().SetTutorialBGTap(false);
				if(subTutoralIndex == 9) {
					InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().SetTutorialBGItem(true, DrillPartsType.Screw);
					GameObject target = InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().tabButtons[2];
					eventButton_UI = Instantiate(target, Vector3.zero, Quaternion.identity, tutoralButton.transform); 
					eventButton_UI.transform.position = target.transform.position;
					eventButton_UI.GetComponent<BoxCollider>().enabled = false;
					eventButton_UI.name = eventButton_UI.name.Replace("(Clone)", string.Empty);
				} else if(subTutoralIndex == 10) {
					InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().SetTutorialBGItem(true, DrillPartsType.Base);
					GameObject target = InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().tabButtons[0];
					eventButton_UI = Instantiate(target, Vector3.zero, Quaternion.identity, tutoralButton.transform); 
					eventButton_UI.transform.position = target.transform.position;
					eventButton_UI.GetComponent<BoxCollider>().enabled = false;
					eventButton_UI.name = eventButton_UI.name.Replace("(Clone)", string.Empty);
				} else if(subTutoralIndex == 11) {
					InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().SetTutorialBGItem(true, DrillPartsType.Amp);
					GameObject target = InGameManager._instance.drillMenu.GetComponent<DrillUpgradeMenuController>().tabButtons[1];
					eventButton_UI = Instantiate(target, Vector3.zero, Quaternion.identity, tutoralButton.transform); 
					eventButton_UI.transform.position = target.transform.position;
					eventButton_UI.GetComponent<BoxCollider>().enabled = false;
					eventButton_UI.name = eventButton_UI.name.Replace("(Clone)", string.Empty);
				}
			}
		}
	}

	/// <summary>
	/// Copies the button under tutoralButton at the original's world position and wires the copy to
	/// nextTutorialButton's first click handler. Slots 1, 4 and 9 light a TutorialLine child; other
	/// slots pulse instead.
	/// </summary>
	public void SetEventButton(GameObject button)
	{
		eventButton = Instantiate(button, Vector3.zero, Quaternion.identity, tutoralButton.transform);
		eventButton.transform.position = button.transform.position;

		if(showEventButtonIndex == 1 || showEventButtonIndex == 4 || showEventButtonIndex == 9) {
			eventButton.transform.Find("TutorialLine").gameObject.SetActive(true);
		} else {
			// Pulse example: a local scale of (1, 1, 1) ping-pongs to (1.15, 1.15, 1.15) over 0.3
			// s.
			eventButton.AddComponent<TweenScale>();
			eventButton.GetComponent<TweenScale>().from = new Vector3(eventButton.transform.localScale.x, eventButton.transform.localScale.y, eventButton.transform.localScale.z);
			eventButton.GetComponent<TweenScale>().to = new Vector3(eventButton.transform.localScale.x + 0.15f, eventButton.transform.localScale.y + 0.15f, eventButton.transform.localScale.z + 0.15f);
			eventButton.GetComponent<TweenScale>().style = UITweener.Style.PingPong;
			eventButton.GetComponent<TweenScale>().duration = 0.3f;
			if(eventButton.GetComponent<UIPlaySound>() != null) {
				eventButton.GetComponent<UIPlaySound>().trigger = UIPlaySound.Trigger.OnPress;
			}
		}
		
		eventButton.GetComponent<UIButton>().enabled = true;
		if(eventButton.GetComponent<UIDragScrollView>() != null) {
			eventButton.GetComponent<UIDragScrollView>().enabled = false;
		}
		eventButton.GetComponent<UIButton>().onClick.Add(nextTutorialButton.onClick[0]);
		
		// Removes the "(Clone)" suffix that Unity adds, so the copy carries the original's name.
		eventButton.name = eventButton.name.Replace("(Clone)", string.Empty);
	}

	public void DestroyEventButton()
	{
		// Unity reports destroyed objects as null, so this returns early once both copies are
		// gone.
		if(eventButton == null && eventButton_UI == null) return;

		Destroy(eventButton_UI);
		Destroy(eventButton);
		
		Transform[] children = tutoralButton.transform.GetComponentsInChildren<Transform>(true);
		if(children != null)
		{
			// Starting at 1 skips tutoralButton's own transform, which GetComponentsInChildren
			// returns first; the controller's own transform is kept if it sits below.
			for (int i = 1; i < children.Length; ++i){
				if (children[i] != transform) {
					Destroy(children[i].gameObject);
				}
			}
		}

		// Runs while the indexes still name the step being left, so leaving stage 0 sub-step 12
		// upgrades the first drill list item.
		if(tutoralIndex == 0 && subTutoralIndex == 12) {
			InGameManager._instance.drillMenu.transform.Find("UpLayer/ScrollView/0").GetComponent<DrillUpgradeListItemController>().OnUpgradeButton();
		}
	}

	public void AddEventButtonList(int index, GameObject button)
	{
		// Assigning by key overwrites the null placeholder that StartTutoral set.
		eventButtons[index] = button;
	}

	IEnumerator AddGoFloor()
	{
		yield return new WaitForSeconds(0.5f);
		InGameManager._instance.OnAddFloor();
	}

	/// <summary>
	/// Used in place of OnClickNextTutoral's advance for one step. The drill runs fast for 2.5 s
	/// behind back_bg with no popup; then it stops, the sub-step moves on and its text shows.
	/// </summary>
	IEnumerator Go1Floor()
	{
		isTutorialFastDrill = true;
		isTutorialDrillStop = false;
		bg.SetActive(false);
		drillBG.SetActive(false);
		back_bg.SetActive(true);
		tutorialTextPopup.SetActive(false);
		tutorialButtonPopup.SetActive(false);

		yield return new WaitForSeconds(2.5f);
		
		isTutorialFastDrill = false;
		bg.SetActive(false);
		drillBG.SetActive(false);
		back_bg.SetActive(true);
		subTutoralIndex++;
		tutorialTextPopup.SetActive(true);
		tutorialButtonPopup.SetActive(false);
		tutorialTextPopupLabel.text = StringDatabase.GetString("TUTORIAL_" + tutoralIndex + "_" + subTutoralIndex);
		isTutorialDrillStop = true;

		yield break;
	}

	/// <summary>
	/// Plays Ceremony_0 on the worker for 2 s, then restores the backgrounds much as
	/// OnClickNextTutoral does. At stage 0 sub-step 5, however, drillBG stays on. Finally, the
	/// current step's text shows.
	/// </summary>
	IEnumerator ShowWorker()
	{
		worker.SetActive(true);
		unitAnimator.Play("Ceremony_0");
		yield return new WaitForSeconds(2);
		worker.SetActive(false);
		
		if(!bg.activeInHierarchy && drillBG.activeInHierarchy) {
			if(tutoralIndex == 0 && subTutoralIndex == 5) {
				bg.SetActive(false);
				drillBG.SetActive(true);
			} else {
				bg.SetActive(true);
				drillBG.SetActive(false);
			}
		}

		tutorialTextPopup.SetActive(true);
		tutorialButtonPopup.SetActive(false);
		tutorialTextPopupLabel.text = StringDatabase.GetString("TUTORIAL_" + tutoralIndex + "_" + subTutoralIndex);

		yield break;
	}
	
	/// <summary>
	/// Demonstrates mining with the first unit on the current floor after moving to the bottom
	/// floor. It shows three balloons of 100, 1.2 s apart, then 0 with a ceremony, and credits 20
	/// to stone count 0 and to the mining mission. The step's text appears after 5.3 s in total.
	/// </summary>
	IEnumerator ShowWorker_New()
	{
		InGameManager._instance.OnMoveBottomFloor();

		bg.SetActive(false);
		drillBG.SetActive(false);
		scroll_BG.SetActive(false);
		tutorialTextPopup.SetActive(false);
		tutorialButtonPopup.SetActive(false);

		if(InGameManager._instance.uiRoot.fitWidth) {
			show_unit_BG.transform.localPosition = new Vector3(show_unit_BG.transform.localPosition.x, 10.0f, show_unit_BG.transform.localPosition.z);
		}

		show_unit_BG.SetActive(true);
		// Indexing by currentFloor - 1 requires currentFloor of at least 1. The unit's own stone
		// popup is paused during the demo and turned back on at the end.
		InGameManager._instance.floorGroundConts[Common.mainUserInfo.currentFloor - 1].units[0][0].isRunStonePopup = false;

		yield return new WaitForSeconds(0.5f);

		InGameManager._instance.floorGroundConts[Common.mainUserInfo.currentFloor - 1].units[0][0].StonePopupBalloom(100);

		yield return new WaitForSeconds(1.2f);
		
		InGameManager._instance.floorGroundConts[Common.mainUserInfo.currentFloor - 1].units[0][0].StonePopupBalloom(100);

		yield return new WaitForSeconds(1.2f);
		
		InGameManager._instance.floorGroundConts[Common.mainUserInfo.currentFloor - 1].units[0][0].StonePopupBalloom(100);

		yield return new WaitForSeconds(1.2f);
		
		InGameManager._instance.floorGroundConts[Common.mainUserInfo.currentFloor - 1].units[0][0].StonePopupBalloom(0);
		InGameManager._instance.floorGroundConts[Common.mainUserInfo.currentFloor - 1].units[0][0].OnCreateCeremony();
		Common.mainUserInfo.missionTotalMiningCount += 20;
		Common.mainUserInfo.stoneCounts[0] += 20;
		MissionManager.Instance.CheckSingleMissionData(MissionType.TotalMiningCount);

		yield return new WaitForSeconds(1.2f);

		InGameManager._instance.floorGroundConts[Common.mainUserInfo.currentFloor - 1].units[0][0].isRunStonePopup = true;

		tutorialTextPopup.SetActive(true);
		tutorialButtonPopup.SetActive(false);
		tutorialTextPopupLabel.text = StringDatabase.GetString("TUTORIAL_" + tutoralIndex + "_" + subTutoralIndex);
		
		show_unit_BG.SetActive(false);
		
		yield break;
	}

	/// <summary>
	/// Hides every overlay, raises tutorialClearIndex from 4 to 5 and shows the coin, dia and
	/// mission-alarm effects. ResetTutorial is called one second later, so the effects play first.
	/// </summary>
	void EndTutorialAddReward()
	{
		isTutorialDrillStop = false;
		bg.SetActive(false);
		drillBG.SetActive(false);
		scroll_BG.SetActive(false);
		back_bg.SetActive(false);
		tutorialTextPopup.SetActive(false);
		tutorialButtonPopup.SetActive(false);
		Common.mainUserInfo.tutorialClearIndex ++;
		coinEffect.SetActive(true);
		diaEffect.SetActive(true);
		InGameManager._instance.missionCompleteAlarmBalloom.SetActive(true);
		Invoke("ResetTutorial", 1.0f);
	}
}
