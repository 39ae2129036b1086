/*
 * Scrolls system messages across a HUD strip one after another. ShowMessage queues the text with a
 * rising id and spawns an item from orgItem when no item is still entering. Each item reports
 * onMoveIn when fully visible, which spawns the next queued message, and onMoveOut when gone,
 * which destroys the oldest item and hides the HUD once none remain.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class SystemAnnouncement : Hud
{
	public GameObject container;

	public UISprite background;

	public SystemAnnouncementItem orgItem;

	public Queue<KeyValuePair<long, SystemAnnouncementItem>> displayQueue = new Queue<KeyValuePair<long, SystemAnnouncementItem>>();

	public Queue<KeyValuePair<long, string>> messageQueue = new Queue<KeyValuePair<long, string>>();

	private int curId;

	/// <summary>
	/// Counts items that have fully moved in but not yet moved out; it equals displayQueue.Count
	/// only when no item is still entering.
	/// </summary>
	private int displayCount;

	private float moveSpeed = 300f;

	public void Init()
	{
		base.gameObject.SetActive(value: false);
		displayCount = 0;
		Queue<KeyValuePair<long, SystemAnnouncementItem>>.Enumerator enumerator = displayQueue.GetEnumerator();
		while (enumerator.MoveNext())
		{
			UnityEngine.Object.Destroy(enumerator.Current.Value.gameObject);
		}
		displayQueue.Clear();
		messageQueue.Clear();
	}

	public void ShowMessage(string message)
	{
		messageQueue.Enqueue(new KeyValuePair<long, string>(curId++, message));
		if (!base.gameObject.activeSelf)
		{
			Show();
		}
		// For example, one item still entering gives displayQueue 1 and displayCount 0, so the new
		// message waits for OnMessageMoveIn. Once that item has entered and the queue is empty,
		// both counts are 1 and the next message starts at once.
		if (displayQueue.Count == displayCount)
		{
			EnqueueDisplayQueue();
		}
	}

	private void Show()
	{
		base.gameObject.SetActive(value: true);
	}

	private void Hide()
	{
		base.gameObject.SetActive(value: false);
	}

	private void EnqueueDisplayQueue()
	{
		if (messageQueue.Count > 0)
		{
			KeyValuePair<long, string> keyValuePair = messageQueue.Dequeue();
			GameObject gameObject = NGUITools.AddChild(container, orgItem.gameObject);
			gameObject.SetActive(value: true);
			SystemAnnouncementItem systemAnnouncementItem = gameObject.GetComponent<SystemAnnouncementItem>();
			systemAnnouncementItem.Display(keyValuePair.Key, keyValuePair.Value, background.width, moveSpeed);
			systemAnnouncementItem.onMoveIn = OnMessageMoveIn;
			systemAnnouncementItem.onMoveOut = OnMessageMoveOut;
			displayQueue.Enqueue(new KeyValuePair<long, SystemAnnouncementItem>(keyValuePair.Key, systemAnnouncementItem));
		}
	}

	private void DequeueDisplayQueue()
	{
		if (displayQueue.Count > 0)
		{
			SystemAnnouncementItem value = displayQueue.Dequeue().Value;
			value.Release();
		}
		if (displayQueue.Count == 0)
		{
			Hide();
		}
	}

	private void OnMessageMoveIn(long id)
	{
		EnqueueDisplayQueue();
		displayCount++;
	}

	private void OnMessageMoveOut(long id)
	{
		DequeueDisplayQueue();
		displayCount--;
	}
}
