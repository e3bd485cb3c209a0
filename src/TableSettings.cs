using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Divides an Element2D into columns and rows. columnWidths and rowHeights hold the far edge of each column and row, from 0 to 1 of the element.
/// </summary>
[System.Serializable]
public class TableSettings
{
	public int columns = 0;
	public int rows = 0;
	public List<float> columnWidths = new List<float>();
	public List<float> rowHeights = new List<float>();

	/// <summary>
	/// Spreads the edges evenly when their number no longer matches the number of columns or rows.
	/// </summary>
	public void UpdateArrays()
	{
		Spread(columnWidths, columns);
		Spread(rowHeights, rows);
	}

	static void Spread(List<float> edges, int count)
	{
		// Existing edges are kept while the count matches. Count 4 gives 0.25, 0.5, 0.75, 1; count
		// 0 or less leaves the list empty.
		if (edges.Count != count)
		{
			edges.Clear();
			for (int i = 1; i <= count; i++)
			{
				edges.Add((float)i / count);
			}
		}
	}
}
