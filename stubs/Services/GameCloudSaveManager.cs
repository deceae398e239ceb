// Stand-in for the maker's cloud-save SDK (GameCloudSaveManager): the "cloud" is the local save,
// so after sign-in the user's save is loaded again from it.
using UnityEngine;

public class GameCloudSaveManager : SA.Common.Pattern.Singleton<GameCloudSaveManager>
{
    public void Initialize()
    {
        Common.mainUserInfo.LoadData();
    }
}
