using UnityEngine;

/// <summary>
/// One dug floor of the cave. InGameManager keeps ten of these and moves them from floor to floor
/// as the camera scrolls; each shows the equipped miners and the floor's chest or stone mound.
/// </summary>
public class CaveGroundController : MonoBehaviour
{
    /// <summary>
    /// Floor shown by this object, the argument of the last ResetFloor.
    /// </summary>
    public int floorIndex = -1;

    /// <summary>
    /// Miner of each unit per slot, [slotIndex][unitIndex]. A miner is made the first time its unit
    /// is equipped in that slot, and only the equipped one is shown.
    /// </summary>
    public UnitController[][] units;

    public Transform[] unitSlots;
    public GameObject[] groundModels;

    /// <summary>
    /// Direct child on the Chest layer, so a tap reaches this object through its parent.
    /// </summary>
    public GameObject chestObject;
    public StoneMountController stoneMount;

    ChestData chestData;

    /// <summary>
    /// With isCreate the slot arrays are made and the chest and mound hidden; every call then
    /// refreshes the miners from the unit slots.
    /// </summary>
    public void Initialize(bool isCreate = true)
    {
        if (isCreate)
        {
            units = new UnitController[unitSlots.Length][];
            for (int i = 0; i < unitSlots.Length; i++)
            {
                units[i] = new UnitController[GameDataBase.GetInstance().unitDatabase.Count];
            }

            chestObject.SetActive(false);
            stoneMount.gameObject.SetActive(false);
        }

        ResetUnits();
    }

    /// <summary>
    /// Moves this object to a floor. Only floors already dug (0 to currentFloor - 1) are shown;
    /// the rest are hidden, since callers also pass floors above the top and below the drill.
    /// </summary>
    public void ResetFloor(int floorIndex)
    {
        this.floorIndex = floorIndex;
        transform.localPosition = new Vector3(0, -InGameManager.FloorHeight * floorIndex, 0);

        bool isOpen = floorIndex >= 0 && floorIndex < Common.mainUserInfo.currentFloor;
        gameObject.SetActive(isOpen);
        if (!isOpen)
            return;

        for (int i = 0; i < groundModels.Length; i++)
        {
            groundModels[i].SetActive(i == floorIndex % groundModels.Length);
        }

        ResetUnits();

        // The first chest and mound of the tutorial are forced on the newest floor, where the
        // camera is, and the flag is cleared once used.
        EventManager eventManager = InGameManager._instance.eventManager;
        bool isNewestFloor = floorIndex == Common.mainUserInfo.currentFloor - 1;

        bool isFirstChest = Common.isStartTutorialCreateChest && isNewestFloor;
        chestData = eventManager.GetChestData(floorIndex, isFirstChest);
        if (isFirstChest)
            Common.isStartTutorialCreateChest = false;

        chestObject.SetActive(chestData != null);

        // A floor holds a chest or a mound, not both.
        StoneMountData stoneMountData = null;
        if (chestData == null)
        {
            bool isFirstStoneMount = Common.isStartTutorialCreateStoneMount && isNewestFloor;
            stoneMountData = eventManager.GetStoneMountData(floorIndex, isFirstStoneMount);
            if (isFirstStoneMount)
                Common.isStartTutorialCreateStoneMount = false;
        }

        stoneMount.floorIndex = floorIndex;
        stoneMount.stoneMountData = stoneMountData;
        stoneMount.gameObject.SetActive(stoneMountData != null);
    }

    /// <summary>
    /// Shows the equipped miner of each slot. Miners are made and set up only while this object is
    /// active, because UnitController.InitData needs the animator found in its Awake.
    /// </summary>
    void ResetUnits()
    {
        if (!gameObject.activeInHierarchy)
            return;

        for (int slot = 0; slot < units.Length; slot++)
        {
            int unitIndex = Common.mainUserInfo.unitIndexInSlots[slot];

            for (int i = 0; i < units[slot].Length; i++)
            {
                if (units[slot][i] != null && i != unitIndex)
                    units[slot][i].gameObject.SetActive(false);
            }

            // -1 is an empty slot and -10 a locked one.
            if (unitIndex < 0)
                continue;

            if (units[slot][unitIndex] == null)
            {
                GameObject obj = Instantiate(Common.ResourceLoad(ResourcePath.UnitPrefabsPath + "Worker_" + unitIndex, FileType.prefab), unitSlots[slot]) as GameObject;
                obj.transform.localPosition = Vector3.zero;
                units[slot][unitIndex] = obj.GetComponent<UnitController>();
            }

            units[slot][unitIndex].gameObject.SetActive(true);
            units[slot][unitIndex].InitData(GameDataBase.GetInstance().unitDatabase[unitIndex]);
        }
    }

    /// <summary>
    /// The floor just dug: its miners play the ceremony.
    /// </summary>
    public void NewOpenCave()
    {
        if (!gameObject.activeInHierarchy)
            return;

        for (int slot = 0; slot < units.Length; slot++)
        {
            int unitIndex = Common.mainUserInfo.unitIndexInSlots[slot];
            if (unitIndex >= 0 && units[slot][unitIndex] != null)
                units[slot][unitIndex].OnCreateCeremony();
        }
    }

    /// <summary>
    /// EventManager.OpenChest pays the reward and counts the missions; here the chest is hidden and
    /// the coin or dia effect plays where it stood.
    /// </summary>
    public void OnOpenChestBox()
    {
        if (chestData == null)
            return;

        GameObject effect = chestData.rewardType == (int)MissionRewardType._Dia ? InGameManager._instance.chestOpenDiaEffect : InGameManager._instance.chestOpenCoinEffect;

        InGameManager._instance.eventManager.OpenChest(floorIndex);
        chestData = null;
        chestObject.SetActive(false);

        effect.transform.position = chestObject.transform.position;
        effect.SetActive(false);
        effect.SetActive(true);
    }
}
