/*
 * Parses a JSON array of objects, each mapping numeric ids to amounts, into one flat list of
 * MaterialElement. Within each object, entries follow the Hashtable's enumeration order.
 */
using System.Collections;
using System.Collections.Generic;

public class Materials : ICustomParse
{
	private List<MaterialElement> elements;

    public Materials()
    {
    }
	
	public void Parse(string conent)
	{
		// The list is reset before parsing, so bad input yields an empty list. Before any Parse
		// call, GetMaterials returns null.
		elements = new List<MaterialElement>();
		ArrayList dataObject = Utils.Json2Object(conent, true) as ArrayList;
		if(dataObject==null)
			return;
		for(int i=0; i<dataObject.Count; i++)
		{
			Hashtable hashtable = dataObject[i] as Hashtable;
			foreach(DictionaryEntry element in hashtable)
			{
				// For example, [{"101":2},{"102":1.5}] gives the elements (101, 2) and (102, 1.5).
				elements.Add(new MaterialElement(int.Parse(element.Key.ToString()),float.Parse(element.Value.ToString())));
			}
		}
	}

	public List<MaterialElement> GetMaterials()
	{
		return elements;
	}
	
	public class MaterialElement
	{
		public int internalID;
		public float amount;
		
		public MaterialElement(int internalID,float amount)
		{
			this.internalID = internalID;
			this.amount = amount;
		}
	}
}
