using UnityEngine;

/// <summary>
/// Stone mound on a cave floor. Each tap takes damage off the floor's StoneMountData; when it
/// breaks it pays stones and hides.
/// </summary>
public class StoneMountController : MonoBehaviour
{
    public int floorIndex;
    public StoneMountData stoneMountData;

    /// <summary>
    /// A mound starts at 100 damage, so 10 per tap breaks it in ten taps.
    /// </summary>
    public float damagePerTouch = 10f;
    /// <summary>
    /// A broken mound pays this many seconds of the miners' current output of every stone.
    /// </summary>
    public float rewardMiningTime = 60f;

    public GameObject hitEffect;

    public void OnJackingStoneMount(Vector3 hitPoint)
    {
        if (stoneMountData == null || stoneMountData.currentDamage <= 0)
            return;

        stoneMountData.currentDamage -= damagePerTouch;

        if (null != hitEffect)
        {
            hitEffect.transform.position = hitPoint;
            hitEffect.SetActive(false);
            hitEffect.SetActive(true);
        }

        if (stoneMountData.currentDamage > 0)
            return;

        // Rate per stone is totalMiningCountPerSec times currentFloor, as in the mining tick.
        // Example: rate 0.5 on floor 20 for 60 seconds gives 600 stones. With no miners it
        // still pays 10 of stone 0.
        InGameManager ingameManager = InGameManager._instance;
        ulong total = 0;
        for (int i = 0; i < Common.MaxStoneCount; i++)
        {
            ulong count = (ulong)(ingameManager.totalMiningCountPerSec[i] * Common.mainUserInfo.currentFloor * rewardMiningTime);
            Common.mainUserInfo.stoneCounts[i] += count;
            total += count;
        }

        if (total == 0)
        {
            Common.mainUserInfo.stoneCounts[0] += 10;
        }

        ingameManager.ForceTotalStoneUpdate();
        for (int i = 0; i < Common.MaxStoneCount; i++)
        {
            ingameManager.totalStoneCounts[i].SetValue(Common.mainUserInfo.stoneCounts[i]);
        }

        SoundManager.Instance.PlaySFX("std_treasurebox_open");

        // The spent data is dropped by the next EventManager.GetStoneMountData for this floor.
        stoneMountData = null;
        gameObject.SetActive(false);
    }
}
