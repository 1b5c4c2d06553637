/*
 * Arranges children in side-by-side columns of equal width, fills each column from top to bottom,
 * then sets its own height to fit the tallest column. All the work happens in
 * CalculateLayoutInputHorizontal. CalculateColumns works out the column count, a target height per
 * column and the left edge for the chosen alignment. ApplyLayout then sizes and places every
 * child. The other layout passes are empty.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Layout that only stores its children on a single column, so it stretches from left to right.
/// </summary>
public class ColumnLayoutGroup : LayoutGroup
{
	public enum Alignment
	{
		Left,
		Center,
		Right,
		Justify
	}

	[Min(1)]
	public float minGroupHeight = 100;
	[Min(1)]
	public float columnWidth = 100;
	public float horizontalSpacing;
	public float verticalSpacing;

	public bool fitContentHeight;

	public Alignment alignment;

	private int columnCount;
	private float columnsLeftEnd;

	private float baseColumnHeight;

    private float processedColumnWidth;
	public override void CalculateLayoutInputHorizontal()
	{
		// Fit to all columns
		base.CalculateLayoutInputHorizontal();
		// CalculateColumns must run first, because ApplyLayout reads columnCount,
		// baseColumnHeight, columnsLeftEnd and processedColumnWidth from it.
		CalculateColumns();
		ApplyLayout();
	}

	public override void CalculateLayoutInputVertical()
	{

	}

	public override void SetLayoutHorizontal()
	{
	}

	public override void SetLayoutVertical()
	{
	}

	private void CalculateColumns()
	{
		int maxColumnCount = MaxColumnCount();
		columnCount = 1;
		float heightLeft = 0;
		for (int i = 1; i < rectChildren.Count; i++)
		{
			RectTransform child = rectChildren[i];
			// Add vertical padding
			if (heightLeft != 0)
				heightLeft += verticalSpacing;

			if (!fitContentHeight)
				heightLeft += child.rect.height;
			else
				heightLeft += LayoutUtility.GetPreferredHeight(child);

			// A column is added each time the running height reaches minGroupHeight, up to the
			// width limit. With minGroupHeight 100 and spacing 10, two children 60 tall reach 60 +
			// 10 + 60 = 130, which opens a second column.
			if (heightLeft >= minGroupHeight)
			{
				// This is a new column
				columnCount++;
				heightLeft = 0;
			}
			if (columnCount == maxColumnCount)
				break;

		}

		// We now proceed to equilibrate the column heights
		float baseHeight = 0;
		for (int i = 1; i < rectChildren.Count; i++)
		{
			RectTransform child = rectChildren[i];
			baseHeight += verticalSpacing;

			if (!fitContentHeight)
				baseHeight += child.rect.height;
			else
				baseHeight += LayoutUtility.GetPreferredHeight(child);
		}
		// Target height per column: three counted children 60 tall with spacing 10 add up to 210,
		// which is 105 over two columns, minus one spacing gives 95.
		baseColumnHeight = baseHeight / columnCount;
		baseColumnHeight -= verticalSpacing;

		float totalWidth = columnWidth;
		for(int i = 1; i < columnCount; ++i)
		{
			totalWidth += horizontalSpacing + columnWidth;
		}

        processedColumnWidth = columnWidth;
		switch (alignment)
		{
			case Alignment.Left:
				columnsLeftEnd = padding.left;
				break;
			case Alignment.Center:
				columnsLeftEnd = (padding.left - padding.right) / 2f;
				// Center shifts the block by half the free width, corrected by half the padding
				// difference.
				columnsLeftEnd += (rectTransform.rect.width - totalWidth) / 2f;
				break;
			case Alignment.Right:
				columnsLeftEnd = rectTransform.rect.width - totalWidth - padding.right;
				break;
			case Alignment.Justify:
                // Justify stretches the columns across the inner width. At 500 wide, with no
                // padding, two columns and spacing 10, each column is (500 - 10) / 2 = 245.
                processedColumnWidth = rectTransform.rect.size.x - padding.left - padding.right;
                processedColumnWidth -= horizontalSpacing * (columnCount - 1);
                processedColumnWidth /= columnCount;
                columnsLeftEnd = padding.left;
				break;
			default:
				break;
		}
	}

	private int MaxColumnCount()
	{
		columnWidth = Mathf.Max(columnWidth, 1);
		minGroupHeight = Mathf.Max(minGroupHeight, 1);
		
		float width = rectTransform.rect.width;

		width -= padding.left;
		width -= padding.right;
		
		// Reserve width for at least one columnt
		int count = 1;

		// Two column widths are reserved first, then each positive remainder adds a column. At 500
		// wide, with columnWidth 100 and spacing 10, the remainder goes 300, 190, 80, then -30, so
		// the result is 4.
		width -= 2f * columnWidth;

		while (width > 0)
		{
			count++;
			width -= columnWidth;
			width -= horizontalSpacing;
		}

		return count;
	}
	private void ApplyLayout()
	{
        float newTotalHeight = baseColumnHeight;
		Vector2 nextPosition = new Vector2(columnsLeftEnd, -padding.top);
		
		float heightLeft = 0;
		int columnId = 0;
		for (int i = 0; i < rectChildren.Count; i++)
		{
			var child = rectChildren[i];

			child.anchorMin = new Vector2(0, 1);
			child.anchorMax = new Vector2(0, 1);
            float processedHeight = child.sizeDelta.y;
            if (fitContentHeight)
                processedHeight = LayoutUtility.GetPreferredHeight(child);
			child.sizeDelta = new Vector2(processedColumnWidth, processedHeight);

			// We adjust the position based on the pivot
			Vector2 position = nextPosition;
			position.x = position.x + child.rect.size.x * child.pivot.x;
			position.y = position.y - child.rect.size.y * (1f - child.pivot.y);
			child.anchoredPosition = position;

			// Now we update the position for next child
			nextPosition.y -= child.rect.size.y + verticalSpacing;

			heightLeft += child.rect.size.y + verticalSpacing;
			// A column ends once its stacked height reaches the target, except for the last
			// column, which takes all the remaining children.
			if(heightLeft >= baseColumnHeight && columnId < columnCount-1)
			{
                columnId++;
                newTotalHeight = Mathf.Max(newTotalHeight, heightLeft);
				heightLeft = 0;
				nextPosition.x += processedColumnWidth + horizontalSpacing;
				nextPosition.y = -padding.top;
			}
        }

        newTotalHeight = Mathf.Max(newTotalHeight, heightLeft);
        newTotalHeight += padding.top + padding.bottom;
        // Making both vertical anchors equal turns sizeDelta.y into the absolute height: the
        // tallest column plus top and bottom padding.
        rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, rectTransform.anchorMin.y);
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, newTotalHeight);
    }
}
