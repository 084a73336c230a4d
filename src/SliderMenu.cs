using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The sliding row of dog buttons in the dog select. Dragging moves the row; releasing settles on
/// the nearest dog and reports its index.
/// </summary>
public class SliderMenu : MonoBehaviour, IDragHandler, IEndDragHandler
{
	public delegate void ResultDelegate(int index);

	public Transform content;
	public float itemWidth = 300.0f;

	private ResultDelegate resultDelegate;

	public void Select_Start_Position(int index)
	{
		content.localPosition = new Vector3(-index * itemWidth, content.localPosition.y, content.localPosition.z);
	}

	public void SetDelegateSelectChange(ResultDelegate _resultDelegate)
	{
		resultDelegate = _resultDelegate;
	}

	public void OnDrag(PointerEventData eventData)
	{
		content.localPosition = new Vector3(content.localPosition.x + eventData.delta.x, content.localPosition.y, content.localPosition.z);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		int index = (int)System.Math.Round(-content.localPosition.x / itemWidth);
		index = System.Math.Max(0, System.Math.Min(content.childCount - 1, index));

		Select_Start_Position(index);

		if (resultDelegate != null)
		{
			resultDelegate(index);
		}
	}
}
