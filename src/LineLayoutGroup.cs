using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Layout that only uses a single line of elements, that size only once we call CalculateLayoutInputHorizontal.
/// Horizontal fill is not supported.
/// </summary>
public class LineLayoutGroup : LayoutGroup
{
	public enum Alignment
	{
		left,
		center,
		right,
		justify,
		justifyLeft
	}

	public Alignment alignment;
	public float horizontalSpacing;
	public float verticalSpacing;

	public bool fitChildrenContent;

	public List<LineInfo> linesInfo { get; set; }
	private int lastLineIndex => linesInfo.Count - 1;
	private LineInfo LastLine => linesInfo[lastLineIndex];
	public ChildInfo[] childrenInfos { get; set; }


	/// <summary>
	/// Measures and stores lines here; ApplyLayout in SetLayoutHorizontal reuses the stored data,
	/// so this pass must run first.
	/// </summary>
	public override void CalculateLayoutInputHorizontal()
	{
		base.CalculateLayoutInputHorizontal();
		CalculateLayout();
	}

	public override void CalculateLayoutInputVertical()
	{
	}

	public override void SetLayoutHorizontal()
	{
		ApplyLayout();
	}

	public override void SetLayoutVertical()
	{
	}

	private void CalculateLayout()
	{
		// we start by filling the content horizontally
		float maxWidth = rectTransform.rect.size.x - padding.left - padding.right;
		float totalHeight = padding.top + padding.bottom;
		linesInfo = new();
		childrenInfos = new ChildInfo[rectChildren.Count];
		// With no children no line exists, so LastLine is only read inside the loop and after the
		// count check.
		if (rectChildren.Count > 0)
		{
			linesInfo.Add(new LineInfo(new Vector2(padding.left, -padding.top)));
		}

		float horizontalOffset = 0;
		for (int i = 0; i < rectChildren.Count; i++)
		{

			RectTransform child = rectChildren[i];
			if (fitChildrenContent)
			{
				// Only the width follows the preferred size; the height is kept.
				child.sizeDelta = new Vector2(LayoutUtility.GetPreferredWidth(child), child.sizeDelta.y);
			}

			childrenInfos[i] = new ChildInfo();
			// ChildInfo is a class, so edits through childInfo change the array entry.
			ChildInfo childInfo = childrenInfos[i];
			childInfo.leftPosition = horizontalOffset;

			// The width ends at the previous child's right edge, without the spacing after it.
			LastLine.size.x = horizontalOffset - horizontalSpacing;
			// A child wraps when its right edge passes maxWidth; the first child never wraps, even
			// if wider.
			horizontalOffset += child.rect.size.x;

			// If the first widget is too big we accept exception and still add it to the totallist and we add an offset
			if (i > 0 && horizontalOffset > maxWidth)
			{
				horizontalOffset = 0; // we don't offset yet for this element because its the first of a line in the list
				childInfo.leftPosition = 0;
				totalHeight += LastLine.size.y + verticalSpacing;

				// The new line sits one line height plus verticalSpacing lower and starts with
				// this child's size.
				LineInfo newLineInfo = new LineInfo(LastLine.topLeftCorner);
				newLineInfo.topLeftCorner.y -= LastLine.size.y + verticalSpacing;
				newLineInfo.size = child.rect.size;
				linesInfo.Add(newLineInfo);

				horizontalOffset += child.rect.size.x;
			}

			// A line is as tall as its tallest child, measured once the child's line is known.
			LastLine.size.y = Mathf.Max(LastLine.size.y, child.rect.size.y);
			childInfo.lineIndex = lastLineIndex;

			// Add margin
			horizontalOffset += horizontalSpacing;
		}
		// We add the height of the bottom child
		if (linesInfo.Count > 0)
		{
			totalHeight += LastLine.size.y;

			LastLine.size.x = horizontalOffset - horizontalSpacing;
		}
		// Collapsing the vertical anchors makes sizeDelta.y the height; the same height is
		// reported as min and preferred.
		rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, rectTransform.anchorMin.y);
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, totalHeight);

		SetLayoutInputForAxis(totalHeight, totalHeight, -1, 1);

		CalculateAlignment();
	}

	private void CalculateAlignment()
	{
		// Fill the subgroups with their content
		if (alignment == Alignment.center || alignment == Alignment.right)
		{
			for (int lineIndex = 0; lineIndex < linesInfo.Count; lineIndex++)
			{
				LineInfo line = linesInfo[lineIndex];
				float offset = rectTransform.rect.size.x - line.size.x - padding.left - padding.right;
				if (alignment == Alignment.center)
					offset /= 2;

				line.topLeftCorner.x += offset;
			}
		}
		else if (alignment == Alignment.justify || alignment == Alignment.justifyLeft)
		{
			int globalChildId = 0;
			for (int lineIndex = 0; lineIndex < linesInfo.Count; lineIndex++)
			{
				// justifyLeft leaves the last line unspread.
				if (alignment == Alignment.justify
					||
					lineIndex < linesInfo.Count - 1
				)
				{
					// Children are stored in line order, so one line's children are contiguous
					// from globalChildId.
					int childInLineCount = 0;

					// Get the children count
					while (
							(
								globalChildId + childInLineCount < childrenInfos.Length
								&&
								childrenInfos[globalChildId + childInLineCount].lineIndex == lineIndex
							)
						)
					{
						childInLineCount++;
					}

					// A single child is not spread, which also avoids dividing by zero.
					if (childInLineCount > 1)
					{
						LineInfo line = linesInfo[lineIndex];
						float offset = rectTransform.rect.size.x - line.size.x - padding.left - padding.right;
						// Example: 60 free and 4 children give 20 per gap, shifting children 1 to
						// 3 by 20, 40 and 60.
						offset /= childInLineCount - 1;

						for (int childLineId = 1; childLineId < childInLineCount; childLineId++)
						{
							childrenInfos[globalChildId + childLineId].leftPosition += offset * childLineId;
						}
					}
					globalChildId += childInLineCount;
				}
			}
		}
	}

	private void ApplyLayout()
	{
		for (int childId = 0; childId < rectChildren.Count; childId++)
		{
			var child = rectChildren[childId];
			var childInfo = childrenInfos[childId];

			Vector2 position = linesInfo[childInfo.lineIndex].topLeftCorner;
			position.x += childInfo.leftPosition;
			position.x += child.rect.size.x * child.pivot.x;
			// Converts the left edge into the pivot position.
			position.y -= child.rect.size.y * (1 - child.pivot.y);

			child.anchoredPosition = position;
		}
	}

    /// <summary>
    /// A class rather than a struct, so LastLine returns a reference and field writes change the
    /// stored line.
    /// </summary>
    [System.Serializable]
	public class LineInfo
	{
        
        public Vector2 topLeftCorner;
        public Vector2 size;

		public LineInfo(Vector2 topLeftCorner, Vector2 size)
		{
			this.topLeftCorner = topLeftCorner;
			this.size = size;
		}

		public LineInfo(Vector2 topLeftCorner)
		{
			this.topLeftCorner = topLeftCorner;
			size = Vector2.zero;
		}

		public LineInfo()
		{
			topLeftCorner = Vector2.zero;
			size = Vector2.zero;
		}
	}

	[System.Serializable]
	public class ChildInfo
	{
		public int lineIndex;
		public float leftPosition;
	}
}
