/*
 * Stores zone borders keyed by fortress id and raises events that carry the border object itself.
 * UpdateDatas walks an ArrayList of Hashtables. Each one is decoded into the border already held
 * for its fortress, or into a new border that is then added, so subscribers keep the same instance
 * across updates.
 */
using System;

using System.Collections;
using System.Collections.Generic;


namespace DB {
    public class ZoneBorderDB {
        Dictionary<long, ZoneBorderData> m_FortressBorderDict = new Dictionary<long, ZoneBorderData>();

        public event Action<ZoneBorderData> onCreated;
        public event Action<ZoneBorderData> onUpdated;
        /// <summary>
        /// onCreated and onUpdated are each followed by onChanged for the same border.
        /// </summary>
        public event Action<ZoneBorderData> onChanged;

        void OnChangedEvent(ZoneBorderData border) {
            if (onChanged != null) {
                onChanged(border);
            }
        }

        void OnCreatedEvent(ZoneBorderData border) {
            if (onCreated != null) {
                onCreated(border);
            }

            OnChangedEvent(border);
        }

        void OnUpdatedEvent(ZoneBorderData border) {
            if (onUpdated != null) {
                onUpdated(border);
            }

            OnChangedEvent(border);
        }

        public void UpdateDatas(object orgDatas, long updateTime) {
            ArrayList borderArray = orgDatas as ArrayList;
            if (borderArray == null)
                return;

            int borderCount = borderArray.Count;
            for (int i=0; i< borderCount; ++i) {
                Update(borderArray[i], updateTime);
            }
        }

        void Update(object orgData, long updateTime) {
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return;

            // Starts at 0 before UpdateData reads fortress_id; the dictionary key comes from the
            // raw table, not from the decoded border.
            long fortressId = 0;
            DatabaseTools.UpdateData(data, "fortress_id", ref fortressId);

            ZoneBorderData border = null;
            // TryGetValue leaves border null when the id is new.
            m_FortressBorderDict.TryGetValue(fortressId, out border);
            if (border != null) {
                border.Decode(data);
                OnUpdatedEvent(border);
            } else {
                border = new ZoneBorderData();
                border.Decode(data);
                m_FortressBorderDict.Add(fortressId, border);
                OnCreatedEvent(border);
            }
        }
    }
}
