using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Helper class for queue popups with different priorities.
    /// The Popup with higher priority should be openned first, and the rest of the queue will be hidden.
    /// After the Popup is closed, the next Popup in queue will be shown.
    /// Caller is responsible for holding this queue.
    /// </summary>
    public class PriorityPopupQueue
    {
        /// <summary>
        /// Named priorities; base_ui is the lowest, below the numbered ones callers also pass.
        /// </summary>
        public enum PriorityPopupType
        {
            base_ui = 0
        }

        /// <summary>
        /// A popup with its priority; the queue keeps these from highest priority to lowest.
        /// </summary>
        private class Record
        {
            public int Priority;
            public Popup Popup;
        }

        // Sorted by prority
        private List<Record> m_Queue = new List<Record>();

        public void OpenPopup(string popupType, Popup.PopupParameter param = null, int priority = (int)PriorityPopupType.base_ui)
        {
            int index = 0;
            for (; index < m_Queue.Count; ++index)
            {
                Record r = m_Queue[index];
                // Finds the first entry with a lower or equal priority, so a new popup goes ahead
                // of earlier ones with the same priority.
                if (priority >= r.Priority)
                    break;
            }

            Record rec = new Record();
            rec.Priority = priority;
            rec.Popup = UIManager.inst.OpenPopup(popupType, param);
            // Nothing is queued if the popup fails to open.
            if (rec.Popup)
            {
                // A new popup going to the front hides the one shown until now; popups placed
                // further back are hidden at once.
                if (index == 0 && m_Queue.Count > 0)
                    m_Queue[0].Popup.gameObject.SetActive(false);

                rec.Popup.onPriorityClose = OnClose;
                rec.Popup.gameObject.SetActive(index == 0);
                m_Queue.Insert(index, rec);
            }
        }

        private void OnClose(Popup popup)
        {
            for (int i = 0; i < m_Queue.Count; ++i)
            {
                if (object.ReferenceEquals(m_Queue[i].Popup, popup))
                {
                    // Unhooks the callback so a closed popup can't call back into the queue.
                    popup.onPriorityClose = null;
                    m_Queue.RemoveAt(i);
                    break;
                }
            }

            // Shows the new front popup, the highest priority left.
            if (m_Queue.Count > 0)
                m_Queue[0].Popup.gameObject.SetActive(true);
        }
    }
}
