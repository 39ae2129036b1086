/// <summary>
/// this class is a demo about the component's usage
/// </summary>
/// 
using System.Collections;
using UnityEngine;

public class ComponentTest:MonoBehaviour{

    public XYComponent component;

	// Use this for initialization
    void Start()
    {
        var hashtable = new Hashtable();
        hashtable.Add("x", 5);
        hashtable.Add("y", 10);

        // Fields are filled by serializing the hashtable to JSON and reading it back into
        // XYComponentData.
        component.FeedData<XYComponentData>(hashtable);
	}
}
