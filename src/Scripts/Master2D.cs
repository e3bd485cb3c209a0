using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class ElementSorter : IComparer<Element2D>
{
	public int Compare(Element2D ae, Element2D be)
	{
		if (ae == null && be == null)
		{
			return 0;
		}
		else if (ae == null)
		{
			return 1;
		}
		else if (be == null)
		{
			return -1;
		}
		else
		{
			return ae.depth.CompareTo(be.depth);
		}
	}
}
