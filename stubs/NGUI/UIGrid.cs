// Stand-in for NGUI's UIGrid: lays its (active) children out in cells, in name order.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical, CellSnap }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	bool mReposition;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start()
	{
		mReposition = false;
		Reposition();
	}

	protected virtual void Update()
	{
		if (!mReposition) return;
		mReposition = false;
		Reposition();
	}

	// A new list each call.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		// Children are always sorted by name with ordinal comparison, whereas NGUI's UIGrid sorts
		// only as its sorting field chooses.
		return list.OrderBy(t => t.gameObject.name, StringComparer.Ordinal).ToList();
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	public virtual void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in GetChildList())
		{
			Vector3 pos = t.localPosition;
			if (arrangement == Arrangement.Horizontal) { pos.x = cellWidth * x; pos.y = -cellHeight * y; }
			else if (arrangement == Arrangement.Vertical) { pos.x = cellWidth * y; pos.y = -cellHeight * x; }
			else
			{
				if (cellWidth > 0f) pos.x = (float)Math.Round(pos.x / cellWidth) * cellWidth;
				if (cellHeight > 0f) pos.y = (float)Math.Round(pos.y / cellHeight) * cellHeight;
			}
			t.localPosition = pos;
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}
