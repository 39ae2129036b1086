/*
 * A store list slot that fills its NGUI widgets from the DB_NpcStore row for an item id. It shows
 * either a gold discount pair or a plain price, and enables buying only when the player's
 * resources cover the cost. Buy clicks are forwarded with the slot's index. As a
 * DynamicReplaceItem it is built through Init with a Data object, and FlyIn and FlyOut slide it
 * one widget-width to the right with iTween; FlyOut then destroys it. Setup must run before
 * RefreshCost, which reads the costType and costValue that Setup stores.
 */
using System;
using System.Collections;
using UnityEngine;

public class NpcStoreItemSlot : DynamicReplaceItem
{
    public Action<int> onBuyButtonClick;

    #region UI

    /// <summary>
    /// Widget references assigned in the Inspector; the class is Serializable so Unity can store
    /// them on the prefab.
    /// </summary>
    [Serializable]
    protected class Panel
    {
        public UITexture icon;
        public UILabel slotName;
        public UILabel slotCount;
        public UISprite slotPirceIcon;
        public UILabel slotPrice;
        public Transform premiumIcon;

        //discount 
        public Transform discountContainer;
        public UILabel discountCurPrice;
        public UILabel discountInitPrice;

        public UIButton BT_Buy;
        public GameObject effect;
    }
    #endregion
    public int npcStoreItemInteranlId { get; private set; }
    public int index { get; private set; }
    public string itemName
    {
        get
        {
            return panel.slotName.text;
        }
    }

    public string costType { get; private set; }

    public int costValue { get; private set; }

    [SerializeField]
    private Panel panel;

    /// <summary>
    /// Effect tints indexed by discount level minus 2, so levels 2, 3 and 4 use these three
    /// entries, and level 1 hides the effect instead.
    /// </summary>
    private Color[] backgroundColer = new Color[] { new Color(34f / 255f, 142f / 255f, 53f / 255f, 1f), new Color(34f / 255f, 57f / 255f, 142f / 255f, 1f), new Color(64f / 255f, 33f / 255f, 142f / 255f, 1f) };

    /// <summary>
    /// Slide time in seconds, passed to iTween.
    /// </summary>
    private float moveduration = 0.5f;

    public void Setup(int itemInteranlId, int inIndex, Action<int> onBuyButtonClickEvent = null)
    {
        index = inIndex;
        var id = itemInteranlId;
        npcStoreItemInteranlId = id;
        var staticInfo = ConfigManager.inst.DB_NpcStore.GetData(id);
        // When the id has no row, the widgets and cost fields keep their previous values, but the
        // index and callback are still updated.
        if (staticInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(panel.icon, staticInfo.imagePath);
            panel.slotName.text = I2.Loc.ScriptLocalization.Get(staticInfo.description);
            panel.slotCount.text = string.Format("x {0}", staticInfo.itemValue);
            costType = staticInfo.costType;
            costValue = staticInfo.costCurrentValue;
            SetCurrencyType(staticInfo.costType);
            // A gold item shows the discount container, with the initial price tinted gold and the
            // current price set through Utils.SetPriceToLabel. Any other currency shows only the
            // current price.
            if(staticInfo.costType == "gold")
            {
                panel.discountContainer.gameObject.SetActive(true);
                panel.slotPrice.gameObject.SetActive(false);
                Color goldcol = new Color(247f / 255f, 204f / 255f, 1f / 255f, 1f);
                panel.discountInitPrice.text = staticInfo.costInitValue.ToString();
                panel.discountInitPrice.color = goldcol;
                Utils.SetPriceToLabel(panel.discountCurPrice, staticInfo.costCurrentValue);

            }
            else
            {
                panel.discountContainer.gameObject.SetActive(false);
                panel.slotPrice.gameObject.SetActive(true);
                panel.slotPrice.text = staticInfo.costCurrentValue.ToString();

            }
            // The premium marker appears only at discount level 4.
            panel.premiumIcon.gameObject.SetActive(staticInfo.descountLevel == 4);
            SetEffect(staticInfo.descountLevel);
        }
        onBuyButtonClick = onBuyButtonClickEvent;
    }

    private void SetEffect(int descountLevel)
    {
        if (descountLevel == 1)
        {
            panel.effect.SetActive(false);
        }
        else
        {
            panel.effect.SetActive(true);
            // Renderer.materials returns per-renderer material instances, so the tint does not
            // change shared materials.
            Renderer[] mesh = panel.effect.GetComponentsInChildren<Renderer>();
            foreach (Renderer m in mesh)
            {
                var mats = m.materials;
                foreach (var mat in mats)
                {
                    // For example, level 3 picks backgroundColer[1], the blue tint.
                    mat.SetColor("_TintColor", backgroundColer[descountLevel - 2]);
                }
            }

            var ps = panel.effect.GetComponentsInChildren<ParticleSystem>();
            foreach (var item in ps)
            {
                item.Play();
            }
        }
    }

    public void SetCurrencyType(string costType)
    {
        // An unrecognized cost type leaves the sprite unchanged.
        switch (costType)
        {
            case "food":
                panel.slotPirceIcon.spriteName = "food_icon";
                break;
            case "wood":
                panel.slotPirceIcon.spriteName = "wood_icon";
                break;
            case "ore":
                panel.slotPirceIcon.spriteName = "ore_icon";
                break;
            case "silver":
                panel.slotPirceIcon.spriteName = "silver_icon";
                break;
            case "gold":
                panel.slotPirceIcon.spriteName = "icon_currency_premium";
                break;
            default:
                break;
        }
    }

    public void RefreshCost()
    {
        // Enables the button when the current resource, truncated to int, is at least costValue.
        // For example, 999.7 food against a cost of 1000 truncates to 999 and disables it. Gold
        // always enables the button, and an unknown type leaves it unchanged.
        switch (costType)
        {
            case "food":
                panel.BT_Buy.isEnabled = (int)PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD) >= costValue;
                break;
            case "wood":
                panel.BT_Buy.isEnabled = (int)PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD) >= costValue;
                break;
            case "ore":
                panel.BT_Buy.isEnabled = (int)PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE) >= costValue;
                break;
            case "silver":
                panel.BT_Buy.isEnabled = (int)PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER) >= costValue;
                break;
            case "gold":
                panel.BT_Buy.isEnabled = true;
                break;
            default:
                break;
        }
    }

    public void OnBuyClick()
    {
        if(onBuyButtonClick != null)
        {
            // Passes the slot index, not the item id.
            onBuyButtonClick(index);
        }
    }

    public class Data
    {
        public int itemInteranlId;
        public int inIndex;
        public Action<int> onBuyButtonClickEvent;
    }


    public override void Init(object args)
    {
        // args must be a Data instance; anything else leaves data null, and reading its fields
        // throws NullReferenceException.
        var data = args as Data;
        Setup(data.itemInteranlId, data.inIndex, data.onBuyButtonClickEvent);
    }


    public override void FlyOut(Action action = null)
    {
        MoveAnimation(() =>
        {
            if (action != null)
            {
                action();
            }

            // Unparenting takes effect at once, while Destroy waits until the end of the frame, so
            // the parent stops listing this child in the meantime.
            this.transform.parent = null;
            Destroy(gameObject);
        });
    }

    public override void FlyIn(Action action = null)
    {
        MoveAnimation(action);
    }

    public void MoveAnimation(Action action = null)
    {
        // Slides right by the width of the slot's widget bounds, in local space. A slot 300 wide
        // at x 0 ends at x 300. iTween then sends OnAnimationComplete to this GameObject by name,
        // with action as its parameter.
        var bound = NGUIMath.CalculateRelativeWidgetBounds(transform);
        var toPosition = transform.localPosition;
        toPosition.x += bound.size.x;
        Hashtable ht = iTween.Hash("position", toPosition,
                                    "time", moveduration,
                                    "easetype", iTween.EaseType.linear,
                                    "islocal", true,
                                    "oncomplete", "OnAnimationComplete",
                                    "oncompleteparams", action);
        iTween.MoveTo(gameObject, ht);
    }

    /// <summary>
    /// The target of iTween's oncomplete message, so its name and single Action parameter must
    /// match the hash in MoveAnimation.
    /// </summary>
    private void OnAnimationComplete(Action action = null)
    {
        if (action != null)
        {
            action();
        }
    }
}
