// Stand-in for the maker's leaderboard/achievement SDK (SocialManager): reports the player's real
// progress to the game service (UM_GameServiceManager), keyed by the SocialAchievementType name.
using UnityEngine;

public class SocialManager : SA.Common.Pattern.Singleton<SocialManager>
{
    public void UpdateLeaderBoard(SocialAchievementType type)
    {
        UM_GameServiceManager.Instance.SubmitScore(type.ToString(), GetProgress(type));
    }

    public void UpdateAchievementDatas(SocialAchievementType type)
    {
        UM_GameServiceManager.Instance.ReportAchievement(type.ToString(), GetProgress(type));
    }

    // TotalFloor: floors dug. StackMining: stones mined in total.
    long GetProgress(SocialAchievementType type)
    {
        if (type == SocialAchievementType.TotalFloor)
            return Common.mainUserInfo.currentFloor;

        return (long)Common.mainUserInfo.missionTotalMiningCount;
    }
}
