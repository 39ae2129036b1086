/*
 * Shows an alliance's message board and lets the local player post to it. On the first show it
 * asks the server for the alliance's comments, turns each entry into an AllianceBoardPayload and
 * adds one row per payload. A posted message is sent to the server and added as a local row
 * straight away, built from the player's own data. After each batch of new rows, the table is
 * re-sorted newest first and the scroll view is reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DB;
using UI;

public class AllianceBoardDialog : Dialog
{
    public class Parameter : Dialog.DialogParameter
    {
        public AllianceData allianceData;
    }

    public UIInput m_Input;
    public UITable m_Table;
    public UIScrollView m_ScrollView;
    public GameObject m_OtherPrefab;
    public GameObject m_SelfPrefab;

    /// <summary>
    /// Set on the first OnShow and never cleared here, so it doubles as a flag that comments have
    /// already been loaded.
    /// </summary>
    Parameter m_Parameter;
    /// <summary>
    /// Every row renderer created by AddItem, in the order added.
    /// </summary>
    List<AllianceBoardItemRenderer> m_ItemList = new List<AllianceBoardItemRenderer>();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // Filters each typed character through InputValidator before NGUI accepts it.
        m_Input.onValidate = InputValidator;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // A second show of the same dialog instance returns here, so comments load once and rows
        // are not duplicated.
        if (m_Parameter != null)
            return;

        m_Parameter = orgParam as Parameter;

        Hashtable param = new Hashtable();
        param["alliance_id"] = m_Parameter.allianceData.allianceId;
        MessageHub.inst.GetPortByAction("Alliance:loadComments").SendRequest(param, (ret, data) =>
        {
            // A reply that is not an ArrayList is ignored, and the board stays empty.
            ArrayList dataList = data as ArrayList;
            if (dataList == null)
                return;
            for (int i = 0; i < dataList.Count; i++)
            {
                AllianceBoardPayload payload = new AllianceBoardPayload();
                payload.Decode(dataList[i]);
                AddItem(payload);
            }

            Reposition();
        });
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    char InputValidator(string text, int charIndex, char addedChar)
    {
        // In NGUI, returning '\0' rejects the typed character.
        return isValidateCharacter(addedChar) ? addedChar : '\0';
    }

    bool isValidateCharacter(char codePoint)
    {
        // Rejects UTF-16 surrogate halves, which blocks characters outside the Basic Multilingual
        // Plane, such as many emoji.
        return char.GetUnicodeCategory(codePoint) != System.Globalization.UnicodeCategory.Surrogate;
    }

    public void OnSendMessage()
    {
        if (String.IsNullOrEmpty(m_Input.value))
            return;

        Hashtable param = new Hashtable();
        param["alliance_id"] = m_Parameter.allianceData.allianceId;
        param["content"] = m_Input.value;
        // SendLoader gets no callback, so the row added below is shown whether or not the server
        // stores the comment.
        MessageHub.inst.GetPortByAction("Alliance:addComment").SendLoader(param);

        AllianceBoardPayload payload = new AllianceBoardPayload();
        payload.uid = PlayerData.inst.uid;
        payload.portrait = PlayerData.inst.userData.portrait;
        payload.name = PlayerData.inst.userData.userName;
        payload.content = m_Input.value;
        payload.ctime = NetServerTime.inst.ServerTimestamp;
        AddItem(payload);

        m_Input.value = string.Empty;

        Reposition();
    }

    private void Reposition()
    {
        // The custom sort is set again on every call, so Compare always decides row order.
        m_Table.sorting = UITable.Sorting.Custom;
        m_Table.onCustomSort = AllianceBoardDialog.Compare;

        m_Table.Reposition();

        m_ScrollView.ResetPosition();
    }

    static int Compare(Transform x, Transform y)
    {
        AllianceBoardItemRenderer xi = x.GetComponent<AllianceBoardItemRenderer>();
        AllianceBoardItemRenderer yi = y.GetComponent<AllianceBoardItemRenderer>();

        // Sorts newest first. For example, x.ctime 100 and y.ctime 150 give 50, so x is placed
        // after y.
        return (int)(yi.Payload.ctime - xi.Payload.ctime);
    }

    void AddItem(AllianceBoardPayload payload)
    {
        GameObject obj = null;
        // Rows posted by the local player use m_SelfPrefab, and all others use m_OtherPrefab.
        if (payload.uid == PlayerData.inst.uid)
            obj = Utils.DuplicateGOB(m_SelfPrefab, m_Table.transform);
        else
            obj = Utils.DuplicateGOB(m_OtherPrefab, m_Table.transform);
        obj.SetActive(true);

        AllianceBoardItemRenderer ri = obj.GetComponent<AllianceBoardItemRenderer>();
        ri.SetData(payload);

        m_ItemList.Add(ri);
    }
}
