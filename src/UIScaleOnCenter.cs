/*
 * Enlarges and brightens the items of an NGUI grid inside a scroll view as they near the view's
 * center. Start finds the parent UIScrollView and the UIGrid on this object, and removes the
 * component if either is missing. It then sets the falloff distance from the grid's cell size and
 * records each child's UITexture and starting scale. Every frame, Update measures each child's
 * distance along the grid's axis and blends its scale and color.
 */
using UnityEngine;

public class UIScaleOnCenter : MonoBehaviour
{
    public Vector3 scaleIncreaseBy = Vector3.zero;
    /// <summary>
    /// The number of cells over which the effect fades, used together with inActiveScale.
    /// </summary>
    public int childsInvolved = 2;
    public float inActiveScale = 2f;
    private float maxOffset;

    private UITexture[] items;
    private Vector3[] startingScale;
    private bool scrollViewIsHorizontal;
    private UIScrollView mDrag;

    private void Start()
    {
        if (mDrag == null)
        {
            mDrag = NGUITools.FindInParents<UIScrollView>(gameObject);

            if (mDrag == null)
            {
                Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
                // Destroying the component keeps Update from running without a scroll view.
                Destroy(this);
                return;
            }
        }

        UIGrid grid = this.GetComponent<UIGrid>();
        if (grid == null)
        {
            Debug.LogWarning(GetType() + " requires " + typeof(UIGrid) + " object in order to work", this);
            Destroy(this);
            return;
        }

        if (grid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            maxOffset = grid.cellWidth * childsInvolved;
            scrollViewIsHorizontal = true;
        }
        else
        {
            scrollViewIsHorizontal = false;
            maxOffset = grid.cellHeight * childsInvolved;
        }

        Transform gridTransform = transform;
        int childs = gridTransform.childCount;

        // The child list is captured once here, so children that are added or removed later are
        // not tracked.
        items = new UITexture[childs];
        startingScale = new Vector3[childs];

        for (int i = 0; i < childs; i++)
        {
            Transform child = gridTransform.GetChild(i);

            // Each child is expected to have a UITexture somewhere below it, because Update uses
            // this entry without a null check.
            items[i] = child.GetComponentInChildren<UITexture>();
            startingScale[i] = child.localScale;
        }
    }

    private void Update()
    {
        if (mDrag.panel == null) { return; }

        Transform panelTransform = mDrag.panel.cachedTransform;
        Vector3 panelOffset = panelTransform.localPosition;
        Transform myTransform = transform;

        for (int i = 0, imax = items.Length; i < imax; ++i)
        {
            float offsetY = (scrollViewIsHorizontal) ? Mathf.Abs(panelOffset.x + items[i].transform.parent.localPosition.x) : Mathf.Abs(panelOffset.y + items[i].transform.parent.localPosition.y);
            // Example: cellWidth 100 and childsInvolved 2 give a maxOffset of 200. With
            // inActiveScale 2, a distance of 50 gives 1 - 0.25 * 2 = 0.5, so half of
            // scaleIncreaseBy is added and the color sits halfway. value reaches 0 at a distance
            // of 100.
            float value = 1f - offsetY / maxOffset * inActiveScale;
            // At zero or below, the scale goes back to its starting value while the color keeps
            // whatever value it last had.
            if (value > 0)
            {
                items[i].transform.parent.localScale = new Vector3(startingScale[i].x + scaleIncreaseBy.x * value, startingScale[i].y + scaleIncreaseBy.y * value, startingScale[i].z + scaleIncreaseBy.z * value);
                items[i].color = Color.Lerp(NGUIMath.HexToColor(0x77), Color.white, value);
            }
            else items[i].transform.parent.localScale = new Vector3(startingScale[i].x, startingScale[i].y, startingScale[i].z);

        }
    }

}
