/*
 * Shows a floating forge bubble above the forge while a scroll chip can be synthesized and no
 * equipment waits to be collected. In the chip case it also marks the gambling ring button with an
 * effect. Start loads the bubble template and makes the first check, and item DB change and
 * removal events repeat the check while the object is enabled. The bubble is instantiated at most
 * once and is destroyed as soon as the condition fails.
 */
using System.Collections.Generic;
using DB;
using UnityEngine;

public class BuildingControllerForge : BuildingControllerNew
{
    const string WISH_WELL_PATH = "Prefab/City/CollectionForgeUI";

    private GameObject m_ForgeButton;
    private GameObject m_Template;


    public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
    {
        base.AddActionButton(ref ftl);

        ftl.Add(CCBPair["blacksmith"]);
        ftl.Add(CCBPair["gambling"]);

        ConfigEquipmentScrollChipInfo ecui = EquipmentManager.Instance.GetSynAbleScrollChip();

        if (ecui != null)
        {
            // The last entry is the one just added, "gambling", so only that button gets the
            // effect.
            ftl[ftl.Count - 1].needEffect = true;
        }
    }

    private void Start()
    {
        m_Template = AssetManager.Instance.HandyLoad(WISH_WELL_PATH) as GameObject;
        // OnItemDataChanged ignores its argument, so 0 only fills the parameter.
        OnItemDataChanged(0);
    }

    private void OnEnable()
    {
        DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
        DBManager.inst.DB_Item.onDataRemoved += OnItemDataChanged;
    }

    private void OnDisable()
    {
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;
    }

    private void OnItemDataChanged(int itemID)
    {
        ConfigEquipmentScrollChipInfo ecui = EquipmentManager.Instance.GetSynAbleScrollChip();

        if (ecui != null && !EquipmentManager.Instance.HasUnCollectedEquipment())
        {
            // Unity's object test treats a destroyed object as missing too, so a new bubble is
            // made in that case.
            if (!m_ForgeButton)
            {
                m_ForgeButton = GameObject.Instantiate(m_Template);
                m_ForgeButton.SetActive(true);
                m_ForgeButton.transform.parent = transform;
                m_ForgeButton.transform.localPosition = new Vector3(0f, 50f, 0);
                m_ForgeButton.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
            }
        }
        else
        {
            if (m_ForgeButton)
            {
                m_ForgeButton.SetActive(false);
                // Destroy takes effect at the end of the frame, so detaching first takes the
                // bubble out of the hierarchy at once.
                m_ForgeButton.transform.parent = null;
                GameObject.Destroy(m_ForgeButton);
                m_ForgeButton = null;
            }
        }
    }
}
