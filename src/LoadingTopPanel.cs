/*
 * Hides this loading panel on its own once it has stayed active longer than
 * Common.LoadingWaitingTime, running closeCallback once at that moment. Disabling the panel in any
 * way resets the timer and drops the callback.
 */
using UnityEngine;
using System;

public class LoadingTopPanel : MonoBehaviour
{
    float showLoadingTimer = 0;
    void Awake()
    {
        UIHelper.ResetForwardTweener(gameObject, true);
    }

    void Start()
    { }

    // Update is called once per frame
    void Update()
    { }

    void FixedUpdate()
    {
        if (gameObject.activeInHierarchy)
        {
            // Time.deltaTime read inside FixedUpdate gives the fixed step length.
            showLoadingTimer += Time.deltaTime;

            if (showLoadingTimer > Common.LoadingWaitingTime)
            {
                if (closeCallback != null)
                {
                    closeCallback();
                    closeCallback = null;
                }
                gameObject.SetActive(false);
                showLoadingTimer = 0;
            }
        }
    }

    /// <summary>
    /// Clearing here means a callback set for one showing never fires on a later one.
    /// </summary>
    void OnDisable()
    {
        showLoadingTimer = 0f;
        closeCallback = null;
    }

    public Action closeCallback;
}
