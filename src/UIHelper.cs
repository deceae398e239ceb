using UnityEngine;
using System.Collections.Generic;

public class UIHelper : MonoBehaviour {
	/// <summary>
	/// RGB값을 0.0 ~ 1.0 으로 리턴해줌
	/// NGUI UISprite.color는 0.0 ~ 1.0 의 값으로 지정
	/// </summary>
	/// <returns>The from binary.</returns>
	/// <param name="r">The red component.</param>
	/// <param name="g">The green component.</param>
	/// <param name="b">The blue component.</param>
	/// <param name="a">The alpha component.</param>
	public static Color ColorPercentFromBinary(float r,float g,float b, float a = 255.0f) {
		// Converts 0–255 channel values into Unity's 0–1 range. For example, 255 gives 1.0 and 51
		// gives 0.2. Alpha defaults to opaque.
		return new Color(r/255.0f,g/255.0f,b/255.0f,a/255.0f);
	}
	
	/// <summary>
	/// Ises the playing tweener.
	/// </summary>
	/// <param name="tweenerObjectRoot">Tweener object root.</param>
	/// <param name="isChild">If set to <c>true</c> is child.</param>
	public static void IsPlayingTweener(GameObject tweenerObjectRoot, bool isChild = true) {
		if(null == tweenerObjectRoot || null == tweenerObjectRoot.transform) {
			return;
		}
		
		// tweenereffect init;
		UITweener[] uit = tweenerObjectRoot.GetComponents<UITweener>();
		// Plays forward, then rewinds, so the tween runs from its start whichever way it last played.
		foreach(UITweener u in uit) {			
			u.PlayForward();
			u.ResetToBeginning();
			u.enabled = true;
		}
		
		if(isChild == false)
			return;
		
		foreach(Transform t in tweenerObjectRoot.transform) {
			// Children are handled with ResetForwardTweener, not this method, so they are rewound
			// rather than played.
			ResetForwardTweener(t.gameObject);
		}
	}
	
	/// <summary>
	/// Resets the forward tweener.
	/// </summary>
	/// <param name="tweenerObjectRoot">Tweener object root.</param>
	/// <param name="isChild">If set to <c>true</c> is child.</param>
	public static void ResetForwardTweener(GameObject tweenerObjectRoot, bool isChild = true) {
		if(null == tweenerObjectRoot || null == tweenerObjectRoot.transform) {
			return;
		}
		
		// tweenereffect init;
		UITweener[] uit = tweenerObjectRoot.GetComponents<UITweener>();
		// PlayForward sets the direction, then ResetToBeginning snaps to the start. The tween then
		// runs forward from there.
		foreach(UITweener u in uit) {			
			u.enabled = true;
			u.PlayForward();
			u.ResetToBeginning();
		}
		
		if(isChild == false)
			return;
		
		foreach(Transform t in tweenerObjectRoot.transform) {
			ResetForwardTweener(t.gameObject);
		}
	}
	
	/// <summary>
	/// Alls the enable tweener.
	/// </summary>
	/// <param name="tweenerObjectRoot">Tweener object root.</param>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	/// <param name="isAllChild">If set to <c>true</c> is all child.</param>
	public static void AllEnableTweener(GameObject tweenerObjectRoot, bool enable = true, bool isAllChild = true) {
		if(null == tweenerObjectRoot || null == tweenerObjectRoot.transform) {
			return;
		}
		
		// tweenereffect init;
		UITweener[] uit = tweenerObjectRoot.GetComponents<UITweener>();
		foreach(UITweener u in uit) {			
			u.enabled = enable;
			if(enable) {
				u.PlayForward();
				u.ResetToBeginning();
			}
		}
		
		if(isAllChild == false)
			return;
		
		foreach(Transform t in tweenerObjectRoot.transform) {
			// isAllChild is not passed on. Deeper levels use its default of true, so the whole
			// subtree is affected.
			AllEnableTweener(t.gameObject, enable);
		}
	}
	
	
	/// <summary>
	/// Resets the reverse tweener.
	/// </summary>
	/// <param name="tweenerObjectRoot">Tweener object root.</param>
	/// <param name="isChild">If set to <c>true</c> is child.</param>
	public static void ResetReverseTweener(GameObject tweenerObjectRoot, bool isChild = true) {
		if(null == tweenerObjectRoot || null == tweenerObjectRoot.transform) {
			return;
		}
		
		// tweenereffect init;
		UITweener[] uit = tweenerObjectRoot.GetComponents<UITweener>();
		foreach(UITweener u in uit) {		
			u.enabled = true;			
			// No rewind here, so the tween reverses from wherever it currently is.
			u.PlayReverse();
		}

		if(isChild == false)
			return;
		
		foreach(Transform t in tweenerObjectRoot.transform) {
			ResetReverseTweener(t.gameObject);
		}
	}
	
	/// <summary>
    /// WorldSpace 오브젝트를 ViewPort으로 변환해주는 함수.
    /// hp,mp 바들의 viewport를 맞추기위한 변환식
    /// </summary>
    /// <param name="worldPosition">World position.</param>
    public static Vector3 GetPositionToUIViewPort(Vector3 worldPosition)
    {
        // Both tagged cameras must exist in the scene. Converts from the battle camera's viewport
        // to the UI camera's world space.
        Camera targetCamera 	= GameObject.FindWithTag("BattleBackUserCamera").GetComponent<Camera>();
        Camera uiCamera 		= GameObject.FindWithTag("BattleMainUICamera").GetComponent<Camera>();

        Vector3 normalizedPosition = targetCamera.WorldToViewportPoint(worldPosition);

        return uiCamera.ViewportToWorldPoint(normalizedPosition);

    }
	
	public static void RemoveAllObjectFromGrid(UIGrid targetGrid) {
		// Destroy is deferred, so the children are still present while this loop indexes them. The
		// grid's list is cleared afterwards.
		for(int i = 0; i < targetGrid.GetChildList().Count; i++) {
			Destroy(targetGrid.GetChild(i).gameObject);
		}
		targetGrid.GetChildList().Clear();
	}
	
	public static void ChangeColorButtonsFromGrid(UIGrid targetGrid, Color color) {
		for(int i = 0; i < targetGrid.GetChildList().Count; i++) {
			targetGrid.GetChild(i).Find("BG").GetComponent<UISprite>().color = color;
		}
	}
	
	/// <summary>
	/// The method named must take exactly one parameter, which is filled from value. value must not
	/// be null, because its type is read. Keep the returned delegate and pass it back as
	/// removeDelegte to replace the handler later.
	/// </summary>
	public static EventDelegate AddOnClickEventForNGUI( MonoBehaviour target, UIButton btn, string method, object value , EventDelegate removeDelegte = null ) {
		if( removeDelegte != null )
		{
			EventDelegate.Remove( btn.onClick, removeDelegte );
		}
		EventDelegate ed = new EventDelegate( target, method );
		EventDelegate.Parameter param = new EventDelegate.Parameter();
		param.value = value;
		param.expectedType = value.GetType();
		ed.parameters[0] = param;
		EventDelegate.Add( btn.onClick, ed );
		return ed;
	}
	
}
