/*
 * Drives one unit's animator, its two digging dust effects and a balloon that shows a stone
 * texture from time to time. Awake builds the hidden balloon from a loaded prefab, and InitData
 * reads the unit's mining data to find the highest stone index the balloon may show. Update counts
 * down a shared timer; once it goes negative while an idle clip plays, the balloon pops up with a
 * random stone and the timer is rearmed. The remaining On methods toggle the dust effects and
 * animator speed, and a speed of zero also suspends the balloon.
 */
using UnityEngine;

public class UnitController : MonoBehaviour
{
    /// <summary>
    /// When false, Update still decrements the timer but never shows the balloon.
    /// </summary>
    public bool isRunStonePopup = true;

    public UnitData unitData;
    public GameObject unitObject;
    public Animator unitAnimator;

    public GameObject popupEffectCircle;
    /// <summary>
    /// Seconds until the next balloon check; Update's popup logic runs once this drops below zero.
    /// </summary>
    public float remainPopupEffectTime;

    public int endStoneIndex = 0;

    public GameObject diggingEffect;
    public GameObject diggingEffect_1;

    void Awake()
    {
        // unitObject must be assigned before Awake, since the animator comes from it.
        unitAnimator = unitObject.GetComponent<Animator>();

        if (null != diggingEffect)
            diggingEffect.SetActive(false);

        if (null != diggingEffect_1)
            diggingEffect_1.SetActive(false);

        // 풍선 이펙트 생성
        popupEffectCircle  = Instantiate(Common.ResourceLoad("Prefabs/Objects/PopupBalloom")) as GameObject;
        // The balloon is parented to this unit at 2.8 up and 1 forward locally, and stays hidden
        // until StonePopupBalloom runs.
        popupEffectCircle.transform.parent = gameObject.transform;
        popupEffectCircle.transform.rotation = Quaternion.identity;
        popupEffectCircle.transform.localPosition = new Vector3(0, 2.8f, 1);
        popupEffectCircle.SetActive(false);
    }

    public void InitData(UnitData unitData)
    {
        this.unitData = unitData;

        // 가장 마지막 광석 찾기
		for(int i = 0; i < Common.MaxStoneCount; ++i)
		{
            // Scanning stops at the first non-positive entry, so endStoneIndex is the last index
            // of the leading positive run; for {5, 3, 0, 9} it becomes 1, and if index 0 is not
            // positive it keeps its earlier value.
            if (unitData.miningDatas[i] > 0)
                endStoneIndex = i;
            else
                break;
        }

        // 풍선 이펙트 보여주는 시간 랜덤 설정
        remainPopupEffectTime = UnityEngine.Random.Range((float)endStoneIndex, endStoneIndex * 2f);

        // Starts an idle or wait clip right away instead of waiting for an animation to end.
        OnEndAnimation("Idle");
    }

	void OnEnable()
	{		
		if(null != diggingEffect)
			diggingEffect.SetActive(false);

        if (null != diggingEffect_1)
            diggingEffect_1.SetActive(false);

        // Re-enabling resets the balloon rotation and hides it, along with both dust effects.
        popupEffectCircle.transform.rotation = Quaternion.identity;
        popupEffectCircle.SetActive(false);
    }

    public void OnCreateCeremony()
    {
        if (null != diggingEffect)
            diggingEffect.SetActive(false);

        if (null != diggingEffect_1)
            diggingEffect_1.SetActive(false);

        unitAnimator.Play("Ceremony_0");
        unitAnimator.speed = 1.0f;
    }

    // 애니메이션 종료 이벤트
    public void OnEndAnimation(string eventType)
    {        
        // Only event strings containing Idle matter; full storage picks Wait, otherwise Idle_0 or
        // Idle_1 at random, since the integer Range excludes 2.
        if(eventType.Contains("Idle"))
        {
            if (null != InGameManager._instance && true == InGameManager._instance.IsFullStorage())
                unitAnimator.Play("Wait");
            else
                unitAnimator.Play("Idle_" + UnityEngine.Random.Range(0, 2).ToString());
        }
    }

    public void OnStopAnimation()
    {
        // A zero speed also makes Update skip the balloon, because it checks for a nonzero speed.
        unitAnimator.speed = 0;
    }

    public void OnPlayAnimation()
    {
        unitAnimator.speed = 1;
    }

    public void OnDiggingDustEffect()
	{
		// Switching off first makes the effect restart even when it is already active.
		diggingEffect.SetActive(false);
		diggingEffect.SetActive(true);        
	}

    public void OnOffDiggingDuestEffect()
    {
        diggingEffect.SetActive(false);
    }

    public void OnDiggingDustEffect_1()
    {
        diggingEffect_1.SetActive(false);
        diggingEffect_1.SetActive(true);
    }

    public void OnOffDiggingDuestEffect_1()
    {
        diggingEffect_1.SetActive(false);
    }

    void Update()
    {
        if (true == isRunStonePopup)
        {
            if (remainPopupEffectTime < 0)
            {
                if (0 != unitAnimator.speed)
                {
                    if (unitAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name.Contains("Idle_0") || unitAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name.Contains("Idle_1"))
                    {
                        // If a balloon is already up, the check retries in two to four seconds
                        // rather than replacing it; otherwise the stone index is drawn from 0 to
                        // endStoneIndex inclusive.
                        if (true == popupEffectCircle.activeInHierarchy)
                            remainPopupEffectTime = UnityEngine.Random.Range(2f, 4f);
                        else
                            StonePopupBalloom(UnityEngine.Random.Range(0, endStoneIndex + 1));
                    }
                }
            }
        }

        // Runs every frame, even when popups are disabled or none fired.
        remainPopupEffectTime -= Time.deltaTime;
    }

    public void StonePopupBalloom(int stoneIndex)
    {
        string path = "Graphics/Texture/Stones/Stone_" + stoneIndex.ToString();
        Texture tex = Common.ResourceLoad(path) as Texture;
        // The texture goes on the first material of the balloon's StoneImage child.
        popupEffectCircle.transform.Find("StoneImage").GetComponent<MeshRenderer>().materials[0].mainTexture = tex;
        popupEffectCircle.SetActive(true);

        // The next balloon comes after between endStoneIndex and twice that many seconds; with
        // endStoneIndex 0 this is 0, so the next frame checks again.
        remainPopupEffectTime = UnityEngine.Random.Range((float)endStoneIndex, endStoneIndex * 2f);
    }
}
