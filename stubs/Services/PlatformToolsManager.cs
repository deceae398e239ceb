// Stand-in for the maker's device/platform SDK (PlatformToolsManager): device facts come from the
// Screen, the store page opens through Application.OpenURL, and no other app is installed.
using UnityEngine;

public class PlatformToolsManager : SA.Common.Pattern.Singleton<PlatformToolsManager>
{
    public const string MoreGameURL = "https://example.com/store/developer";

    public bool isiPhoneXDevice = false;
    public bool isDeviceResolutionHigh = false;

    // Read once at start-up: the game lowers the resolution later (InGameManager.ChangeQuality).
    // iPhone X-shaped: 19.5:9 or taller (1125x2436). High resolution: 1440 pixels or more across.
    public void Initialize()
    {
        int shortSide = Mathf.Min(Screen.width, Screen.height);
        int longSide = Mathf.Max(Screen.width, Screen.height);

        isiPhoneXDevice = shortSide > 0 && (float)longSide / shortSide >= 2.16f;
        isDeviceResolutionHigh = shortSide >= 1440;
    }

    public void OpenMoregame()
    {
        Application.OpenURL(MoreGameURL);
    }

    public bool IsAppInstalled(string package)
    {
        return false;
    }
}
