/*
 * Shows a march heading to an alliance fortress, seen from the fortress side. Setup reverses the
 * base order, so the left side is the march's target and the right side is the marching player.
 * The left side is drawn as a fortress tile with an owner-based name, and OnSecond runs once for
 * the timer. The left-side code follows the fortress attack slot's right side, but it attaches the
 * tile under leftIcon and records leftLocation.
 */
using UnityEngine;
using DB;

public class AllianceWar_MainDlg_Fortress_March_Defense : AllianceWar_MainDlg_March_Slot
{
    public override void Setup(long marchId)
    {
        MarchData marchData = DBManager.inst.DB_March.Get(marchId);
        if (marchData != null)
        {
            data.marchId = marchId;
            // The left side gets the target user and location, and the right side gets the owner;
            // base Setup does the reverse. The override below ignores the user passed to it and
            // works from the location alone.
            SetLeftItems(marchData, DBManager.inst.DB_User.Get(marchData.targetUid), marchData.targetLocation);
            SetRightItems(marchData, DBManager.inst.DB_User.Get(marchData.ownerUid), marchData.ownerLocation);
            // Fills the timer now instead of waiting for the next Oscillator second tick.
            OnSecond(NetServerTime.inst.ServerTimestamp);

           
        }
    }
    protected override void SetLeftItems(MarchData marchData, UserData userData, Coordinate location)
    {
        // icon.
        string path = string.Format("{0}{1}", "Prefab/Tiles/", "tiles_alliance_fortress");
        // Each call makes a new instance of the fortress tile prefab and parents it under
        // leftIcon.
        GameObject obj = GameObject.Instantiate(AssetManager.Instance.HandyLoad(path, null) as GameObject) as GameObject; 
        if(obj != null)
        {
            obj.name = "fortress";
            // The root and all children are moved to SmallViewport so the model draws in the
            // slot's small view.
            Transform[] transArray = obj.GetComponentsInChildren<Transform>();
            for (int i = 0; transArray != null && i < transArray.Length; ++i)
            {
                transArray[i].gameObject.layer = LayerMask.NameToLayer("SmallViewport");

            }
            obj.transform.parent = panel.leftIcon.transform;
            obj.transform.localPosition = new Vector3(0, -30, 0);
            obj.transform.localScale = Vector3.one * 0.6f;
        }
        
        // name, location.
        
        AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(location);
        if (fortressData != null)
        {
            string name = string.Empty;
            // With an owning player, the name is "[ACR] player", or empty if that user is not
            // loaded. With OwnerUid 0, the name comes from the alliance and the fortress name,
            // with a localized fallback when the name is empty.
            if (fortressData.OwnerUid != 0)
            {
                UserData owner = DBManager.inst.DB_User.Get(fortressData.OwnerUid);
                if (owner != null)
                {
                    AllianceData alliance = DBManager.inst.DB_Alliance.Get(fortressData.OwnerAllianceID);
                    if (alliance != null)
                    {
                        name = string.Format("[{0}] {1}", alliance.allianceAcronym, owner.userName);
                    }
                    else
                    {
                        name = owner.userName;
                    }
                }
            }
            else
            {
                AllianceData alliance = DBManager.inst.DB_Alliance.Get(fortressData.OwnerAllianceID);
                if (alliance != null)
                {
                    name = string.Format("[{0}] {1}", alliance.allianceAcronym,
                        string.IsNullOrEmpty(fortressData.Name) ? Utils.XLAT("alliance_fortress") : fortressData.Name);
                }
                else
                {
                    name = string.IsNullOrEmpty(fortressData.Name) ? Utils.XLAT("alliance_fortress_name") : fortressData.Name;
                }
            }

            panel.leftName.text = name;
            panel.leftLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        }

        // for fortress status icons.
        if (obj)
        {
            AllianceFortressController ctrl = obj.GetComponent<AllianceFortressController>();
            if (ctrl)
            {
                ctrl.UpdateForWarList(fortressData);
            }
        }

        // left coordinate.
        panel.leftLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        // Kept for OnLeftLocationClick; the base right side stores rightLocation for the owner's
        // location.
        data.leftLocation = location;

    }
}
