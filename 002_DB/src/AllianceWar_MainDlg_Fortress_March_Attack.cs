/*
 * Shows a march whose target is an alliance fortress. It keeps the base march slot's Setup and
 * left side, and replaces the right side with a fortress tile model, a name built from the
 * fortress's owner, and the target coordinate. If the tile carries an AllianceFortressController,
 * that controller is given the fortress record for its status icons.
 */
using UnityEngine;
using DB;

public class AllianceWar_MainDlg_Fortress_March_Attack : AllianceWar_MainDlg_March_Slot
{
    protected override void SetRightItems(MarchData marchData, UserData userData, Coordinate location)
    {
        // icon.
        string path = string.Format("{0}{1}", "Prefab/Tiles/", "tiles_alliance_fortress");
        // Loads the fortress tile prefab and instantiates a copy; the copy is null-checked before
        // it is placed.
        GameObject obj = GameObject.Instantiate(AssetManager.Instance.HandyLoad(path, null) as GameObject) as GameObject;
        if(obj != null)
        {
            obj.name = "fortress";
            //show in small map
            Transform[] transArray = obj.GetComponentsInChildren<Transform>();
            // GetComponentsInChildren includes the root, so the whole model, root and every child,
            // moves to the SmallViewport layer.
            for (int i = 0; transArray != null && i < transArray.Length; ++i)
            {
                transArray[i].gameObject.layer = LayerMask.NameToLayer("SmallViewport");

            }
            obj.transform.parent = panel.rightIcon.transform;
            // The model sits 30 units below the icon's centre at 0.6 scale.
            obj.transform.localPosition = new Vector3(0, -30, 0);
            obj.transform.localScale = Vector3.one * 0.6f;
        }

        // name, location.

        AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(location);
        if (fortressData != null)
        {
            string name = string.Empty;
            // A fortress with an owning player reads "[ABC] Bob", with a space after the bracket,
            // unlike the base slot's player names. An unowned fortress reads "[ABC] name", using a
            // localized default when the name is empty. A nonzero OwnerUid with no loaded user
            // leaves the name empty.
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

            panel.rightName.text = name;
            panel.rightLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        }

        // for fortress status icons.
        if(obj != null)
        {
            AllianceFortressController ctrl = obj.GetComponent<AllianceFortressController>();
            // This also runs when no fortress record was found, in which case UpdateForWarList
            // receives null.
            if(ctrl)
            {
                ctrl.UpdateForWarList(fortressData);
            }
        }

        // right coordinate.
        panel.rightLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        // Stored for OnRightLocationClick, which sends the map to this tile.
        data.rightLocation = location;
               
    }
}
