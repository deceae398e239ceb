/*
 * Raises the render queue of this object's renderer, and of its direct children's renderers, to
 * rQueue so that they draw after materials with lower queues.
 */
using UnityEngine;

public class RenderFrontThanNGUI : MonoBehaviour
{
    [SerializeField]
    private int rQueue = 4000;

    void Start()
    {
        // If this object has no renderer, its children are left unchanged as well.
        if (null == GetComponent<Renderer>() || null == GetComponent<Renderer>().material)
        { return; }

        GetComponent<Renderer>().material.renderQueue = rQueue;

        var trans = transform;
        for (var i = 0; i < trans.childCount; i++)
        {
            // Only immediate children are visited, so grandchildren keep their render queue.
            if (null == trans.GetChild(i).gameObject.GetComponent<Renderer>()) { continue; }
            trans.GetChild(i).gameObject.GetComponent<Renderer>().material.renderQueue = rQueue;
        }
    }
}
