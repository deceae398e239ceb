/*
 * Plain data holder pairing a creation time with a reward type and value.
 */
using UnityEngine;

public class ChestData
{
    public float createTime;
    public int rewardType;
    public ulong rewardValue;
}
