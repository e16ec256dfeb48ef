/*
 * Forwards begin-drag, drag, end-drag and scroll events to a ScrollRect, taken from the inspector
 * or else the nearest one up the hierarchy at Start, so this element passes them on for scrolling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectNoDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, IEventSystemHandler
{
	public ScrollRect MainScroll;

	public void Start()
	{
		if (MainScroll == null)
		{
			MainScroll = transform.GetComponentInParent<ScrollRect>();
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		MainScroll.OnBeginDrag(eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		MainScroll.OnDrag(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		MainScroll.OnEndDrag(eventData);
	}

	public void OnScroll(PointerEventData data)
	{
		MainScroll.OnScroll(data);
	}
}
