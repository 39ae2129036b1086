/*
 * Each plot component takes its slot number from its GameObject name and carries a rural (1) or
 * urban (2) zone type. Static helpers search every CityPlotController under
 * CitadelSystem.inst.MapRoot to find a plot by slot, read its position, show or hide it, or pick a
 * plot for a new building. A click reports the zone code, the plot object and any hint parameter
 * through the static onPlotClicked callback, then removes the hints from all plots. Slot lookups
 * include inactive plots, while GetIdlePlot sees only active ones, so a plot hidden through
 * SetVisible is left out of placement.
 */
using UnityEngine;
using System.Collections.Generic;

// 城内区域地块
public class CityPlotController : MonoBehaviour
{
    #region CALLBACK
    /// <summary>
    /// Receives 1 for a rural plot or 2 for an urban one, then the clicked plot's GameObject, then
    /// the string parameter of its hint, or null when there is no hint child.
    /// </summary>
    public static System.Action<int, GameObject, string> onPlotClicked = null;

    /// <summary>
    /// Records plots hidden through SetVisible; Clear empties it without reactivating any plot.
    /// </summary>
    private static List<CityPlotController> _hiddenList = new List<CityPlotController>();
    private void Awake()
    {
        // A plot named "Plot12" gets SlotId 12; if the rest of the name is not an integer,
        // Convert.ToInt32 throws here.
        string temp = name.Replace("Plot", string.Empty);
        SlotId = System.Convert.ToInt32(temp);
    }

    public static void Clear()
    {
        _hiddenList.Clear();
    }

    /// <summary>
    /// 点击地块
    /// </summary>
    public void OnPlotClicked()
    {
        if (onPlotClicked != null)
        {
            // Only a direct child with this exact clone name counts as the hint; its Para reaches
            // the callback only if it is a string, otherwise the as-cast gives null.
            Transform child = this.transform.FindChild("Hint(Clone)");
            if (null != child)
            {
                string para = child.GetComponent<HintPrefab>().Para as string;
                onPlotClicked((mPlotType == PLOT_TYPE.PLOT_RURAL) ? 1 : 2, this.gameObject, para);
            }
            else
            {
                onPlotClicked((mPlotType == PLOT_TYPE.PLOT_RURAL) ? 1 : 2, this.gameObject, null);
            }
        }

        // This runs whether or not a callback is set, and it includes inactive plots, so any click
        // clears every hint on the map, not only this plot's.
        CityPlotController[] cpcs = CitadelSystem.inst.MapRoot.GetComponentsInChildren<CityPlotController>(true);
        foreach (var cpc in cpcs) {
            LinkerHub.Instance.DisposeHint(cpc.transform);
        }
    }

    public static Vector3 GetPlotPos(int slotid)
    {
        CityPlotController cpc = GetPlot(slotid);
        if (cpc)
            return cpc.transform.position;
        // A missing slot gives the origin, which callers cannot tell apart from a plot placed
        // there.
        return Vector3.zero;
    }

    /// <summary>
    /// The lookup includes inactive plots, so a hidden plot can be found again to show it; an
    /// unknown slot does nothing.
    /// </summary>
    public static void SetVisible(int slotid, bool bVisible)
    {
        CityPlotController cpc = GetPlot(slotid);
        if (null == cpc)
            return;

        if (!bVisible)
        {
            _hiddenList.Add(cpc);
            cpc.gameObject.SetActive(false);
        }
        else
        {
            _hiddenList.Remove(cpc);
            cpc.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Linear search over all plots, inactive ones included; with duplicate SlotIds the first in
    /// hierarchy order wins, and null means no match.
    /// </summary>
    static CityPlotController GetPlot(int slotid)
    {
        CityPlotController[] cpcs = CitadelSystem.inst.MapRoot.GetComponentsInChildren<CityPlotController>(true);
        foreach (var cpc in cpcs)
        {
            if (cpc.SlotId == slotid)
                return cpc;
        }

        return null;
    }

    /// <summary>
    /// tarZone must equal a PLOT_TYPE value (1 or 2). With no building type, the first active plot
    /// in the zone is returned. For stables, range or workshop the plot nearest the barracks wins;
    /// for farm, lumber mill, house or mine the plot nearest a building of that same type wins.
    /// Without such a building, or for any other type, the first plot in the zone is taken. Null
    /// comes back when the zone has no active plot.
    /// </summary>
    public static CityPlotController GetIdlePlot(int tarZone, string tarBuilding = null)
    {
        if (tarZone != 1 && tarZone != 2)
        {
            return null;
        }

        // Passing false skips inactive plots, so plots hidden by SetVisible are never offered.
        CityPlotController[] cpcs = CitadelSystem.inst.MapRoot.GetComponentsInChildren<CityPlotController>(false);
        if (tarBuilding == null)
        {
            foreach (var cpc in cpcs)
            {
                if (tarZone == (int)cpc.mPlotType)
                {
                    return cpc;
                }
            }
        }

        PlotPara pp = new PlotPara();
        // Starting at float.MaxValue makes the first matching plot always become the current best.
        pp.distance = float.MaxValue;
        
        if ("stables" == tarBuilding || "range" == tarBuilding || "workshop" == tarBuilding)
        {
            BuildingController bc = CitadelSystem.inst.GetBuildingByType("barracks");
            if (null != bc)
            {
                var pos = bc.transform.position;
                Vector2 buildPos = new Vector2(pos.x, pos.y);
                foreach (var cpc in cpcs)
                {
                    if (tarZone == (int)cpc.mPlotType)
                    {
                        var posPlot = cpc.transform.position;
                        Vector2 plotPos = new Vector2(posPlot.x, posPlot.y);
                        // Only x and y count: with the anchor building at (0,0), plots at (3,4)
                        // and (1,1) give 5 and about 1.41, so the second is chosen; on a tie the
                        // strict less-than keeps the earlier plot.
                        float d = Vector2.Distance(buildPos, plotPos);
                        if (d < pp.distance)
                        {
                            pp.distance = d;
                            pp.cpc = cpc;
                        }
                    }
                }
            }
            else {
                foreach (var cpc in cpcs)
                {
                    if (tarZone == (int)cpc.mPlotType)
                    {
                        return cpc;
                    }
                }
            }
        }
        else if ("farm" == tarBuilding || "lumber_mill" == tarBuilding
            || "house" == tarBuilding || "mine" == tarBuilding)
        {
            var bc = CitadelSystem.inst.GetBuildingByType(tarBuilding);
            if (null != bc)
            {
                var pos = bc.transform.position;
                Vector2 buildPos = new Vector2(pos.x, pos.y);
                foreach (var cpc in cpcs)
                {
                    if (tarZone == (int)cpc.mPlotType)
                    {
                        var posPlot = cpc.transform.position;
                        Vector2 plotPos = new Vector2(posPlot.x, posPlot.y);
                        float d = Vector2.Distance(buildPos, plotPos);
                        if (d < pp.distance)
                        {
                            pp.distance = d;
                            pp.cpc = cpc;
                        }
                    }
                }
            }
            else
            {
                foreach (var cpc in cpcs)
                {
                    if (tarZone == (int)cpc.mPlotType)
                    {
                        return cpc;
                    }
                }
            }
        }
        else
        {
            foreach (var cpc in cpcs)
            {
                if (tarZone == (int)cpc.mPlotType)
                {
                    return cpc;
                }
            }
        }

        return pp.cpc;
    }

    /// <summary>
    /// Running best candidate for GetIdlePlot: the smallest distance seen and its plot, which stays
    /// null if no plot matched.
    /// </summary>
    private class PlotPara{
        public float distance;
        public CityPlotController cpc;
    }

    #endregion

    public int SlotId;

    // 城外、城内区域
    public enum PLOT_TYPE
    {
        PLOT_RURAL = 1,
        PLOT_URBAN = 2,
    }
    /// <summary>
    /// The enum values 1 and 2 are compared directly with GetIdlePlot's tarZone and mapped in
    /// OnPlotClicked, so they must stay in step with those zone codes.
    /// </summary>
    public PLOT_TYPE mPlotType = PLOT_TYPE.PLOT_RURAL;
}
