/*
 * Builds a reinforcing player's card and adds one tier list for each tier below it. Init
 * instantiates the container under parent and adds a player entry fed with the name, portrait,
 * acronym and amount from the data. It then adds a TierListComponent copy for each tier. Finally
 * the container's TableContainer lays the children out and resizes the background.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;

public class ReinforcePlayerWithTierComponent : ComponentRenderBase
{
    public GameObject parent;
    public GameObject container;
    public DefaultPlayerComponent user;
    public TierListComponent tierList;

    public override void Init()
    {
        base.Init();
        var local = data as ReinforcePlayerWithTierComponentData;

        // The container prefab must carry a TableContainer, which the last step uses.
        GameObject containerGO = NGUITools.AddChild(parent, container);
        GameObject playerGO = NGUITools.AddChild(containerGO, this.user.gameObject);
        DefaultPlayerComponentData playerData = new DefaultPlayerComponentData();
        playerData.portrait = local.portrait;
        playerData.user_name = local.name;
        playerData.acronym = local.acronym;
        // The amount string becomes the troop amount; the level field is not passed to the player
        // entry.
        playerData.troopAmount = local.amount;

        playerGO.GetComponent<DefaultPlayerComponent>().FeedData(playerData);

        for (int i = 0; i < local.tiers.Count; ++i)
        {
            GameObject tierGO = NGUITools.AddChild(containerGO, this.tierList.gameObject);
            // Each copy gets that tier's name and its Hashtable.
            tierGO.GetComponent<TierListComponent>().FeedData(new TierComponentData(local.tiers[i].tier, local.tiers[i].list));
        }
        containerGO.GetComponent<TableContainer>().ResetPosition();
    }
}

public class ReinforcePlayerWithTierComponentData : IComponentData
{
    public string name;
    public string portrait;
    public string acronym;
    public string level;
    public string amount;
    public List<TierComponentData> tiers;
    public ReinforcePlayerWithTierComponentData(List<TierComponentData> tiers, Hashtable data)
    {
        this.tiers = tiers;
        // A missing key gives a default: portrait and level become "0", and the other fields
        // become empty. Present values are turned into text with ToString.
        name = data.ContainsKey("name") ? data["name"].ToString() : string.Empty;
        portrait = data.ContainsKey("portrait") ? data["portrait"].ToString() : "0";
        acronym = data.ContainsKey("acronym") ? data["acronym"].ToString() : string.Empty;
        level = data.ContainsKey("level") ? data["level"].ToString() : "0";
        amount = data.ContainsKey("amount") ? data["amount"].ToString() : string.Empty;
    }
    public ReinforcePlayerWithTierComponentData() { }
}
