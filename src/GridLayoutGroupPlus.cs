using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// With maximizeCell, the cell size on the constrained axis is stretched so the fixed count of
/// cells fills the rect.
/// </summary>
public class GridLayoutGroupPlus : GridLayoutGroup
{
	// This script allows you to resize your cells to the maximum size possible
	[SerializeField]
	protected bool maximizeCell = false;

	/// <summary>
	/// The base measurement runs first, and its result is then replaced when maximizing.
	/// </summary>
	public override void CalculateLayoutInputHorizontal()
	{
		// We let the base function do its stuff first
		base.CalculateLayoutInputHorizontal();
		if (constraint == Constraint.FixedColumnCount)
		{
			// Reports zero minimum and preferred width so the group asks nothing of its parent;
			// the size comes from the rect instead.
			if (maximizeCell)
			{
				// We calculate the free space to fill
				SetLayoutInputForAxis(0, 0, -1, 0);
			}
		}
	}

	public override void CalculateLayoutInputVertical()
	{
		// We let the base function do its stuff first
		base.CalculateLayoutInputVertical();
		if (constraint == Constraint.FixedRowCount)
		{
			if (maximizeCell)
			{
				// We calculate the free space to fill
				SetLayoutInputForAxis(0, 0, -1, 1);
			}
		}
	}

	public override void SetLayoutHorizontal()
	{
		// We calculate the cell size first
		if (constraint == Constraint.FixedColumnCount)
		{
			if (maximizeCell)
			{
				// Must run before base.SetLayoutHorizontal, which places children using cellSize.
				CalculateMaximizedCellSize(0);
			}
		}
		base.SetLayoutHorizontal();
	}

	public override void SetLayoutVertical()
	{
		// We calculate the cell size first
		if (constraint == Constraint.FixedRowCount)
		{
			if (maximizeCell)
			{
				CalculateMaximizedCellSize(1);
			}
		}
		base.SetLayoutVertical();
	}

	/// <summary>
	/// Example: width 400, padding 10 and 10, spacing 20, 3 columns: (400 - 20 - 40) / 3 ≈ 113.3.
	/// </summary>
	private void CalculateMaximizedCellSize(int axis)
	{
		// We retrieve the max size;
		float referenceSize = 0;
		if (axis == 0)
		{
			referenceSize = rectTransform.rect.size.x;
		}
		else
		{
			referenceSize = rectTransform.rect.size.y;
		}

		// we remove the margin
		float cellSize = 0;
		if (axis == 0)
		{
			cellSize = padding.left + padding.right; // we start by removing the padding size
		}
		else
		{
			cellSize = padding.top + padding.bottom;
		}

		// we remove also the spacing
		float spacing = 0;
		if (axis == 0)
		{
			spacing = this.spacing.x;
		}
		else
		{
			spacing = this.spacing.y;
		}
		spacing = spacing * (constraintCount - 1);

		// we calculate the size left
		float finalSize = (referenceSize - cellSize - spacing) / constraintCount;


		// we calculate the maximum cell size
		if (axis == 0)
		{
			cellSize = finalSize;
			this.cellSize = new Vector2(cellSize, this.cellSize.y);
		}
		else
		{
			cellSize = finalSize;
			this.cellSize = new Vector2(this.cellSize.x, cellSize);
		}
	}
}
