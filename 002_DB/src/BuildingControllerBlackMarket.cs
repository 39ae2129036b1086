/*
 * Black market building that opens the NPC store dialog when clicked and, at start, asynchronously
 * loads an info board prefab under boardRoot.
 */
using UnityEngine;

public class BuildingControllerBlackMarket : BuildingControllerNew
{
	private const string path = "Prefab/City/InfoBoard";
	public Transform boardRoot;

	private HubPort loadItem = MessageHub.inst.GetPortByAction("npcstore:loadGoods");

	public void OnBulidngClick()
	{
		UI.UIManager.inst.OpenDlg("NpcStoreDialog", null, true, true, true);
	}

	private void Start()
	{
		AssetManager.Instance.LoadAsync(path, 
		                                (obj, bRet) => {
				GameObject board = Utils.DuplicateGOB(obj as GameObject, boardRoot);
				InfoBoard infoBoard = board.GetComponent<InfoBoard>();
				infoBoard.Init("trading_post_scrolling_title");
				// The loaded asset is released once the board copy exists.
				AssetManager.Instance.UnLoadAsset(path);
			}
		);
	}
}
