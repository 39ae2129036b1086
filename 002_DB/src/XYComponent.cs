/*
 * Copies the x and y strings from XYComponentData into two labels.
 */
using UnityEngine;

public class XYComponent : ComponentRenderBase
{
    public UILabel x;
    public UILabel y;
    public UITexture texture;
	void Start () {
	
	}

    public override void Init()
    {
        base.Init();
        var local = data as XYComponentData;
        x.text = local.x.ToString();
        y.text = local.y.ToString();
    }

	
}

public class XYComponentData : IComponentData
{
    public string x;
    public string y;
}
