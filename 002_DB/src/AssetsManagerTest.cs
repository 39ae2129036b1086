/*
 * On Start, loads the AllianceDlg prefab synchronously, clones it and puts the clone under root at
 * unit scale.
 */
using UnityEngine;
using System;

public class AssetsManagerTest : MonoBehaviour {
	
	public Transform root;

	// Use this for initialization
	void Start () {
	
		TestLoad();
	}
	
	void TestLoad() {
		UnityEngine.GameObject obj = (UnityEngine.Object)AssetManager.Instance.HandyLoad("Prefab/GUI_Prefabs/AllianceDlg", null) as GameObject;
		GameObject cloneObj = (GameObject)Instantiate(obj);
		cloneObj.transform.parent = root;
		// Setting parent keeps world scale, so local scale is reset to one afterwards.
		cloneObj.transform.localScale = Vector3.one;

	}
}
