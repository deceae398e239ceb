/*
 * Plays a sprite-sheet animation by shifting the main texture's offset and scale across a grid of
 * _uvTieX by _uvTieY cells at _fps cells per second. Start works out one cell's size in UV space
 * and finds a material to drive. Update picks the current cell from the time since the level
 * loaded and writes to the material only when the cell changes.
 */
using UnityEngine;

public class AnimatedTextureUVs : MonoBehaviour
{
    private Vector2 _size;
    public Material _material;
    public int _uvTieX = 1;
    public int _uvTieY = 1;
    public int _fps = 10;
    /// <summary>
    /// Starts at -1 so the first Update always writes an offset, since no real cell index is
    /// negative.
    /// </summary>
    private int _lastIndex = -1;

    // Use this for initialization
    void Start()
    {
        _size = new Vector2(1.0f / _uvTieX, 1.0f / _uvTieY);

        // A material set in the Inspector is used first; otherwise the UITexture's material is
        // tried, then the MeshRenderer's.
        if (null == _material)
        {
            if(GetComponent<UITexture>())
            { _material = GetComponent<UITexture>().material; }

            if (null == _material && null != GetComponent<MeshRenderer>())
			{ _material = GetComponent<MeshRenderer>().material; }
		}

        if (_material == null)
        {
            // Disabling the component keeps Update from running, which would otherwise use a null
            // material every frame.
            enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The frame counter wraps over all cells. Example: _uvTieX 4 and _uvTieY 2 give a size of
        // (0.25, 0.5); index 5 gives column 1 and row 1, so the offset is (0.25, 1 - 0.5 - 0.5) =
        // (0.25, 0). Row 0 sits at the top because V grows upward.
        int index = (int)(Time.timeSinceLevelLoad * _fps) % (_uvTieX * _uvTieY);
        if (index != _lastIndex)
        {
            int uIndex = index % _uvTieX;
            int vIndex = index / _uvTieX;

            Vector2 offset = new Vector2(uIndex * _size.x, 1.0f - _size.y - vIndex * _size.y);
            _material.SetTextureOffset("_MainTex", offset);
            _material.SetTextureScale("_MainTex", _size);

            _lastIndex = index;
        }
    }
}
