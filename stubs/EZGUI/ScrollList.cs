// Stands in for the sprite-GUI toolkit's scroll list: items stacked in a scrolled, clipped view.
using UnityEngine;
using System.Collections.Generic;

public interface IUIListObject : IUIObject
{
	Vector2 TopLeftEdge { get; }
	Vector2 BottomRightEdge { get; }
}

/// <summary>The list item component a row prefab carries; its size gives its edges.</summary>
public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public float width = 10, height = 1;

	public Vector2 TopLeftEdge { get { return new Vector2(0, height / 2); } }
	public Vector2 BottomRightEdge { get { return new Vector2(width, -height / 2); } }
}

/// <summary>
/// Items are stacked top to bottom under a content child, itemSpacing apart, the first one's top at the
/// view's top edge (+viewableArea.y/2). Scrolling moves the content up by an offset in 0..ContentExtents -
/// viewableArea.y; the offset stays when items change, so rows above the view move the visible rows.
/// Items wholly outside the view are deactivated.
/// </summary>
public class UIScrollList : MonoBehaviour
{
	public Vector2 viewableArea = new Vector2(10, 10);
	public float itemSpacing;
	public bool positionItemsImmediately = true;

	List<IUIListObject> items = new List<IUIListObject>();
	Transform content;
	float offset;
	float extents;

	public int Count { get { return items.Count; } }

	public float ContentExtents { get { return extents; } }

	float Available { get { return Mathf.Max(0, extents - viewableArea.y); } }

	/// <summary>0 top, 1 bottom; 0 while everything fits in the view.</summary>
	public float ScrollPosition
	{
		get { return Available > 0 ? offset / Available : 0; }
		set { ScrollListTo_Internal(value); }
	}

	public void ScrollListTo_Internal(float pos)
	{
		if (float.IsNaN(pos))
			pos = 0;
		offset = Mathf.Clamp01(pos) * Available;
		Layout();
	}

	/// <summary>Scrolls so that item i sits in the middle of the view (at once; the time is not animated).</summary>
	public void ScrollToItem(int index, float scrollTime)
	{
		if (index < 0 || index >= items.Count)
			return;
		offset = -items[index].transform.localPosition.y;
		Layout();
	}

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < items.Count ? items[index] : null;
	}

	public IUIListObject CreateItem(GameObject prefab)
	{
		return CreateItem(prefab, items.Count);
	}

	public IUIListObject CreateItem(GameObject prefab, int index)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.transform.parent = Content;
		go.SetActive(true);
		IUIListObject item = go.GetComponent<UIListItemContainer>();
		items.Insert(Mathf.Clamp(index, 0, items.Count), item);
		Layout();
		return item;
	}

	public void RemoveItem(int index, bool destroy)
	{
		if (index < 0 || index >= items.Count)
			return;
		Drop(items[index], destroy);
		items.RemoveAt(index);
		Layout();
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in items)
			Drop(item, destroy);
		items.Clear();
		Layout();
	}

	void Drop(IUIListObject item, bool destroy)
	{
		item.gameObject.SetActive(false);
		if (destroy)
			Object.Destroy(item.gameObject);
		else
			item.transform.parent = null;
	}

	Transform Content
	{
		get
		{
			if (content == null)
			{
				content = new GameObject("Content").transform;
				content.parent = transform;
				content.localPosition = Vector3.zero;
			}
			return content;
		}
	}

	/// <summary>Places the items, clamps the offset, moves the content and shows only the items in view.</summary>
	void Layout()
	{
		float top = viewableArea.y / 2, y = top;
		foreach (IUIListObject item in items)
		{
			item.transform.localPosition = new Vector3(0, y - item.TopLeftEdge.y, 0);
			y -= item.TopLeftEdge.y - item.BottomRightEdge.y + itemSpacing;
		}
		extents = items.Count > 0 ? top - y - itemSpacing : 0;
		offset = Mathf.Clamp(offset, 0, Available);
		Content.localPosition = new Vector3(0, offset, 0);
		foreach (IUIListObject item in items)
		{
			float itemY = item.transform.localPosition.y + offset;
			bool outside = itemY + item.BottomRightEdge.y >= top || itemY + item.TopLeftEdge.y <= -top;
			if (item.gameObject.activeSelf == outside)
				item.gameObject.SetActive(!outside);
		}
	}
}
