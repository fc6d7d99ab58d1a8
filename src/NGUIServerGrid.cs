using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Lays children out in cells; maxPerLine 0 means one unbroken line.
/// </summary>
public class NGUIServerGrid : MonoBehaviour
{
	public enum Arrangement {
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	
	public bool repositionNow = false;
	
	bool mStarted = false;

	/// <summary>
	/// Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
	/// </summary>

	void Start ()
	{
		mStarted = true;
		Reposition();
	}

	/// <summary>
	/// Align the grid if it's necessary.
	/// </summary>

	void Update ()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
	
	public void Reposition ()
	{
        // Before Start, the request is deferred to the first Update after Start.
        if (!mStarted)
        {
            repositionNow = true;
            return;
        }
		List<Transform> children = new List<Transform>();

		Transform myTrans = transform;

		// Collect active children
		int activeChildren = 0;
		int inactiveChildren = 0;
		for (int i = 0; i < myTrans.childCount; i++)
		{
			Transform child = myTrans.GetChild(i);
			if (child)
			{
				if (!hideInactive || NGUITools.GetActive(child.gameObject))
				{
					children.Add(child);
				}
			}
		}
		// activeChildren counts cells along the current line and inactiveChildren counts finished
		// lines; with Horizontal, maxPerLine 3 and 200 cells, the fourth child goes to (0, -200).
		for(int i=0, childCount = children.Count; i < childCount; ++i)
		{
			Transform t = children[i].transform;
			if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;

			// The existing z is kept so depth ordering survives the layout.
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * activeChildren, -cellHeight*inactiveChildren, depth) :
				new Vector3(cellWidth*inactiveChildren, -cellHeight * activeChildren, depth);

			if (++activeChildren >= maxPerLine && maxPerLine > 0)
			{
				activeChildren = 0;
				++inactiveChildren;
			}
		}

		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		if (drag != null) drag.UpdateScrollbars(true);
	}
}
