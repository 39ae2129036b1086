/*
 * Shows a reinforcement march sent to an alliance fortress. Setup keeps the base order, with the
 * sender on the left and the target on the right. The right side becomes a fortress tile model,
 * the fortress's stored name and the target coordinate.
 */
using UnityEngine;
using DB;

public class AllianceWar_MainDlg_Fortress_March_Reinforce : AllianceWar_MainDlg_March_Slot
{
    public override void Setup(long marchId)
    {
        MarchData marchData = DBManager.inst.DB_March.Get(marchId);
        if (marchData != null)
        {
            data.marchId = marchId;
            SetLeftItems(marchData, DBManager.inst.DB_User.Get(marchData.ownerUid), marchData.ownerLocation);
            SetRightItems(marchData, DBManager.inst.DB_User.Get(marchData.targetUid), marchData.targetLocation);
            OnSecond(NetServerTime.inst.ServerTimestamp);
        }
    }

    protected override void SetRightItems(MarchData marchData, UserData userData, Coordinate location)
    {
        // icon.
        string path = string.Format("{0}{1}", "Prefab/Tiles/", "tiles_alliance_fortress");
        // A new tile instance is placed under rightIcon, with the root and all children moved to
        // SmallViewport.
        GameObject obj = GameObject.Instantiate(AssetManager.Instance.HandyLoad(path, null) as GameObject) as GameObject;
        if (obj != null)
        {
            obj.name = "fortress";
            Transform[] transArray = obj.GetComponentsInChildren<Transform>();
            for (int i = 0; transArray != null && i < transArray.Length; ++i)
            {
                transArray[i].gameObject.layer = LayerMask.NameToLayer("SmallViewport");

            }
            obj.transform.parent = panel.rightIcon.transform;
            // Unlike the attack and defense fortress slots, the tile sits at the icon's origin at
            // full scale.
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
        }

        // name, location.
        AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(location);
        if (fortressData != null)
        {
            // Only the raw Name is used, with no owner or alliance prefix. A missing record leaves
            // the label's earlier text.
            panel.rightName.text = fortressData.Name;
        }
        // Set even when there is no fortress record, and stored for OnRightLocationClick.
        panel.rightLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        data.rightLocation = location;
    }
}
