/*
 * Fills one entry of the more-games list from a package and the shared textures held by
 * MoreGameManager. It keeps the listener object and function name it is given.
 */
using UnityEngine;

public class MoreGameItemContainer : MonoBehaviour
{
    public UITexture backBGTexture;
    public UITexture ItemBGTexture;
    public UITexture GotItTexture;
    public GameObject gotItButton;

    MoreGamePackage moreGamePackage;
    GameObject eventListenerObject;
    string listenerFuncName;

    public void SetItem(MoreGamePackage moreGamePackage, GameObject eventListenerObject, string listenerFuncName)
    {
        this.moreGamePackage = moreGamePackage;
        this.eventListenerObject = eventListenerObject;
        this.listenerFuncName = listenerFuncName;

        backBGTexture.mainTexture = MoreGameManager.Instance.itemBackBGTexture;
        ItemBGTexture.mainTexture = moreGamePackage.itemBGTexture;
        GotItTexture.mainTexture = MoreGameManager.Instance.gotItTexture;

        // The "got it" button shows only when the package's aosPackage is reported as installed on
        // the device.
        gotItButton.SetActive(PlatformToolsManager.Instance.IsAppInstalled(moreGamePackage.aosPackage));
    }

    public void OnClickItem()
    {
    }
}
