/*
 * Builds metadata entries that map a composite key to a file's name, folder tag and location. It
 * also merges lists of such entries into one UTF-8 JSON byte array.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MetaData
{
	public const string metaDataPathName = "metadata.json";

	private const string fileName	= "file_name";
	private const string folderTag 	= "folder_tag";
	private const string location	= "location";

	private const string allTag     = "all";

	public static string AddAllDevicePrefix(string path,MetaDataLocation loc, out Hashtable metaData)
	{
		metaData = new Hashtable ();
		// For null or empty input, the out table stays empty and the method returns null.
		if (!string.IsNullOrEmpty (path)) {
			return CombinePath(path,allTag,loc.ToString(),out metaData);
		}
		return null;
	}
	
	private static string CombinePath(string path,string deviceName,string fileLoc,out Hashtable metaData)
	{	
		metaData = new Hashtable();
		// The key is location, folder tag and path joined by dots. For example, AddDevicePrefix
		// with path a.png, platform ios and resolution hd gives folder tag ioshd and key
		// <location>.ioshd.a.png.
		string key = string.Format("{0}.{1}.{2}",fileLoc,deviceName,path);
		
		Hashtable attr = new Hashtable();
		attr.Add(fileName,path);
		attr.Add(folderTag,deviceName);
		attr.Add(location,fileLoc);
		
		metaData.Add(key,attr);
		return key;
	}
	
	public static string AddDevicePrefix (string path, string platform, string resolution,MetaDataLocation loc, out Hashtable metaData){
		metaData = new Hashtable ();
		if (!string.IsNullOrEmpty (path) && !string.IsNullOrEmpty(platform) && !string.IsNullOrEmpty(resolution)) {
			return CombinePath(path,platform+resolution,loc.ToString(),out metaData);
		}
		return null;
	}
	
	public static byte[] CreateMetaDataJSON(List<Hashtable> hashtables)
	{
		Hashtable totalTable = new Hashtable();
		for (int i = 0;i<hashtables.Count;i++)
		{	
			Hashtable table = hashtables[i];
			foreach (DictionaryEntry kvp in table)
			{
				// Hashtable.Add throws on a duplicate key, so every key across the whole list must
				// be unique.
				totalTable.Add(kvp.Key,kvp.Value);
			}
		}
		
		string json		= Utils.Object2Json(totalTable);
		byte[] byteData	= System.Text.Encoding.UTF8.GetBytes(json);
		
		return byteData;
	}
	
}
