/*
 * Queues toast messages and shows them one at a time in an NGUI banner. Update starts the next
 * queued toast only when none is running and the game is not in loading mode. Each toast widens
 * and fades in the background, fades in the text, waits its duration, fades the background out,
 * then runs its close callback. Show with clear set empties the queue, stops the running toast and
 * runs that toast's callback at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OverlayToast : MonoBehaviour
{
    public UISprite m_Background;
    public UILabel m_Content;
    public int m_BackgroundWidth = 2730;

    IEnumerator m_Coroutine;
    Queue<ToastItem> m_Queue = new Queue<ToastItem>();
    ToastItem m_Item;

    class ToastItem
    {
        public string content;
        public float duration;
        public Action onclose;
    }

    void Start()
    {
        m_Background.gameObject.SetActive(false);
    }

    public void Show(string content, Action onclose = null, float duration = 4, bool clear = false)
    {
        if (clear)
        {
            m_Queue.Clear();

            if (m_Coroutine != null)
            {
                // A stopped toast's banner keeps its current width and alpha until the next
                // toast's AnimateIn sets them again.
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }

            if (m_Item != null && m_Item.onclose != null)
                m_Item.onclose();
            m_Item = null;
        }

        ToastItem item = new ToastItem();
        item.content = content;
        item.duration = duration;
        item.onclose = onclose;
        m_Queue.Enqueue(item);
    }

    void Update()
    {
        if (m_Coroutine == null && m_Queue.Count > 0 && GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.LoadingMode)
        {
            m_Item = m_Queue.Dequeue();
            // The assignment happens before StartCoroutine, so m_Coroutine holds this run for the
            // null check in Update and for StopCoroutine in Show.
            StartCoroutine(m_Coroutine = AnimateIn());
        }
    }

    IEnumerator AnimateIn()
    {
        m_Background.gameObject.SetActive(true);

        m_Content.text = m_Item.content;
        m_Content.alpha = 0;

        // A step of 3 × deltaTime makes each fade last about a third of a second; at 60 fps, t
        // passes 1 after about 20 frames.
        for (float t = 0; t < 1; t += Time.deltaTime * 3)
        {
            m_Background.alpha = Mathf.Lerp(0, 1, t);
            m_Background.width = (int)Mathf.Lerp(0, m_BackgroundWidth, t);
            yield return null;
        }

        m_Background.alpha = 1;
        m_Background.width = m_BackgroundWidth;

        for (float t = 0; t < 1; t += Time.deltaTime * 3)
        {
            m_Content.alpha = Mathf.Lerp(0, 1, t);
            yield return null;
        }

        m_Background.alpha = 1;
        m_Content.alpha = 1;

        yield return new WaitForSeconds(m_Item.duration);

        for (float t = 0; t < 1; t += Time.deltaTime * 3)
        {
            m_Background.alpha = Mathf.Lerp(1, 0, t);
            yield return null;
        }

        m_Background.gameObject.SetActive(false);

        // m_Coroutine is cleared only after onclose, so a toast queued from the callback starts on
        // a later frame's Update.
        if (m_Item.onclose != null)
            m_Item.onclose();

        m_Item = null;
        m_Coroutine = null;
    }
}
