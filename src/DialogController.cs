using UnityEngine;
using System;

/// <summary>
/// Pop-up dialog with one or two buttons. Each call to CreateDialog makes a new instance from the
/// prefab, and closing the dialog destroys that instance.
/// </summary>
public class DialogController : MonoBehaviour {
	public enum DialogType {
		MB_OK,
		MB_OKCANCEL,
		Size
	}
	
	public UILabel title;
	public UILabel context;
	public GameObject confirmButton;
	public GameObject cancelButton;
	public GameObject moreGameButton;
	public UIGrid buttonsGrid;
	
	System.Action confirmCallBack;
	System.Action cancelCallBack;
	
	private DialogType dialogType = DialogType.MB_OK;
	
	public bool isShow{
		get{ return this.gameObject.activeInHierarchy; }
	}
	
	void Awake(){
	}
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Create the dialog.
	/// 
	/// confirmButtonName, cancelButtonName 
	/// if (dialogtype  == MB-OK),  confirmButtonName would be ignored.
	/// if you want hide the button. to pass the string.empty for arguments.
	/// 
	/// </summary>
	/// <param name="dialogType">Dialog type.</param>
	/// <param name="title">Title.</param>
	/// <param name="context">Context.</param>
	/// <param name="confirmCallback">Confirm callback.</param>
	/// <param name="cancelCallback">Cancel callback.</param>
	/// <param name="confirmButtonName">Confirm button name.</param>
	/// <param name="isExitGame">If set to <c>true</c> exit game..</param>
	/// <param name="cancelButtonName">Cancel button name.</param>
	public static void CreateDialog( DialogType dialogType, string title, string context, System.Action confirmCallback = null,System.Action cancelCallback = null, string confirmButtonName = "", bool isExitGame = false, string cancelButtonName = "" ) { 

		//튜토리얼 진행중에는 다이알로그창 열지 않음
		if (Common.mainUserInfo.tutorialClearIndex < 5) {
			// While the tutorial index is below 5, no dialog is created and neither callback ever
			// runs, so callers must not depend on them.
			return;
		}
		
		GameObject prefabObj = Common.ResourceLoad("Prefabs/UI/DialogController", FileType.prefab, true) as GameObject;
		GameObject uiRoot = GameObject.Find("UI Root");
		
		// 제일 앞으로 오려면 부모로 한번 보낸 다음에 넣어야함.
		prefabObj.GetComponent<DialogController>().dialogType = dialogType;
		// The instance is parented under "UI Root" so that it draws in front of the rest of the
		// interface. The prefab's dialogType is set before cloning so the copy starts with the
		// right type.
		prefabObj = Instantiate( prefabObj, uiRoot.transform);
		prefabObj.GetComponent<DialogController>().OpenDialog( dialogType, title, context, confirmCallback, cancelCallback, confirmButtonName, isExitGame, cancelButtonName );
	}
	
	
	/// <summary>
	/// Same as CreateDialog, but without the tutorial check, and always with the default button
	/// labels and no more-game button.
	/// </summary>
	public static void CreateDialogFromIntro( DialogType dialogType, string title, string context, System.Action confirmCallback = null,System.Action cancelCallback = null) {
		
		GameObject prefabObj = Common.ResourceLoad("Prefabs/UI/DialogController", FileType.prefab, true) as GameObject;
		GameObject uiRoot = GameObject.Find("UI Root");
		
		// 제일 앞으로 오려면 부모로 한번 보낸 다음에 넣어야함.
		prefabObj.GetComponent<DialogController>().dialogType = dialogType;
		prefabObj = Instantiate( prefabObj, uiRoot.transform);
		prefabObj.GetComponent<DialogController>().OpenDialog( dialogType, title, context, confirmCallback, cancelCallback, string.Empty, false, string.Empty );
	}
	
	public void OpenDialog(DialogType dialogType, string title, string context, System.Action confirmFunc, System.Action cancelFunc = null, string confirmButtonName = "", bool exitGame = false, string cancelButtonName = "") {

		// 창 열릴때 mp3 재생
		SoundManager.Instance.PlaySFX("std_open_dialog");

		this.dialogType = dialogType;

		// Tweeners are rewound before the object is activated, so the open animation replays every
		// time.
		UIHelper.ResetForwardTweener(gameObject);
		gameObject.SetActive(true);
		
		// ok(go) => okcancle
		cancelButton.SetActive(dialogType == DialogType.MB_OKCANCEL);
		// The cancel button only shows for MB_OKCANCEL. The grid is repositioned afterwards so the
		// remaining buttons are re-laid out.
		this.title.text = title;
		this.context.text = context;
		confirmCallBack = confirmFunc;
		cancelCallBack = cancelFunc;
		
		buttonsGrid.repositionNow = true;
		
		// customize confirm button name
		if(confirmButtonName != string.Empty){
			confirmButton.transform.GetComponentInChildren<UILabel>().text = confirmButtonName;
		}else{
			confirmButton.transform.GetComponentInChildren<UILabel>().text = StringDatabase.GetString( "UI_DialogBox_Confirm" );
		}
		
		//customize cancel button name
		if(cancelButtonName != string.Empty){
			cancelButton.transform.GetComponentInChildren<UILabel>(true).text = cancelButtonName;
		}else{
			cancelButton.transform.GetComponentInChildren<UILabel>(true).text = StringDatabase.GetString( "UI_DialogBox_Cancel" );
		}
		
        // 겜종료에서만 more game 버튼이 보이고 나머지에선 숨김
        if(exitGame){
            // The more-game button is shown only for the exit-game dialog.
            moreGameButton.gameObject.SetActive(true);
        }else{
            moreGameButton.gameObject.SetActive(false);
        }
	}
	
	/// <summary>
	/// The callback runs before the dialog is destroyed, so it can still read this dialog's state.
	/// </summary>
	public void OnConfirmButton() {
		if(confirmCallBack != null)
			confirmCallBack();
		
		DialogClose();
	}
	
	public void OnCancelButton() {

		if(cancelCallBack != null)
			cancelCallBack();
		
		DialogClose();
	}
	
	/// <summary>
	/// The in-game black mask is re-enabled whenever an InGameManager exists, then the dialog
	/// object is destroyed.
	/// </summary>
	private void DialogClose(){
		if(InGameManager._instance != null)
			InGameManager._instance.blackMask.SetActive(true);
		
		gameObject.SetActive(false);

		Destroy(gameObject);
	}
	
	/// <summary>
	/// With no InGameManager the method returns early and the dialog stays open.
	/// </summary>
	public void OnMoreGame(){
		if(InGameManager._instance != null)
			InGameManager._instance.OnClickMoreGame();
		else
			return;
		
		DialogClose();
	}
	
	/// <summary>
	/// Back key: OK/Cancel cancels. OK confirms only when a confirm callback exists and cancels
	/// otherwise. Any other type cancels.
	/// </summary>
	public void AndroidBackKey()
	{
		if (dialogType == DialogType.MB_OKCANCEL)
		{
			SoundManager.Instance.PlaySFX("sys_back_button");
			OnCancelButton();
		}
		else if (dialogType == DialogType.MB_OK)
		{
			if (confirmCallBack != null)
			{
				SoundManager.Instance.PlaySFX("sys_button");
				OnConfirmButton();
			}
			else
			{
				SoundManager.Instance.PlaySFX("sys_back_button");
				OnCancelButton();
			}
		}
		else
		{
			SoundManager.Instance.PlaySFX("sys_back_button");
			OnCancelButton();
		}
		
	}
}
