/*
 * Shows megaphone chat lines in a grid, at most two at a time, using pooled items cloned from
 * orgItem. ShowMessage initialises once, queues the content and calls EnqueueDisplayQueue.
 * FinishHandler, called through each item's OnFinish, returns the item to the pool, repositions
 * the grid and shows the next queued message.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class SystemMegaphone : Hud
{
	public UIGrid container;

	public UISprite background;

	public MegaphoneContentItemRenerer orgItem;

	public GameObject itemRoot;

	private int curId;

	private int displayCount;

	private bool init;

	public Queue<MegaphoneContent> messageQueue = new Queue<MegaphoneContent>();

	private List<MegaphoneContentItemRenerer> items = new List<MegaphoneContentItemRenerer>();

	private GameObjectPool pools = new GameObjectPool();

	private float moveSpeed = 300f;

	public void Init()
	{
		// The flag makes later calls do nothing, so the pool is initialised only once.
		if (!init)
		{
			init = true;
			base.gameObject.SetActive(value: false);
			displayCount = 0;
			pools.Initialize(orgItem.gameObject, itemRoot);
			messageQueue.Clear();
		}
	}

	public void ShowMessage(string userName, string message)
	{
		Init();
		messageQueue.Enqueue(new MegaphoneContent(userName, message));
		if (!base.gameObject.activeSelf)
		{
			Show();
		}
		EnqueueDisplayQueue();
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
		// With two items showing, closing items[0] runs FinishHandler at once. That call removes
		// the item and, finding the new message queued, shows it itself, so the ShowItem that
		// follows finds the queue empty.
		if (items.Count >= 2)
		{
			MegaphoneContentItemRenerer megaphoneContentItemRenerer = items[0];
			megaphoneContentItemRenerer.OnCloseHandler();
		}
		ShowItem();
	}

	private void ShowItem()
	{
		if (messageQueue.Count > 0)
		{
			MegaphoneContent megaphoneContent = messageQueue.Dequeue();
			GameObject gameObject = pools.AddChild(container.gameObject);
			gameObject.SetActive(value: true);
			MegaphoneContentItemRenerer component = gameObject.GetComponent<MegaphoneContentItemRenerer>();
			component.OnFinish = FinishHandler;
			component.SetData(megaphoneContent);
			items.Add(component);
			container.repositionNow = true;
			container.Reposition();
		}
	}

	private void FinishHandler(MegaphoneContentItemRenerer item)
	{
		if (items.Contains(item))
		{
			items.Remove(item);
		}
		pools.Release(item.gameObject);
		container.repositionNow = true;
		container.Reposition();
		displayCount--;
		if (messageQueue.Count > 0)
		{
			EnqueueDisplayQueue();
		}
	}
}
