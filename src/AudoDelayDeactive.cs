/*
 * Deactivates its GameObject lifeTime seconds after each enable using Unity's Invoke timer; -1
 * skips scheduling on enable, and Reset reschedules.
 */
using UnityEngine;



public class AudoDelayDeactive : MonoBehaviour {

    public float lifeTime;

    // Use this for initialization

    void Start () {}

    void OnEnable() {

        if (lifeTime == -1)
        {
            return;
        }

        // This clears any pending deactivation so that enabling the object restarts the countdown.
        CancelInvoke("OnDeactive");

        Invoke("OnDeactive", lifeTime);
    }

    public void Reset() {

        Invoke("OnDeactive", lifeTime);
    }

    public void Reset(float delayTime) {
        this.lifeTime = delayTime;

        Invoke("OnDeactive", lifeTime);
    }

    public void OffDelayTime() {

        CancelInvoke("OnDeactive");
    }

    void OnDeactive() {
       
        // A negative value set after scheduling, such as Reset(-1), cancels the deactivation when
        // the timer fires.
        if (lifeTime < 0)
        {
            return;
        }

        gameObject.SetActive(false);
    }
}
