/*
 * Repositions a UITable, then sets a background widget's height to the table's content height
 * minus gap.
 */
using UnityEngine;

public class TableContainer : MonoBehaviour {
    public UITable table;
    public UIWidget backGroundWidget;
    public int gap = 5;
    public void ResetPosition()
    {
        table.Reposition();
        Bounds r = NGUIMath.CalculateRelativeWidgetBounds(table.transform);
        // Example: content 200 high with gap 5 gives a background of 195.
        backGroundWidget.height = (int)r.size.y - gap;
    }
}
