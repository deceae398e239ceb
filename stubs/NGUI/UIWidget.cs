// Stand-in for NGUI's UIRect, UIWidget and UIWidgetContainer: the base classes of NGUI's drawn widgets and containers.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public Transform cachedTransform { get { return transform; } }
}

public class UIWidget : UIRect
{
	Color mColor = Color.white;

	public Color color { get { return mColor; } set { mColor = value; } }
}

public abstract class UIWidgetContainer : MonoBehaviour
{
}
