/*
 * Lays out children like a vertical layout, then shifts each one sideways along a curve based on
 * its vertical position. The resulting local positions are passed to onChildrenChange. Everything
 * runs in SetLayoutHorizontal, which first calls the base input and vertical passes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Vertical layout that offsets its children horizontally along a curve.
/// </summary>
public class CurvedVerticalLayoutGroup : VerticalLayoutGroup
{
	public enum ConvexSide
	{
		left,
		right
	}

	public ConvexSide convexSide;
	private List<Vector2> positions;
	public UnityEvent<List<Vector2>> onChildrenChange;

	public override void CalculateLayoutInputHorizontal()
	{
	}

	public override void CalculateLayoutInputVertical()
	{
	}

	public override void SetLayoutVertical()
	{
	}

	public override void SetLayoutHorizontal()
	{
		base.CalculateLayoutInputHorizontal();
		base.CalculateLayoutInputVertical();
		base.SetLayoutVertical();

		positions = new List<Vector2>();
		RectTransformExtensions.WorldSpaceRect(rectTransform);
		float width = rectTransform.rect.width;
		float height = rectTransform.rect.height;
		for (int i = 0; i < rectChildren.Count; i++)
		{
			RectTransform child = rectChildren[i];

			// Normalized vertical position, turned into a curve factor
			float curve = child.anchoredPosition.y / height;
			// Turns anchored y into a squared distance from the middle. At y = -height/2 the
			// factor is 0, and at 0 or -height it is 1, so the offset ranges from 0 to the full
			// width; a right convex side inverts this.
			curve = Mathf.Abs(-curve * 2f - 1f);
			curve = Mathf.Pow(curve, 2f);
			if (convexSide == ConvexSide.right)
				curve = 1f - curve;

			float horizontalPosition = curve * width;
			SetChildAlongAxis(child, 0, horizontalPosition);
			positions.Add(child.localPosition);
		}
		onChildrenChange.Invoke(positions);
	}
}
