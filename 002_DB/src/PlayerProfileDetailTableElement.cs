/*
 * Fills a titled block with name and value rows, reusing the label-pair children already present
 * and cloning the label-pair prefab for any extra rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerProfileDetailTableElement : MonoBehaviour {
    private const string LABEL_PAIR_PATH = "Prefab/UI/Dialogs/PlayerProfile/LabelPair";
    public UILabel titleLabel;
    private List<NameValuePair> pairs;

    public void UpdateUI(string title, List<NameValuePair> pairs)
    {
        titleLabel.text = title;
        PlayerProfileLabelPair[] list = gameObject.GetComponentsInChildren<PlayerProfileLabelPair>();
        GameObject prefab = AssetManager.Instance.HandyLoad(LABEL_PAIR_PATH) as GameObject;
        // Every existing row is hidden first, so rows left over from a longer previous list stay
        // hidden; for example, 5 old rows and 3 new pairs leave two rows hidden.
        for (int i = 0; i < list.Length; i++)
        {
            list[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < pairs.Count; i++)
        {
            if (i >= list.Length)
            {
                // New rows are created only when the pairs outnumber the rows found at the start,
                // and they are added active.
                GameObject child = NGUITools.AddChild(gameObject, prefab);
                PlayerProfileLabelPair pplParent = child.GetComponent<PlayerProfileLabelPair>();
                pplParent.UpdateUI(pairs[i].nameKey, pairs[i].value);
            }else
            {
                list[i].gameObject.SetActive(true);
                list[i].UpdateUI(pairs[i].nameKey, pairs[i].value);
            }
        }
    }
}
