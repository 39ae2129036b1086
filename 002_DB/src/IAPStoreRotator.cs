/*
 * Unity component that shows store offers as a wrapping, centered carousel of panels, with one
 * toggle knob per offer. SetPackageList rebuilds the panels and knobs from a package list. Update
 * then slides the content left every few seconds, but only while at least three offers exist and
 * the user is not dragging. Centering a panel updates the title and the knob, and the offer of the
 * selected knob opens in a purchase popup.
 */
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class IAPStoreRotator : MonoBehaviour
{
	private const float ROTATOR_INTERVAL = 5f;
	public UILabel m_PackageName;
	public GameObject m_PackagePrefab;
	public UIWrapContent m_WrapContent;
	public UICenterOnChild m_Center;
	public UIGrid m_PackageGrid;
	public UIScrollView m_PackageScrollView;
	public GameObject m_KnobPrefab;
	public UIGrid m_KnobGrid;

	private List<IAPStorePackage> m_Packages = null;
	private float m_RotatorSeconds;
	private bool m_Rotating;
	private List<IAPStorePackagePanel> m_ItemPackageList = new List<IAPStorePackagePanel>();
	private List<UIToggle> m_KnobList = new List<UIToggle>();
	private TweenPosition m_TweenPosition;

	public void SetPackageList(List<IAPStorePackage> packages)
	{
		m_Packages = packages;
		UpdateItemPackages();
	}

	public void OnShowPackageDetail()
	{
		IAPBuyConfirmPopup.Parameter param = new IAPBuyConfirmPopup.Parameter();
		int index = GetSelectedIndex();
		if (index < 0) return;
		param.package = m_Packages[index];
		UIManager.inst.OpenPopup("IAPBuyConfirmPopup", param);
	}

	private void StopRotator()
	{
		// Zeroing the timer means rotation resumes only after a full interval, for example 5 s
		// after a drag ends.
		m_RotatorSeconds = 0;
		m_Rotating = false;
		if (m_TweenPosition) m_TweenPosition.enabled = false;
	}

	private void Update()
	{
		if (m_Packages == null || m_Packages.Count <= 2)
		{
			// do not rotate since we cannot avoid to see empty ugly slot.
			StopRotator();
			return;
		}
		
		if (m_PackageScrollView.isDragging)
		{
			StopRotator();
			return;
		}

		// Each time the timer passes 5 s, this starts a 1-second tween that moves the content 860
		// units left, and it restarts the timer.
		if (m_RotatorSeconds > ROTATOR_INTERVAL)
		{
			m_RotatorSeconds = 0;

			Vector3 localPos = m_WrapContent.transform.localPosition;
			localPos.x -= 860;

			m_TweenPosition = TweenPosition.Begin(m_WrapContent.gameObject, 1, localPos, false);
			m_TweenPosition.SetOnFinished(OnTweenFinished);

			m_Rotating = true;
		}
		else
		{
			m_RotatorSeconds += Time.deltaTime;
		}

		if(m_Rotating)
		{
			// clean up residual data.
			m_WrapContent.WrapContent();
		}
	}

	private void OnTweenFinished()
	{
		m_Rotating = false;
		// Snaps to the nearest panel once the slide ends.
		m_Center.Recenter();
	}

	private void ClearItemPackages()
	{
		foreach (var item in m_KnobList)
		{
			item.gameObject.SetActive(false);
			// Each item is unparented first because Destroy is deferred to the end of the frame,
			// and UpdateItemPackages repositions the grids right after this.
			item.transform.parent = null;
			Destroy(item.gameObject);
		}
		m_KnobList.Clear();
		foreach (var item in m_ItemPackageList)
		{
			item.gameObject.SetActive(false);
			item.transform.parent = null;
			Destroy(item.gameObject);
		}
		m_ItemPackageList.Clear();
	}

	private void UpdateItemPackages()
	{
		StopRotator();

		ClearItemPackages();

		// Resets the strip to its origin before the new children are added.
		m_WrapContent.transform.localPosition = Vector3.zero;
		m_WrapContent.SortBasedOnScrollMovement();
		
		for (int i = 0; i < m_Packages.Count; i++)
		{
			GameObject go = GameObject.Instantiate(m_KnobPrefab) as GameObject;
			go.SetActive(true);
			go.transform.parent = m_KnobGrid.transform;
			go.transform.localScale = Vector3.one;

			UIToggle toggle = go.GetComponent<UIToggle>();
			m_KnobList.Add(toggle);
		}
		m_KnobGrid.Reposition();

		for (int i = 0; i < m_Packages.Count; i++)
		{
			IAPStorePackage package = m_Packages[i];
			GameObject go = GameObject.Instantiate(m_PackagePrefab) as GameObject;
			go.SetActive(true);
			go.transform.parent = m_WrapContent.transform;
			go.transform.localScale = Vector3.one;

			IAPStorePackagePanel panel = go.GetComponent<IAPStorePackagePanel>();
			// Panel i and knob i share this index, which OnCenter uses to find the offer and its
			// knob.
			panel.Index = i;
			panel.SetData(package);
			m_ItemPackageList.Add(panel);
		}

		m_Center.onCenter = OnCenter;
		m_PackageGrid.Reposition();
		m_PackageScrollView.ResetPosition();
	}

	private void OnCenter(GameObject go)
	{
		IAPStorePackagePanel panel = go.GetComponent<IAPStorePackagePanel>();
		int index = panel.Index;
		IAPStorePackage package = m_Packages[index];

		m_PackageName.text = ScriptLocalization.Get(package.group.name, false);
		m_KnobList[index].Set(true);
	}

	private int GetSelectedIndex()
	{
		// Returns the first knob that is on, or -1 when none is, which makes OnShowPackageDetail
		// do nothing.
		for (int i = 0; i < m_KnobList.Count; i++)
		{
			if (m_KnobList[i].value)
				return i;
		}
		return -1;
	}
}
