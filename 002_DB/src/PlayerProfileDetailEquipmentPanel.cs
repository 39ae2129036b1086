/*
 * Shows a user's equipment slots only when that user's setting 1 is on, and a closed tip
 * otherwise, passing the user data on to every slot either way.
 */
using UnityEngine;

public class PlayerProfileDetailEquipmentPanel : MonoBehaviour {

	public PlayerProfileDetailEquipmentSlot[] m_Slots;

	public GameObject m_RootNode;
	public GameObject m_ClosedTip;

	void Start () {
		// Both start hidden until SetData chooses one of them.
		m_RootNode.SetActive(false);  
		m_ClosedTip.SetActive(false);
	}

	public void SetData(DB.UserData userData)
    {
		var canLookOthersEquip = userData.IsSettingOn(1);
		m_RootNode.SetActive(canLookOthersEquip);
		m_ClosedTip.SetActive(!canLookOthersEquip);
		if (m_Slots != null) {
			for (int i = 0; i < m_Slots.Length; i++) {
				m_Slots [i].SetData (userData);
			}
		}
    }

}
