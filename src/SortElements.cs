/*
 * Orders GameObjects by name through the non-generic IComparer interface, using string comparison.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SortElements : IComparer {
	public virtual int Compare ( object el1, object el2 )
	{
		return ((el1 as GameObject).gameObject.name).CompareTo((el2 as GameObject).gameObject.name);
	}

}
