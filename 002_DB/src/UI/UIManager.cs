using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Runs the views of the 2D UI under uiRoot, in three layers from bottom to top: the dialog
	/// stack (full-screen dialogs; a new one hides the one beneath unless asked not to), the popup
	/// stack (popups over the dialogs, each one's panels above the last) and the system blockers
	/// (one per name, over everything). Views are loaded by path under the layer's folder
	/// (DIALOG_ROOT, POPUP_ROOT, BLOCKER_ROOT) and destroyed when they close.
	/// </summary>
	public class UIManager : MonoBehaviour
	{
		private const string DIALOG_ROOT = "Prefab/UI/Dialogs/";

		private const string POPUP_ROOT = "Prefab/UI/Popups/";

		private const string BLOCKER_ROOT = "Prefab/UI/SystemBlockers/";

		private const string HUD_ROOT = "Prefab/UI/Huds/";

		private const string PUBLIC_HUD = "PublicHUD";

		private const string SYSTEM_MEGAPHONE = "SystemMegaphone";

		private const string SYSTEM_ANNOUNCEMENT = "SystemAnnouncement";

		private const string CONFIRMATION_BOX = "ChooseConfirmationBox";

		/// <summary>
		/// Panel depth above which the first popup's panels are placed.
		/// </summary>
		private const int POPUP_BASE_DEPTH = 100;

		private const string NET_ERROR_BLOCKER = "NetErrorBlocker";

		private const string MANUAL_BLOCKER = "ManualBlocker";

		public static UIManager inst;

		public UIRoot uiRoot;

		public Camera ui2DCamera;

		public Camera ui2DOverlayCamera;

		public Camera ui3DCamera;

		/// <summary>
		/// The camera over the city, from the UIManager object in the scene.
		/// </summary>
		public CityCamera cityCamera;

		public UIAtlas atlasBasicGui;

		public UIAtlas atlasGUI_2;

		/// <summary>
		/// The one-line banner that callers show directly (see Toast.Show).
		/// </summary>
		public Toast toast;

		/// <summary>
		/// The loading screen, up from the start until the game hides it.
		/// </summary>
		public SplashScreen splashScreen;

		/// <summary>
		/// The kingdom map's camera, from the UIManager object in the scene.
		/// </summary>
		public TileCamera tileCamera;

		/// <summary>
		/// The running jobs' timers over the kingdom map; Init fills it once the player's data is in.
		/// </summary>
		public TimerHUD timerHUD;

		/// <summary>
		/// The cloud that covers a switch between the city and the kingdom map.
		/// </summary>
		public CloudScreen cloud;

		/// <summary>
		/// The HUD over the city and the maps, loaded by InitPublicHud; null until it has loaded.
		/// </summary>
		public PublicHUD publicHUD
		{
			get;
			private set;
		}

		public PriorityPopupQueue priorityPopupQueue
		{
			get;
			private set;
		} = new PriorityPopupQueue();

		/// <summary>
		/// Raised with true when the last popup on the stack has closed.
		/// </summary>
		public event Action<bool> onAllPopupClosed;

		/// <summary>
		/// Raised with true when the last system blocker has been hidden.
		/// </summary>
		public event Action<bool> onAllSystemBlockerClosed;

		/// <summary>
		/// Raised with true when the public HUD comes back, false when it goes; not on a show or hide
		/// that changes nothing.
		/// </summary>
		public event Action<bool> onPublicHudStateChange;

		private List<Dialog> m_DialogStack = new List<Dialog>();

		private List<Popup> m_PopupStack = new List<Popup>();

		/// <summary>
		/// The highest panel depth of each open popup; the next popup goes above the top one's.
		/// </summary>
		private Dictionary<Popup, int> m_TopDepths = new Dictionary<Popup, int>();

		private Dictionary<string, SystemBlocker> m_Blockers = new Dictionary<string, SystemBlocker>();

		private int m_NextPopupID = 1;

		/// <summary>
		/// Set while HideTimerHud holds the timer HUD down; m_TimerHudShown is what ShowTimerHud
		/// gives back.
		/// </summary>
		private bool m_TimerHudHidden;

		private bool m_TimerHudShown;

		public int dialogStackCount
		{
			get { return m_DialogStack.Count; }
		}

		public int popupStackCount
		{
			get { return m_PopupStack.Count; }
		}

		public bool HasSystemBlocker
		{
			get { return m_Blockers.Count > 0; }
		}

		private void Awake()
		{
			inst = this;
		}

		#region Dialogs

		/// <summary>
		/// Loads the dialog at DIALOG_ROOT + path, puts it on top of the dialog stack and runs its
		/// create, open and show with the parameter. The dialog beneath is hidden when hidePreDlg is
		/// set; the popups close first when closeAllPopup is set; useTransition goes to the
		/// dialog's UseTransition when it fades (a global Dialog). The first dialog on the stack
		/// hides the public HUD. Returns null, with an error logged, when the path loads no dialog.
		/// </summary>
		public Dialog OpenDlg(string path, UIControler.UIParameter param = null, bool hidePreDlg = true, bool closeAllPopup = true, bool useTransition = true)
		{
			Dialog dlg = Load<Dialog>(DIALOG_ROOT + path);
			if (dlg == null)
			{
				return null;
			}
			if (closeAllPopup)
			{
				CloseAllPopup(null);
			}
			Dialog pre = TopDialog;
			if (pre != null && hidePreDlg)
			{
				pre.RunHide(null);
			}
			if (pre == null)
			{
				HidePublicHud();
			}
			dlg.dialogType = dlg.name;
			global::Dialog fading = dlg as global::Dialog;
			if (fading != null)
			{
				fading.UseTransition = useTransition;
			}
			m_DialogStack.Add(dlg);
			dlg.RunCreate(param);
			dlg.RunOpen(param);
			dlg.RunShow(param);
			return dlg;
		}

		/// <summary>
		/// Closes the top dialog with the parameter and shows the one beneath, as BackToPreDlg does.
		/// </summary>
		public void CloseDlg(UIControler.UIParameter param = null)
		{
			BackToPreDlg(param, null);
		}

		/// <summary>
		/// Closes the popups and the top dialog (with closeParam), and shows the dialog beneath
		/// (with showParam) if there is one, else the public HUD.
		/// </summary>
		public void BackToPreDlg(UIControler.UIParameter closeParam = null, UIControler.UIParameter showParam = null)
		{
			CloseAllPopup(null);
			if (m_DialogStack.Count == 0)
			{
				return;
			}
			PopDialog(closeParam);
			Dialog pre = TopDialog;
			if (pre != null)
			{
				pre.RunShow(showParam);
			}
			else
			{
				ShowPublicHud();
			}
		}

		/// <summary>
		/// Whether the top dialog was loaded from a path ending in this name.
		/// </summary>
		public bool IsTheCurrentDialog(string dialogType)
		{
			Dialog top = TopDialog;
			return top != null && top.dialogType == LastPart(dialogType);
		}

		private Dialog TopDialog
		{
			get { return m_DialogStack.Count > 0 ? m_DialogStack[m_DialogStack.Count - 1] : null; }
		}

		private void PopDialog(UIControler.UIParameter param)
		{
			Dialog dlg = TopDialog;
			m_DialogStack.RemoveAt(m_DialogStack.Count - 1);
			if (dlg.gameObject.activeSelf)
			{
				dlg.RunHide(param);
			}
			dlg.RunClose(param);
			dlg.RunFinalize(param);
			Destroy(dlg.gameObject);
		}

		#endregion

		#region Popups

		/// <summary>
		/// Loads the popup at POPUP_ROOT + path over the dialogs and the other popups, gives it the
		/// next ID and runs its create, open and show. Returns null, with an error logged, when the
		/// path loads no popup.
		/// </summary>
		public Popup OpenPopup(string path, UIControler.UIParameter param = null)
		{
			Popup popup = Load<Popup>(POPUP_ROOT + path);
			if (popup == null)
			{
				return null;
			}
			int baseDepth = POPUP_BASE_DEPTH;
			if (m_PopupStack.Count > 0)
			{
				Popup top = m_PopupStack[m_PopupStack.Count - 1];
				baseDepth = m_TopDepths[top];
			}
			m_TopDepths[popup] = Math.Max(popup.ResetPanelDepth(baseDepth), baseDepth + 1);
			popup.popupType = popup.name;
			popup.ID = m_NextPopupID++;
			m_PopupStack.Add(popup);
			popup.RunCreate(param);
			popup.RunOpen(param);
			popup.RunShow(param);
			return popup;
		}

		/// <summary>
		/// Closes the popup with this ID wherever it is on the stack; an unknown ID does nothing.
		/// </summary>
		public void ClosePopup(int id, UIControler.UIParameter param = null)
		{
			for (int i = m_PopupStack.Count - 1; i >= 0; i--)
			{
				if (m_PopupStack[i].ID == id)
				{
					ClosePopupAt(i, param);
					break;
				}
			}
			if (m_PopupStack.Count == 0 && onAllPopupClosed != null)
			{
				onAllPopupClosed(true);
			}
		}

		public void CloseTopPopup()
		{
			if (m_PopupStack.Count > 0)
			{
				ClosePopup(m_PopupStack[m_PopupStack.Count - 1].ID, null);
			}
		}

		/// <summary>
		/// Closes every popup, top first. onAllPopupClosed is raised only when there were popups.
		/// </summary>
		public void CloseAllPopup(UIControler.UIParameter param = null)
		{
			if (m_PopupStack.Count == 0)
			{
				return;
			}
			while (m_PopupStack.Count > 0)
			{
				ClosePopupAt(m_PopupStack.Count - 1, param);
			}
			if (onAllPopupClosed != null)
			{
				onAllPopupClosed(true);
			}
		}

		public bool IsTopPopup(int id)
		{
			return m_PopupStack.Count > 0 && m_PopupStack[m_PopupStack.Count - 1].ID == id;
		}

		/// <summary>
		/// The popup leaves the stack before its hooks run, so a hook that opens or closes popups
		/// sees the stack without it.
		/// </summary>
		private void ClosePopupAt(int index, UIControler.UIParameter param)
		{
			Popup popup = m_PopupStack[index];
			m_PopupStack.RemoveAt(index);
			m_TopDepths.Remove(popup);
			if (popup.gameObject.activeSelf)
			{
				popup.RunHide(param);
			}
			popup.RunClose(param);
			popup.RunFinalize(param);
			Destroy(popup.gameObject);
		}

		#endregion

		#region HUDs

		/// <summary>
		/// Loads the public HUD under the UI root on a later frame, runs its create, open and show,
		/// and hands it to onLoaded; nothing is called when the view is not found.
		/// </summary>
		public void InitPublicHud(Action<PublicHUD> onLoaded)
		{
			string path = HUD_ROOT + PUBLIC_HUD;
			AssetManager.Instance.LoadAsync(path, (asset, found) =>
			{
				GameObject prefab = asset as GameObject;
				if (!found || prefab == null || prefab.GetComponent<PublicHUD>() == null)
				{
					Debug.LogError("UIManager: no PublicHUD at " + path);
					return;
				}
				GameObject go = NGUITools.AddChild(uiRoot.gameObject, prefab);
				go.name = PUBLIC_HUD;
				AssetManager.Instance.UnLoadAsset(path);
				publicHUD = go.GetComponent<PublicHUD>();
				publicHUD.RunCreate(null);
				publicHUD.RunOpen(null);
				publicHUD.RunShow(null);
				onLoaded(publicHUD);
			}, typeof(GameObject));
		}

		/// <summary>
		/// Starts the HUD parts that follow the player's data, once the public HUD is up: the timer
		/// HUD takes the running jobs and follows new ones; the broadcast HUDs load and show the
		/// megaphone and announcement pushes.
		/// </summary>
		public void Init()
		{
			timerHUD.InitTimerHud();
			LoadHud<SystemMegaphone>(SYSTEM_MEGAPHONE, hud =>
			{
				systemMegaphone = hud;
				hud.Init();
				MessageHub.inst.GetPortByAction(PortType.PUSH_SYSTEM_MEGAHONE).AddEvent(OnMegaphonePush);
			});
			LoadHud<SystemAnnouncement>(SYSTEM_ANNOUNCEMENT, hud =>
			{
				systemAnnouncement = hud;
				hud.Init();
				MessageHub.inst.GetPortByAction(PortType.PUSH_SYSTEM_ANNOUCEMENT).AddEvent(OnAnnouncementPush);
			});
		}

		/// <summary>
		/// The players' megaphone messages, shown over every view.
		/// </summary>
		public SystemMegaphone systemMegaphone
		{
			get;
			private set;
		}

		/// <summary>
		/// The system's announcements, shown over every view.
		/// </summary>
		public SystemAnnouncement systemAnnouncement
		{
			get;
			private set;
		}

		/// <summary>
		/// Loads a HUD under the UI root on a later frame, as InitPublicHud does, runs its create
		/// and open, and hands it to onLoaded.
		/// </summary>
		private void LoadHud<T>(string name, Action<T> onLoaded) where T : Hud
		{
			string path = HUD_ROOT + name;
			AssetManager.Instance.LoadAsync(path, (asset, found) =>
			{
				GameObject prefab = asset as GameObject;
				if (!found || prefab == null || prefab.GetComponent<T>() == null)
				{
					Debug.LogError("UIManager: no " + name + " at " + path);
					return;
				}
				GameObject go = NGUITools.AddChild(uiRoot.gameObject, prefab);
				go.name = name;
				AssetManager.Instance.UnLoadAsset(path);
				T hud = go.GetComponent<T>();
				hud.RunCreate(null);
				hud.RunOpen(null);
				onLoaded(hud);
			}, typeof(GameObject));
		}

		/// <summary>
		/// A megaphone push: {"user_name": the speaker, "message": the text}.
		/// </summary>
		private void OnMegaphonePush(object data)
		{
			Hashtable payload = data as Hashtable;
			if (payload != null && systemMegaphone != null)
				systemMegaphone.ShowMessage(payload["user_name"] as string, payload["message"] as string);
		}

		/// <summary>
		/// An announcement push: {"message": the text}.
		/// </summary>
		private void OnAnnouncementPush(object data)
		{
			Hashtable payload = data as Hashtable;
			if (payload != null && systemAnnouncement != null)
				systemAnnouncement.ShowMessage(payload["message"] as string);
		}

		public void ShowPublicHud()
		{
			if (publicHUD == null)
			{
				return;
			}
			bool wasShown = publicHUD.IsShow;
			publicHUD.RunShow(null);
			if (!wasShown && onPublicHudStateChange != null)
			{
				onPublicHudStateChange(true);
			}
		}

		public void HidePublicHud()
		{
			if (publicHUD == null)
			{
				return;
			}
			bool wasShown = publicHUD.IsShow;
			publicHUD.RunHide(null);
			if (wasShown && onPublicHudStateChange != null)
			{
				onPublicHudStateChange(false);
			}
		}

		/// <summary>
		/// Takes the timer HUD down until ShowTimerHud, which puts it back as it was (the game mode
		/// decides whether it shows at all); a second hide keeps the first one's state.
		/// </summary>
		public void HideTimerHud()
		{
			if (!m_TimerHudHidden)
			{
				m_TimerHudHidden = true;
				m_TimerHudShown = timerHUD.Display;
			}
			timerHUD.Display = false;
		}

		public void ShowTimerHud()
		{
			if (m_TimerHudHidden)
			{
				m_TimerHudHidden = false;
				timerHUD.Display = m_TimerHudShown;
			}
		}

		#endregion

		/// <summary>
		/// Queues the standard toast of this Toast table identifier.
		/// </summary>
		public void ShowBasicToast(string identifier)
		{
			ToastManager.Instance.AddBasicToast(identifier);
		}

		/// <summary>
		/// Asks for a choice in the confirmation box: confirm answers the confirm button, cancel the
		/// cancel button (either may be null); buttons picks which show.
		/// </summary>
		public void ShowConfirmationBox(string title, string content, string confirmLabel, string cancelLabel, ChooseConfirmationBox.ButtonState buttons, Action confirm, Action cancel)
		{
			ChooseConfirmationBox.Parameter param = new ChooseConfirmationBox.Parameter();
			param.title = title;
			param.content = content;
			param.confirmLabel = confirmLabel;
			param.cancelLabel = cancelLabel;
			param.buttonState = buttons;
			param.onConfirm = confirm;
			param.onCancel = cancel;
			OpenPopup(CONFIRMATION_BOX, param);
		}

		#region Touch circles

		/// <summary>
		/// Opens the circle of buttons around the city building; the selection has filled its list.
		/// </summary>
		public void OpenCityTouchCircle(Transform target)
		{
			CityTouchCircle.Instance.Open(target);
		}

		public void CloseCityTouchCircle()
		{
			CityTouchCircle.Instance.CloseSelf();
		}

		/// <summary>
		/// Opens the kingdom circle under the scene object; the map has filled its tile and buttons.
		/// </summary>
		public void OpenKingdomTouchCircle(Transform parent)
		{
			KingdomTouchCircle.Instance.Open(parent);
		}

		/// <summary>
		/// Opens the kingdom circle on a march: under the given object, else under the march's own
		/// view on the map; nothing opens for a march that is unknown or has no view. The player's
		/// own marches get the speed-up, recall and detail buttons.
		/// </summary>
		public void OpenKingdomArmyCircle(long marchId, Transform parent = null)
		{
			DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(marchId);
			if (marchData == null)
			{
				return;
			}
			if (parent == null)
			{
				global::March.March march;
				if (!GameEngine.Instance.marchSystem.marches.TryGetValue(marchId, out march) || march.troopsView == null)
				{
					return;
				}
				parent = march.troopsView._circleBtnParent;
			}
			CloseKingdomTouchCircle();
			KingdomCirclePara para = KingdomTouchCircle.Instance.Para;
			para.mode = CircleMode.Troop;
			para.marchData = marchData;
			if (marchData.ownerUid == PlayerData.inst.uid)
			{
				Dictionary<string, CityCircleBtnPara> paraTable = KingdomCircleBtnCollection.Instance.CircleBtnPair;
				para.tList.Add(paraTable["troopSpeedup"]);
				para.tList.Add(paraTable["troopRecall"]);
				para.tList.Add(paraTable["troopInfo"]);
			}
			KingdomTouchCircle.Instance.Open(parent);
		}

		/// <summary>
		/// Closes the kingdom circle if it is open.
		/// </summary>
		public void CloseKingdomTouchCircle()
		{
			if (KingdomTouchCircle.IsAvailable && KingdomTouchCircle.Instance.gameObject.activeSelf)
			{
				KingdomTouchCircle.Instance.Close();
			}
		}

		/// <summary>
		/// Gives touches and the mouse back to the 2D UI (its UICamera handles them again).
		/// </summary>
		public void EnableUI2DTouchAndMouse()
		{
			SetUI2DTouchAndMouse(true);
		}

		/// <summary>
		/// Takes touches and the mouse away from the 2D UI, so that they reach the map alone.
		/// </summary>
		public void DisableUI2DTouchAndMouse()
		{
			SetUI2DTouchAndMouse(false);
		}

		private void SetUI2DTouchAndMouse(bool on)
		{
			UICamera uiCamera = ui2DCamera != null ? ui2DCamera.GetComponent<UICamera>() : null;
			if (uiCamera != null)
			{
				uiCamera.enabled = on;
			}
		}

		#endregion

		#region System blockers

		/// <summary>
		/// Shows the blocker at BLOCKER_ROOT + name over everything. A blocker of that name already
		/// up is shown again with the new parameter rather than loaded twice.
		/// </summary>
		public void ShowSystemBlocker(string name, UIControler.UIParameter param = null)
		{
			SystemBlocker blocker;
			if (m_Blockers.TryGetValue(name, out blocker))
			{
				blocker.RunShow(param);
				return;
			}
			blocker = Load<SystemBlocker>(BLOCKER_ROOT + name);
			if (blocker == null)
			{
				return;
			}
			m_Blockers[name] = blocker;
			blocker.RunCreate(param);
			blocker.RunOpen(param);
			blocker.RunShow(param);
		}

		/// <summary>
		/// Takes down the blocker of that name; hiding one that is not up does nothing, so callers
		/// may hide more than once.
		/// </summary>
		public void HideSystemBlocker(string name, UIControler.UIParameter param = null)
		{
			SystemBlocker blocker;
			if (!m_Blockers.TryGetValue(name, out blocker))
			{
				return;
			}
			m_Blockers.Remove(name);
			if (blocker.gameObject.activeSelf)
			{
				blocker.RunHide(param);
			}
			blocker.RunClose(param);
			blocker.RunFinalize(param);
			Destroy(blocker.gameObject);
			if (m_Blockers.Count == 0 && onAllSystemBlockerClosed != null)
			{
				onAllSystemBlockerClosed(true);
			}
		}

		/// <summary>
		/// A full-screen wait that its caller takes down with HideManualBlocker, apart from the
		/// request loader's own wait.
		/// </summary>
		public void ShowManualBlocker()
		{
			ShowSystemBlocker(MANUAL_BLOCKER, null);
		}

		public void HideManualBlocker()
		{
			HideSystemBlocker(MANUAL_BLOCKER, null);
		}

		/// <summary>
		/// Shows the network error box. The labels go to the left (or centre) and right buttons;
		/// buttons picks which show. yesOrOk answers the right and centre buttons, no the left one,
		/// close the close button.
		/// </summary>
		public void ShowNetErrorBox(string title, string message, string yesOrOkLabel, string noLabel, NetErrorBlocker.ButtonState buttons, Action yesOrOk, Action no, Action close)
		{
			NetErrorBlocker.Parameter param = new NetErrorBlocker.Parameter();
			param.title = title;
			param.message = message;
			param.yesOrOklabel_left = yesOrOkLabel;
			param.nolabel_right = noLabel;
			param.buttonState = buttons;
			param.yesOrOkHandler_right = yesOrOk;
			param.noHandler_left = no;
			param.closeHandler = close;
			ShowSystemBlocker(NET_ERROR_BLOCKER, param);
		}

		public void HideNetErrorBox()
		{
			HideSystemBlocker(NET_ERROR_BLOCKER, null);
		}

		#endregion

		/// <summary>
		/// The device's back key. A system blocker swallows it; otherwise it closes the top popup,
		/// or else goes back from the top dialog (or closes it when it is the only one), as the
		/// dialog's own back and close buttons would. Returns false when there was nothing to take
		/// it, so the caller can offer to quit.
		/// </summary>
		public bool OnEscapeHandler()
		{
			if (m_Blockers.Count > 0)
			{
				return true;
			}
			if (m_PopupStack.Count > 0)
			{
				CloseTopPopup();
				return true;
			}
			Dialog top = TopDialog;
			if (top == null)
			{
				return false;
			}
			if (m_DialogStack.Count > 1)
			{
				top.OnBackKeyPress();
			}
			else
			{
				top.OnCloseKeyPress();
			}
			return true;
		}

		/// <summary>
		/// The game goes to the background: popups waiting for an answer are closed, since what
		/// they asked about may be stale on return.
		/// </summary>
		public void OnLostDevice()
		{
			CloseAllPopup(null);
		}

		/// <summary>
		/// Takes down every view and forgets the listeners, for a restart; the timer HUD lets go of
		/// the jobs.
		/// </summary>
		public void Dispose()
		{
			onAllPopupClosed = null;
			onAllSystemBlockerClosed = null;
			onPublicHudStateChange = null;
			timerHUD.Dispose();
			MessageHub.inst.GetPortByAction(PortType.PUSH_SYSTEM_MEGAHONE).RemoveEvent(OnMegaphonePush);
			MessageHub.inst.GetPortByAction(PortType.PUSH_SYSTEM_ANNOUCEMENT).RemoveEvent(OnAnnouncementPush);
			if (publicHUD != null)
			{
				publicHUD.Dispose();
				publicHUD.RunClose(null);
				publicHUD.RunFinalize(null);
				Destroy(publicHUD.gameObject);
				publicHUD = null;
			}
			CloseAllPopup(null);
			while (m_DialogStack.Count > 0)
			{
				PopDialog(null);
			}
			foreach (string name in new List<string>(m_Blockers.Keys))
			{
				HideSystemBlocker(name, null);
			}
			priorityPopupQueue = new PriorityPopupQueue();
		}

		/// <summary>
		/// Loads the view at path and puts a copy under the UI root; null, with an error logged,
		/// when the view has no T at its root.
		/// </summary>
		private T Load<T>(string path) where T : UIControler
		{
			GameObject prefab = AssetManager.Instance.HandyLoad(path, typeof(GameObject)) as GameObject;
			if (prefab == null || prefab.GetComponent<T>() == null)
			{
				Debug.LogError("UIManager: no " + typeof(T).Name + " at " + path);
				return null;
			}
			GameObject go = NGUITools.AddChild(uiRoot.gameObject, prefab);
			go.name = LastPart(path);
			return go.GetComponent<T>();
		}

		private static string LastPart(string path)
		{
			int slash = path.LastIndexOf('/');
			return slash < 0 ? path : path.Substring(slash + 1);
		}
	}
}
