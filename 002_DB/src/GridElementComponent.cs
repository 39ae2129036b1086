using UnityEngine;
/*
 *@description 列表元素
 * */

public class GridElementComponent : ComponentRenderBase {
    /// <summary>
    /// A label element, it contains some string with same pattern
    /// </summary>
    public GameObject element;
    public UISprite backGround;
    public override void Init()
    {
        base.Init();
        GridElementComponentData d = data as GridElementComponentData;
        // Row height starts at 100 and grows to the tallest label.
        int gridHeight = 100;
        for (int i = 0; i < d.elements.Length; i++)
        {
            var go = NGUITools.AddChild(gameObject, element);
           
            var label = go.GetComponentInChildren<UILabel>();
            label.text = d.elements[i];

            gridHeight = Mathf.Max(gridHeight, label.height);

            //for more than 20 words, set alignement to left
            if (label.text.Length > 20)
            {
                label.alignment = NGUIText.Alignment.Left;   
            }
        }
        
        //re-position and resize
        var grid = this.GetComponentInChildren<UIGrid>();
        if (grid != null)
        {
            // Integer division splits the width evenly. Example: 700 across 3 elements gives 233
            // per cell. An empty array makes this divide by zero.
            grid.cellWidth = d.totalWidth / d.elements.Length;
            // Every element goes on a single row.
            grid.maxPerLine = d.elements.Length;
            grid.cellHeight = gridHeight;
            grid.Reposition();
        }
    }
}

public class GridElementComponentData : IComponentData
{
    //message inner .ex dragonid, index, bla bla
   public string[] elements;
   public int totalWidth;
   public GridElementComponentData(string[] elements, int totalWidth)
   {
       this.elements = elements;
       this.totalWidth = totalWidth;
   }
}
