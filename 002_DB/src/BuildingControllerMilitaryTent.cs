/*
 * Adds no buttons of its own, so the tent's ring holds exactly the base set.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingControllerMilitaryTent : BuildingControllerNew
{
    public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
    {
        base.AddActionButton(ref ftl);
    }
}
