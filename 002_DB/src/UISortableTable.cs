/*
 * A UITable that orders its children with the assigned customSort comparison.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISortableTable : UITable
{
    public System.Comparison<Transform> customSort;
    protected override void Sort(List<Transform> list)
    {
        list.Sort(customSort);
    }
}
