/*
 * Shows an integer as a row of digit prefabs instantiated under this transform, one per decimal
 * character, and can place kmObject just past them. Each SetNumber call destroys the previous
 * digits before building the new row.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelNumberController : MonoBehaviour
{
    /// <summary>
    /// Digits spawned by the last SetNumber call, destroyed and cleared at the start of the next.
    /// </summary>
    List<GameObject> numberModels = new List<GameObject>();

    public Color fontColor = Color.white;
    public float padding;
    public GameObject kmObject;

    void Awake()
    {
    }

    public void SetNumber(int number)
    {
        int i;
        for (i = 0; i < numberModels.Count; ++i)
            Destroy(numberModels[i]);

        numberModels.Clear();

        char[] chars = number.ToString().ToCharArray();
        float moveX = 0f;

        for (int j = 0; j < chars.Length; ++j)
        {
            GameObject numberGo = Common.ResourceLoad("Prefabs/UI/Number/SM_UI_Number_0" + chars[j], FileType.prefab) as GameObject;
            numberGo = Instantiate(numberGo, transform);

            // Digits 1 and 7 shift moveX before placement and again after, so later digits move by
            // the net amount: 0.13 after a 1, 0 after a 7.
            if (int.Parse(chars[j].ToString()) == 1)
                moveX += -0.19f;
            else if (int.Parse(chars[j].ToString()) == 7)
                moveX += -0.14f;

            // Each later digit sits 0.7 plus padding further toward negative x, and the last term
            // centres the row; with padding 0, the number 17 puts the 1 at 0.16 and the 7 at
            // -0.36, leaving moveX at 0.13.
            numberGo.transform.localPosition = new Vector3((j * (-0.7f - padding)) + moveX + (0.7f * ((chars.Length - 1) / 2.0f)), 0, 0);
            numberGo.transform.localRotation = Quaternion.identity;
            numberGo.transform.localScale = Vector3.one;

            if (int.Parse(chars[j].ToString()) == 1)
                moveX += 0.32f;
            else if (int.Parse(chars[j].ToString()) == 7)
                moveX += 0.14f;

            numberModels.Add(numberGo);
        }

        // kmObject takes the slot one step past the last digit, using the same spacing formula.
        if (null != kmObject)
            kmObject.transform.localPosition = new Vector3((numberModels.Count * (-0.7f - padding)) + moveX + (0.7f * ((chars.Length - 1) / 2.0f)), 0, 0);
    }
}
