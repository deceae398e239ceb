/*
 * Plain data holder for a creation time and a current damage value.
 */
using UnityEngine;

public class StoneMountData
{
    public float createTime;
    public float currentDamage;
}
