/*
 * Builds a column of troop info bars under an NGUI table from a list of troop entries, then
 * reports when the table has laid them out. SetData first calls Clear to return the previous bars
 * to PrefabManager, then clones the template once per entry and names the clones with successive
 * characters starting at 'a'. It then asks the table to reposition. OnReposition unsubscribes
 * itself, sets positioned and invokes OnTablePositioned, so the callback fires once for each
 * layout request.
 */
using UnityEngine;
using System.Collections.Generic;

public class HorizontalTroopList : MonoBehaviour
{
    public TroopInfoBar troopInfoTemplate;
    public UITable table;
    public System.Action<HorizontalTroopList> OnTablePositioned;
    public bool positioned = false;

    string _infoTemplateName;
    List<TroopInfoBar> _infoBars = new List<TroopInfoBar>();
    /// <summary>
    /// Reset to 'a' by Clear; after 26 entries the increment moves past 'z' into the following
    /// characters.
    /// </summary>
    char _currentChar = 'a';

    public void Start()
    {
        // The template name is cached so Clear can restore it on clones before handing them back
        // to PrefabManager.
        _infoTemplateName = troopInfoTemplate.gameObject.name;
    }

    public void SetData(List<KeyValuePair<TroopInfo, KeyValuePair<int, int>>> troopData)
    {
        Clear();
        foreach (var item in troopData)
        {
            GameObject go = NGUITools.AddChild(table.gameObject, troopInfoTemplate.gameObject);
            TroopInfoBar bar = go.GetComponent<TroopInfoBar>();
            bar.SetData(item.Key, item.Value.Key, item.Value.Value);
            go.name = _currentChar.ToString();
            _currentChar++;
            go.gameObject.SetActive(true);
            _infoBars.Add(bar);
        }
        table.onReposition += OnReposition;
        table.repositionNow = true;
    }

    public void Clear()
    {
        positioned = false;
        _currentChar = 'a';
        foreach (var item in _infoBars)
        {
            // Each clone gets the template's name back and is deactivated before it is returned to
            // the pool.
            item.gameObject.name = _infoTemplateName;
            item.gameObject.SetActive(false);
            PrefabManager.Instance.Destroy(item.gameObject, true);
        }
        _infoBars.Clear();
    }

    void OnReposition()
    {
        table.onReposition -= OnReposition;
        positioned = true;
        if (null != OnTablePositioned)
        {
            OnTablePositioned(this);
        }
    }
}
