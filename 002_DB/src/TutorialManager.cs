using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class TutorialManager : MonoBehaviour 
{
	private class BITutorialStep {
		public string key = "tutorial_step";
		public string value;
	}
	
	private class BIFormat {
		public BITutorialStep d_c1;
		public BITutorialStep d_c2;
		public BITutorialStep d_c3;
	}

	private static TutorialManager _instance;
	
	public static TutorialManager Instance{
		get{
			if(_instance == null){
				_instance = TutorialManager.FindObjectOfType<TutorialManager>();
				if(null == _instance){
					throw new ArgumentException("TutorialManager hasn't been created yet.");
				}
				_instance.DataQueue = new List<TutorialData>();
			}
			return _instance;
		}
	}

	private List<TutorialData> dataQueue;
	public List<TutorialData> DataQueue{
		get{
			return dataQueue;
		}
		set{
			dataQueue = value;
		}
	}

	private GameObject dialog;
	private bool isRunning;
	public bool IsRunning{
		get{
			return isRunning;
		}
	}

	private bool isPause;
	public bool IsPause
	{
		get
		{
			return isPause;
		}
	}

	private float _zoomFactorCache;
	private float _zoomSpeedCache;
	private LayerMask cacheCityCamera = 0;
	private LayerMask cacheTileCamera = 0;
	private LayerMask cacheUI2DCamera = 0;
	private LayerMask cacheUIOverlay2DCamera = 0;

	private UICamera ccamera;
	private UICamera tcamera;
	private UICamera u2camera;
	private UICamera u2Overlaycamera;

	#region Public Api
	public void Startup(){
		if(UI.UIManager.inst.dialogStackCount != 0 || UI.UIManager.inst.popupStackCount != 0 || UI.UIManager.inst.HasSystemBlocker)
		{
			UI.UIManager.inst.onPublicHudStateChange += OnPublicHudShow;
			UI.UIManager.inst.onAllPopupClosed += OnPublicHudShow;
			UI.UIManager.inst.onAllSystemBlockerClosed += OnPublicHudShow;
		}
		else
		{
			StartTutorial();
		}
	}

	private void OnPublicHudShow(bool show)
	{
		if (UI.UIManager.inst.dialogStackCount == 0
			&& UI.UIManager.inst.popupStackCount == 0
			&& !UI.UIManager.inst.HasSystemBlocker)
		{
			StartTutorial();
		}
	}
	private void StartTutorial()
	{
		if (0 == DataQueue.Count || isRunning)
		{
			return;
		}
		CreateDialogInstance ();
		var dialogScript = dialog.GetComponent<TutorialDialog> ();
		dialogScript.onFinished += NextStep;
		isRunning = true;

		//cache old data
		var cacore = UI.UIManager.inst.cityCamera;
		_zoomFactorCache = cacore.zoomSmoothFactor;
		_zoomSpeedCache = cacore.zoomSpeed;
		CacheOldCameraLayerMask ();
		ActiveTutorialLayer (true);

		BeginTutorial ();
	}
	private void CreateDialogInstance()
	{
		if (null == dialog) {
			UnityEngine.Object prefab = AssetManager.Instance.HandyLoad ("Prefab/UI/Dialogs/Tutorial/Tutorial", null);
			dialog = GameObject.Instantiate (prefab) as GameObject;
			dialog.transform.parent = UI.UIManager.inst.ui2DOverlayCamera.transform;
			dialog.transform.localScale = Vector3.one;
		}
	}
	public void Terminate(){
		if(!isRunning){
			return;
		}
		isRunning = false;
		isPause = false;

		//reset old data
		var cacore = UI.UIManager.inst.cityCamera;
		cacore.zoomSmoothFactor = _zoomFactorCache;
		cacore.zoomSpeed = _zoomSpeedCache;

		//reset event handl
		var dialogScript = dialog.GetComponent<TutorialDialog> ();
		dialogScript.onFinished -= NextStep;

		UI.UIManager.inst.onPublicHudStateChange -= OnPublicHudShow;
		UI.UIManager.inst.onAllPopupClosed -= OnPublicHudShow;
		UI.UIManager.inst.onAllSystemBlockerClosed -= OnPublicHudShow;
		DestoryDialogInstance ();
		ResetCameraLayer ();
	}
	public void Pause(){
		if (!isPause && isRunning) {
			dialog.SetActive (false);
			ActiveTutorialLayer (false);
			isPause = true;
		}
	}
	public void Resume(){
		if (isPause) {
			dialog.SetActive (true);
			ActiveTutorialLayer (true);
			isPause = false;
		}
	}
	private void DestoryDialogInstance(){
		dialog.gameObject.SetActive(false);
		dialog.transform.parent = null;
		GameObject.Destroy(dialog);
		dialog = null;
	}
	#endregion

	#region Data Pool

	private void BeginTutorial(){
		if (DataQueue.Count > 0) 
		{
			if (!Application.isEditor)
			{
				BITutorialStep a = new BITutorialStep();
				a.key = "action";
				a.value = "step";

				BITutorialStep b = new BITutorialStep();
				b.value = DataQueue[0].name;

				BITutorialStep c = new BITutorialStep();
				c.key = "opening";
				c.value = OpeningCinematicManager.Instance.Resolution.ToString();

				BIFormat form = new BIFormat();
				form.d_c1 = a;
				form.d_c2 = b;
				form.d_c3 = c;

				string json = JsonWriter.Serialize(form);

				#if UNITY_ANDROID
				Funplus.FunplusBi.Instance.TraceEvent("tutorial", json);
				#endif
			}

			var dialogScript = dialog.GetComponent<TutorialDialog>();
			dialogScript.Open (new TutorialDialog.Parameter (){ td = DataQueue[0] });
		} else {
			Terminate ();
		}
	}

	public void NextStep(){
		DataQueue.RemoveAt (0);
		BeginTutorial ();
	}

	#endregion

	#region UI Layer

	private void CacheOldCameraLayerMask(){
		ccamera = UI.UIManager.inst.cityCamera.GetComponent<UICamera> ();
		cacheCityCamera = ccamera.eventReceiverMask;
		tcamera = UI.UIManager.inst.tileCamera.GetComponent<UICamera> ();
		cacheTileCamera = tcamera.eventReceiverMask;
		u2camera = UI.UIManager.inst.ui2DCamera.GetComponent<UICamera> ();
		cacheUI2DCamera = u2camera.eventReceiverMask;
		u2Overlaycamera = UI.UIManager.inst.ui2DOverlayCamera.GetComponent<UICamera> ();
		cacheUIOverlay2DCamera = u2Overlaycamera.eventReceiverMask;
	}

	public void ActiveTutorialLayer(bool b){
		if (b) {
			u2camera.eventReceiverMask = 0;
			ccamera.eventReceiverMask = 0;
			tcamera.eventReceiverMask = 0;
			u2Overlaycamera.eventReceiverMask = 1 << GameEngine.Instance.TutorialLayer;
		}
		else
		{
			u2camera.eventReceiverMask = cacheUI2DCamera;
			ccamera.eventReceiverMask = cacheCityCamera;
			tcamera.eventReceiverMask = cacheTileCamera | (1 << GameEngine.Instance.TileLayer) | (1 << GameEngine.Instance.PVPUILayer);
			u2Overlaycamera.eventReceiverMask = cacheUIOverlay2DCamera;
		}
	}

	public void ResetCameraLayer(){
		u2camera.eventReceiverMask = cacheUI2DCamera;
		ccamera.eventReceiverMask = cacheCityCamera;
		tcamera.eventReceiverMask = cacheTileCamera;
		u2Overlaycamera.eventReceiverMask = cacheUIOverlay2DCamera;
	}
	#endregion
}
