/*
 * Shows a stone count that animates toward each new value and picks one of four background sprites
 * by index. SetValue records a new target and restarts the timer. Update then interpolates from
 * the previous target to the new one, reaching it after about one second because the timer
 * advances by frame delta time.
 */
using Assets.Scripts.Util;
using UnityEngine;

/// <summary>
/// 랭킹탭 하단 정령석 컨트롤러
/// </summary>
public class StoneListItemController : MonoBehaviour
{
    public UISprite stoneIcon;

    public UISprite bg0;
    public UISprite bg1;
    public UISprite bg2;
    public UISprite bg3;

    public UILabel countLabel;

    private ulong preCount;
    private ulong postCount;
    private float currentTime;


    private void Awake()
    {
        countLabel.text = "0";
    }

    public void SetValue(ulong count)
    {
        // The animation starts from the last target, not from the value on screen, so a call
        // during an animation makes the label jump back to the old target first.
        preCount = postCount;

        postCount = count;

        currentTime = 0;
    }

    public void SetBG(int index)
    {
        bg0.gameObject.SetActive(false);
        bg1.gameObject.SetActive(false);
        bg2.gameObject.SetActive(false);
        bg3.gameObject.SetActive(false);

        // For example, index 8 shows bg1 and index 18 shows bg3; any negative index or one above
        // 19 falls back to bg0.
        if (0 <= index && 5 >= index)
        {
            bg0.gameObject.SetActive(true);
        }
        else if (6 <= index && 11 >= index)
        {
            bg1.gameObject.SetActive(true);
        }
        else if (12 <= index && 16 >= index)
        {
            bg2.gameObject.SetActive(true);
        }
        else if (17 <= index && 19 >= index)
        {
            bg3.gameObject.SetActive(true);
        }
        else
        {
            bg0.gameObject.SetActive(true);
        }
    }

    private void Update()
    {
        // Mathf.Lerp clamps the time to 0..1, so from 100 to 200 at 0.5 seconds this gives 150.
        ulong DisplayValue = (ulong)Mathf.Lerp(preCount, postCount, currentTime);

        if (0 == DisplayValue)
        {
            countLabel.text = "0";
        }
        else
        {
            // From one second on, the exact ulong target is shown instead of the value that passed
            // through float interpolation.
            if (1 <= currentTime)
            {
                DisplayValue = postCount;
            }

            countLabel.text = DisplayValue.ToShortString();
        }

        currentTime += Time.deltaTime;
    }
}
