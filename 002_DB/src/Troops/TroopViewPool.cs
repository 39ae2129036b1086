/*
 * Hands out and takes back troop view objects, each carrying a MarchViewControler, through a
 * GameObjectPool. CreateTroopViews must run first: it creates the two root objects and seeds the
 * pool with a loaded TroopView prefab, and does nothing once the roots exist. GetTroopView takes
 * an object from the pool under troopsRoot, then resets and activates its controller;
 * ReleaseTroopView gives the object back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Troops
{
    public class TroopViewPool
    {
        public GameObject troopsRoot;
        /// <summary>
        /// Capacity for the list and queue, and the number of views CreateViews builds.
        /// </summary>
        public const int MAX_TROOP_VIEW_COUNT = 10;
        private GameObject TroopViewPrefabe;
        private List<MarchViewControler> pools = new List<MarchViewControler>(MAX_TROOP_VIEW_COUNT);
        private Queue<MarchViewControler> troopViewQueue = new Queue<MarchViewControler>(MAX_TROOP_VIEW_COUNT);

        private GameObjectPool pool = new GameObjectPool();

        public GameObject troopsPoolRoot;
        public TroopViewPool() { }

        #region create troop views
        public void CreateTroopViews()
        {
            if (troopsRoot == null)
            {
                troopsRoot = new GameObject("TroopsRoot");
                troopsPoolRoot = new GameObject("troopsPoolRoot");

                TroopViewPrefabe = Object.Instantiate(AssetManager.Instance.HandyLoad("Prefab/TroopModels/TroopView", null)) as GameObject;
                pool.Initialize(TroopViewPrefabe, troopsPoolRoot);
            }
        }


        /// <summary>
        /// Builds MAX_TROOP_VIEW_COUNT inactive views under troopsRoot, names each by its list
        /// position and records it in both the list and the queue; troopsRoot must already exist.
        /// </summary>
        private void CreateViews()
        {
            for (int i = 0; i < MAX_TROOP_VIEW_COUNT; i++)
            {
                GameObject troopView = Object.Instantiate(AssetManager.Instance.HandyLoad("Prefab/TroopModels/TroopView", null)) as GameObject;
                troopView.name = string.Format("TroopView{0}", pools.Count);
                troopView.transform.parent = troopsRoot.transform;
                MarchViewControler control = troopView.GetComponent<MarchViewControler>();
                control.Init();
                pools.Add(control);
                troopViewQueue.Enqueue(control);
                troopView.gameObject.SetActive(false);
            }
        }
        #endregion

        #region GetTroopView
        /// <summary>
        /// Init sets the controller hidden, so its first ShowAt fades in.
        /// </summary>
        public MarchViewControler GetTroopView(long uid = 0)
        {
            GameObject troopView = pool.AddChild(troopsRoot);
            MarchViewControler control = troopView.GetComponent<MarchViewControler>();
            control.Init();
            control.gameObject.SetActive(true);
            return control;
        }
        #endregion

        #region ReleaseTroopView

        public void ReleaseTroopView(MarchViewControler discardView)
        {
            pool.Release(discardView.gameObject);
        }
        #endregion

        /// <summary>
        /// Clears only the list and queue; the pool and root objects stay.
        /// </summary>
        public void Dispose()
        {
            troopViewQueue.Clear();
            pools.Clear();
        }
     }
}
