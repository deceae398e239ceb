/*
 * Hides this dialog's GameObject when its close button handler runs.
 */
using UnityEngine;

public class UnitInfoDialogController : MonoBehaviour
{

    public void CloseButton()
    {
        this.gameObject.SetActive(false);
    }
}
