/*
 * Builds a popup that lists notification categories, one row per numeric type. Each row shows a
 * localized title and description and a selected state read from NotificationManager. Opening the
 * popup runs UpdateUI, which creates the rows through the int overload of CreateItem. That
 * overload clones the prefab and then fills the row from the type-to-key switches, and each row
 * also stores its type.
 */
using I2.Loc;
using UI;
using UnityEngine;


public class NotificationSettingPopup : Popup
{
    public UILabel title;
    public UIGrid grid;
    public UIScrollView scroll;

    public NotificationSettingItem itemPrefab;

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// Clones the prefab under the grid and activates the copy, so it shows even when the prefab is
    /// inactive; the returned row is still empty.
    /// </summary>
    private NotificationSettingItem CreateItem()
    {
        GameObject obj = NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject);
        NGUITools.SetActive(obj, true);

        NotificationSettingItem item = obj.GetComponent<NotificationSettingItem>();
        return item;
    }

    void UpdateUI()
    {
        this.title.text = ScriptLocalization.Get("id_notification_title", false);
        
        // Rows are added in this order, so type 5 comes after types 6 and 7 rather than in numeric
        // order.
        CreateItem(1);
        CreateItem(2);
        CreateItem(3);
        CreateItem(4);
        CreateItem(6);
        CreateItem(7);
        CreateItem(5);
    }

    void CreateItem(int type)
    {
        NotificationSettingItem item = CreateItem();
        item.Selected = GetSelected(type);
        item.title.text = GetTitle(type);
        item.desc.text = GetDesc(type);
        item.type = type;
    }

    /// <summary>
    /// Maps a type to a localization key and resolves it. GetDesc mirrors this with the _desc keys,
    /// so a new type needs a case in both switches and a call in UpdateUI.
    /// </summary>
    string GetTitle(int type)
    {
        string title = string.Empty;
        switch (type)
        {
            case 4:
                title = "notification_alliance_title";
                break;
            case 3:
                title = "notification_mail_title";
                break;
            case 2:
                title = "notification_train_title";
                break;
            case 1:
                title = "notification_war_title";
                break;
            case 5:
                title = "notification_misc_title";
                break;
            case 6:
                title = "notification_alliance_chat_title";
                break;
            case 7:
                title = "notification_gve_title";
                break;
            default:
                break;
        }
        title = ScriptLocalization.Get(title, false);
        return title;
    }

    string GetDesc(int type)
    {
        string title = string.Empty;
        switch (type)
        {
            case 4:
                title = "notification_alliance_desc";
                break;
            case 3:
                title = "notification_mail_desc";
                break;
            case 2:
                title = "notification_train_desc";
                break;
            case 1:
                title = "notification_war_desc";
                break;
            case 5:
                title = "notification_misc_desc";
                break;
            case 6:
                title = "notification_alliance_chat_desc";
                break;
            case 7:
                title = "notification_gve_desc";
                break;
            default:
                break;
        }
        title = ScriptLocalization.Get(title, false);
        return title;
    }

    /// <summary>
    /// The popup only reads the per-type state here and never writes it.
    /// </summary>
    bool GetSelected(int value)
    {
        return NotificationManager.Instance.IsOpen(value);
    }

    /// <summary>
    /// Rows are built after the base open logic has run.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }
}
