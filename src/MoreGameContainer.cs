/*
 * Builds a "more games" panel. It copies background textures from MoreGameManager, picks up to 12
 * distinct packages at random and adds one grid item per package. When closed, it notifies a
 * listener through SendMessage. Each item gets this object and "OnClose", so tapping an item
 * closes the panel just like the close path.
 */
using UnityEngine;
using System;


/// <summary>
/// One advertised game: the store identifiers for each platform, an image address and the texture
/// shown behind the item.
/// </summary>
[Serializable]
public class MoreGamePackage
{
	public string aosPackage;
	public string iosAppID;
	public string imageURL;

	public Texture2D itemBGTexture;
}

public class MoreGameContainer : MonoBehaviour
{
	public GameObject moreGameItemContainerPrefab;

	public UITexture	mainBGTexture;
	public UITexture	closeBGTexture;
	public UITexture	moreBGTexture;
	public UITexture	startBGTexture;

	public GameObject closeButton;
	public GameObject moreButton;
	public GameObject startButton;

	public UIGrid		itemGrid;

	private GameObject			eventListenerObject;
	private string				listenerFuncName;

	public void SetMoreGame( GameObject eventListenerObject, string listenerFuncName )
	{
		this.eventListenerObject	= eventListenerObject;
		this.listenerFuncName		= listenerFuncName;


		mainBGTexture.mainTexture = MoreGameManager.Instance.mainBGTexture;
		
		closeBGTexture.mainTexture = MoreGameManager.Instance.closeBGTexture;
		
		moreBGTexture.mainTexture = MoreGameManager.Instance.moreBGTexture;

		startBGTexture.mainTexture = MoreGameManager.Instance.startBGTexture;


		//람딤 번호 출력
		int[] suffleArray;

		// Caps the panel at 12 items; with fewer packages every one is shown once.
		if ( MoreGameManager.Instance.moreGamePackages.Count >= 12 )
		{
			suffleArray = new int[12];
		}
		else
		{
			suffleArray = new int[MoreGameManager.Instance.moreGamePackages.Count ];
		}

		// Draws indexes until each slot differs from the earlier ones. Example with Count 3: draws
		// 2, 2 match, i-- makes the loop redraw slot 1. With Count 0 the array is empty and no
		// item is added.
		for( int i = 0; i < suffleArray.Length; i++ )
		{
			suffleArray[i] = UnityEngine.Random.Range( 0, MoreGameManager.Instance.moreGamePackages.Count );

			for( int j = 0; j < i; j++ )
			{
				if( suffleArray[i] == suffleArray[j] )
				{
					i--;
				}
			}
		}

		for( int i = 0; i < suffleArray.Length; i++ )
		{
			GameObject itemContainer = NGUITools.AddChild( itemGrid.gameObject, moreGameItemContainerPrefab );
			itemContainer.GetComponent<MoreGameItemContainer>().SetItem( MoreGameManager.Instance.moreGamePackages[ suffleArray[i] ], gameObject, "OnClose" );
		}

		// Moves the close button down and the more and start buttons up by 70 pixels on that
		// device.
		if ( PlatformToolsManager.Instance.isiPhoneXDevice )
		{
			closeButton.GetComponent< UIAnchor >().pixelOffset = new Vector2( closeButton.GetComponent< UIAnchor >().pixelOffset.x, closeButton.GetComponent< UIAnchor >().pixelOffset.y - 70.0f );
			moreButton.GetComponent< UIAnchor >().pixelOffset = new Vector2( moreButton.GetComponent< UIAnchor >().pixelOffset.x, moreButton.GetComponent< UIAnchor >().pixelOffset.y + 70.0f );
			startButton.GetComponent< UIAnchor >().pixelOffset = new Vector2( startButton.GetComponent< UIAnchor >().pixelOffset.x, startButton.GetComponent< UIAnchor >().pixelOffset.y + 70.0f );
		}

		itemGrid.Reposition();
	}

	public void OnClickMore()
	{
		PlatformToolsManager.Instance.OpenMoregame();
	}

	/// <summary>
	/// The listener is called with no argument; a null object or empty name skips the call, but the
	/// panel is still destroyed.
	/// </summary>
	public void OnClose()
	{
		Common.isFirstShowMoreGame = true;

		if( eventListenerObject != null && listenerFuncName != string.Empty )
		{
			eventListenerObject.SendMessage( listenerFuncName, SendMessageOptions.DontRequireReceiver );
		}

		Destroy( gameObject );
	}
}
