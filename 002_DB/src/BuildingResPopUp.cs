/*
 * Shows the items and resources an action still lacks, along with its gold cost, and passes that
 * gold to buyResourCallBack when the action button is pressed. OnShow copies the parameter,
 * colours the cost red when it exceeds the player's currency, lays out the entries and subscribes
 * Refresh to the Oscillator's secondEvent. Refresh recomputes the lacks from requireRes and
 * rebuilds the layout only on a change. Resource entries are pooled copies of ResGroup kept in gos
 * between rebuilds; OnHide releases their textures, returns them and unsubscribes.
 */
using UnityEngine;
using UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class BuildingResPopUp : UI.Popup
{
    public GameObject ResGroup;
    public GameObject ItemGroup;
    public UILabel needGold;
    public UILabel actionType;
    public UILabel title;
    public UILabel content;

    private int gold;
    private Action<int> buyResourCallBack;

    public Hashtable requireRes;

    public Color normarlColor;

    public EventDelegate ed;

    public Dictionary<string, int> mlackItem;
    public Dictionary<string, int> mlackRes;
    /// <summary>
    /// Holds the resource entries on screen from the last layout; GetItem reuses these before
    /// asking the pool.
    /// </summary>
    private Queue<GameObject> gos = new Queue<GameObject>( 4 );
    public float gapX;

    private GameObjectPool resPool         = new GameObjectPool();
    private Dictionary<string, Texture2D> ImagePools = new Dictionary<string, Texture2D>();


    public class Parameter : UI.Popup.PopupParameter
    {
        public Dictionary<string, int> lackItem = null;
        public Dictionary<string, int> lackRes = null;

        public Hashtable requireRes;

        public string action;
        public int gold;

        public string content;
        public string title;


        public EventDelegate ed;

        public Action<int> buyResourCallBack;

    }

    public void OnCloseBtnPressed()
    {
        // The callbacks are dropped after closing, so the popup holds none from this opening.
        UIManager.inst.ClosePopup(ID);

        buyResourCallBack = null;
        this.ed = null;
    }

    public void OnActionBtnPressed()
    {
        if (buyResourCallBack != null)
        {
            // Passes the gold given in the parameter, not any cost RefreshGold has shown since.
            buyResourCallBack(gold);
        }

        UIManager.inst.CloseTopPopup();
    }

    private void Init()
    {
        if (mlackItem.Count > 0)
        {
            ItemGroup.SetActive(true);

            var itor = mlackItem.GetEnumerator();

            while (itor.MoveNext())
            {
                var num = ItemGroup.GetComponentInChildren<UILabel>();
                num.text = itor.Current.Value.ToString();

                var texture = ItemGroup.GetComponentInChildren<UITexture>();

                BuilderFactory.Instance.HandyBuild(texture, itor.Current.Key);
            }
        }

        if (mlackRes.Count > 0)
        {
            // Positions are centred on ResGroup's own position and spaced by gapX. With an even
            // count the middle pair sits at x minus and plus gapX/2 and the rest step outward, so
            // four entries around x 0 with gapX 100 land at -150, -50, 50 and 150.
            int count = mlackRes.Count;
            List<Vector3> poss = new List<Vector3>(count);

            for (int i = 0; i < count; i++)
            {
                poss.Add(Vector3.zero);
            }

            var tempPos = ResGroup.transform.localPosition;

            if (count % 2 == 0)
            {
                for (int i = count / 2 - 1; i >= 0; i--)
                {
                    if ((count / 2 - 1) == i)
                    {
                        poss[i] = new Vector3(tempPos.x - gapX / 2, tempPos.y, tempPos.z);
                        poss[count - 1 - i] = new Vector3(tempPos.x + gapX / 2, tempPos.y, tempPos.z);
                    }
                    else
                    {
                        Vector3 a = poss[i + 1];
                        Vector3 b = poss[(count - 1 - i) - 1];

                        poss[i] = new Vector3(a.x - gapX, a.y, a.z);
                        poss[count - 1 - i] = new Vector3(b.x + gapX, b.y, b.z);
                    }
                }
            }
            else
            {
                // With an odd count the middle entry takes ResGroup's position and its neighbours
                // step outward by gapX, so three entries around 0 give -100, 0 and 100.
                poss[count / 2] = tempPos;

                for (int i = count / 2 - 1; i >= 0; i--)
                {
                    Vector3 a = poss[i + 1];
                    Vector3 b = poss[(count - 1 - i) - 1];

                    poss[i] = new Vector3(a.x - gapX, a.y, a.z);
                    poss[count - 1 - i] = new Vector3(b.x + gapX, b.y, b.z);
                }
            }


            // Entries take positions in enumeration order, and pos advances only for entries that
            // are shown.
            int pos = 0;
            Queue<GameObject> _gos = new Queue<GameObject>();
            var itoR = mlackRes.GetEnumerator();
            while (itoR.MoveNext())
            {
                string value = itoR.Current.Value.ToString();
                if (string.IsNullOrEmpty(value)) continue;

                GameObject go = GetItem();

                if (!go.activeSelf)
                    NGUITools.SetActive(go, true);

                go.transform.localPosition = poss[pos];

                var num = go.GetComponentInChildren<UILabel>();

                int count1;
                int.TryParse(value, out count1);
                num.text = Utils.FormatShortThousands(count1);


                var texture = go.GetComponentInChildren<UITexture>();

                BuilderFactory.Instance.HandyBuild(texture, itoR.Current.Key);

                _gos.Enqueue(go);
                pos++;
            }

            // GetItem has already dequeued every reused entry, so whatever is left in the old
            // queue was not needed this pass and goes back to the pool; the new queue becomes the
            // live set.
            foreach (GameObject new0 in gos)
            {
                if (!_gos.Contains(new0))
                {
                    resPool.Release(new0);
                }
            }
            gos = _gos;
        }
        // The resource group is a template and is hidden after use; the item group stays visible
        // only while items are missing. OnHide turns them back on so the next open can read them.
        ItemGroup.SetActive(mlackItem.Count > 0);
        ResGroup.SetActive(false);
    }

    private GameObject GetItem()
    {
        if (gos.Count > 0)
        {
            return gos.Dequeue();
        }
        // The pool makes a new entry under ResGroup's parent, beside the template.
        return resPool.AddChild(ResGroup.transform.parent.gameObject);
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // The pool clones ResGroup, so it is set up on open, before OnShow's first layout.
        resPool.Initialize(ResGroup, gameObject);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter p = orgParam as Parameter;

        mlackItem = p.lackItem;
        mlackRes = p.lackRes;

        actionType.text = p.action;
        needGold.text = p.gold.ToString();

        // The cost shows red when the player's currency is below it.
        if (p.gold > PlayerData.inst.hostPlayer.Currency)
        {
            needGold.color = Color.red;
        }
        else
        {
            needGold.color = normarlColor;
        }

        requireRes = p.requireRes;

        ed = p.ed;
        gold = p.gold;
        buyResourCallBack = p.buyResourCallBack;

        title.text = p.title;
        content.text = p.content;

        Init();

        // Subscribed after the first layout; RemoveEventhandler in OnHide undoes it.
        AddEventhandler();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        // Textures are released before Clear returns the entries to the pool.
        ReleaseTexture();

        ItemGroup.SetActive(true);
        ResGroup.SetActive(true);

        Clear();
        RemoveEventhandler();

        ImagePools.Clear();
        resPool.Clear();
    }

    private void ReleaseTexture()
    {
        UITexture[] textures = ItemGroup.GetComponentsInChildren<UITexture>(true);
        foreach (var var in textures)
        {
            BuilderFactory.Instance.Release(var);
        }

        foreach (GameObject new0 in gos)
        {
            var texture = new0.GetComponentInChildren<UITexture>();
            BuilderFactory.Instance.Release(texture);
        }
    }


    private void Clear()
    {
        foreach (GameObject new0 in gos)
        {
            resPool.Release(new0);
        }
        gos.Clear();
    }

    private void OnResourcesUpdated( long food, long wood, long silver, long ore, long gold )
    {
        Dictionary<string, int> lackResources = ItemBag.CalculateLackResources(requireRes);
        Dictionary<string, int> lackItems     = ItemBag.CalculateLackItems( requireRes );

        mlackItem = lackItems;
        mlackRes = lackResources;

        Init();
        RefreshGold();
    }
    private void RefreshGold()
    {
        // Without requireRes the label keeps the gold from the parameter; with it, the cost is
        // recalculated and recoloured.
        if (requireRes != null)
        {
            int cost = ItemBag.CalculateCost(requireRes);
            needGold.text = cost.ToString();

            if (cost > PlayerData.inst.hostPlayer.Currency)
            {
                needGold.color = Color.red;
            }
            else
            {
                needGold.color = normarlColor;
            }
        }
    }
    private void OnCityDataChange( DB.CityMapData obj )
    {
        Dictionary<string, int> lackResources = ItemBag.CalculateLackResources(requireRes);
        Dictionary<string, int> lackItems     = ItemBag.CalculateLackItems( requireRes );

        mlackItem = lackItems;
        mlackRes = lackResources;

        // Every live entry goes back to the pool first, so Init finds nothing to reuse and takes
        // each entry from the pool.
        Clear();
        Init();
        RefreshGold();
    }

    private void  AddEventhandler()
    {
        Oscillator.Instance.secondEvent += Refresh;
    }

    private void Refresh(int time)
    {
        Dictionary<string, int> lackResources = ItemBag.CalculateLackResources( requireRes );
        Dictionary<string, int> lackItems     = ItemBag.CalculateLackItems( requireRes );

        // The item-only copy is taken before the resource lacks are merged into lackItems.
        // Dictionary.Add throws if a key appears in both sets.
        Dictionary<string, int> itemsOnly = new Dictionary<string, int>( lackItems );

        foreach (var item in lackResources.Keys)
        {
            lackItems.Add( item, lackResources[item] );
        }

        // The size check catches removed keys: two old resources plus one old item, against two
        // combined new keys, counts as a change.
        bool hasChange = lackItems.Count != mlackRes.Count + mlackItem.Count;

        // A key added, changed or gone from the new set counts as a change.
        foreach (var item in lackItems.Keys)
        {
            int old;
            // The first TryGetValue sets old to 0 on a miss, so when the key is an item the second
            // lookup supplies its count.
            if (!mlackRes.TryGetValue(item, out old) && !mlackItem.TryGetValue(item, out old))
            {
                hasChange = true;
                break;
            }

            int count = lackItems[item];

            if (old != count)
            {
                hasChange = true;
                break;
            }
        }

        if (hasChange)
        {
            // Items and resources are stored apart so each keeps its own display.
            mlackRes = lackResources;
            mlackItem = itemsOnly;
            Clear();
            Init();
        }

        // The cost is refreshed on every tick, even when the lacks are unchanged.
        RefreshGold();
    }

    private void RemoveEventhandler()
    {
        Oscillator.Instance.secondEvent -= Refresh;
    }
}
