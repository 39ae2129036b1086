/*
 * Keeps a horizontal row of UIToggle buttons in step with its inspector settings, both in the
 * editor and at runtime. Update compares count, both colors and the prefab with the values from
 * the last rebuild. When any of them differs, ReCreate moves the current toggles into a pool and
 * fetches count items from the pool or the prefab. It then gives every item the shared onChange
 * list and one radio group, lays out the grid and reapplies the selection. ResetSelected recolors
 * the labels and records the colors it used, so the next Update sees no change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UIGrid))]
public class ButtonBar : MonoBehaviour
{
    public int count = 2;
    public UIToggle toggleItemPrefab;
    /// <summary>
    /// A value of -1 means no group has been given yet; Start then takes one from the shared seed.
    /// </summary>
    [System.NonSerialized]
    public int group = -1;
    public Color normalColor = Color.gray;
    public Color selectedColor = Color.red;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [System.NonSerialized]
    public static int groupSeed = 100;
    List<Transform> _children;
    int _selectedIndex;
    UIGrid grid;
    /// <summary>
    /// Snapshot of what the last rebuild used. It starts at 0, so any positive count forces the
    /// first build once a prefab is set.
    /// </summary>
    int _currentCount;
    /// <summary>
    /// These start equal to the default colors, so the colors alone do not trigger the first
    /// rebuild.
    /// </summary>
    Color _currentNomalColor = Color.gray;
    Color _currentSelectedColor = Color.red;
    UIToggle _currentPrefab;

    private void Start()
    {
        if (group == -1)
        {
            group = groupSeed;
            groupSeed++;
        }

        grid = this.gameObject.GetComponent<UIGrid>();
        // hideInactive keeps pooled, deactivated toggles from taking a slot in the layout.
        grid.arrangement = UIGrid.Arrangement.Horizontal;
        grid.hideInactive = true;
        _children = new List<Transform>();
    }

    void ReCreate()
    {
        if (toggleItemPrefab == null)
        {
            return;
        }
        Clear();
        // Recording the prefab here stops Update from seeing a prefab change on the next frame and
        // rebuilding again.
        _currentPrefab = toggleItemPrefab;
        for (int i = 0; i < count; i++)
        {
            GameObject go = GetItem();
            UIToggle toggle = go.GetComponent<UIToggle>();
            // Every toggle gets the same list instance, so a handler added to onChange later
            // reaches all of them.
            toggle.onChange = onChange;
            // A shared group makes the toggles exclusive, so turning one on turns the others off.
            toggle.group = group;
        }
        _children = grid.GetChildList();
        _currentCount = count;
        grid.repositionNow = true;
        grid.Reposition();
        // Runs after the child list is rebuilt, because it indexes _children by the selected
        // index.
        ResetSelected();
    }

    Stack<GameObject> pools = new Stack<GameObject>();
    /// <summary>
    /// Pops pooled objects until it finds one that still exists and reactivates it. A pool holding
    /// only destroyed objects falls through to instantiating the prefab as a new child.
    /// </summary>
    GameObject GetItem()
    {
        GameObject obj = null;
        if (pools.Count > 0)
        {
            while (pools.Count > 0)
            {
                obj = pools.Pop();
                // A destroyed Unity object compares equal to null, so such entries are dropped
                // here.
                if (obj != null)
                {
                    NGUITools.SetActive(obj, true);
                    return obj;
                }
            }
            obj = NGUITools.AddChild(this.gameObject, toggleItemPrefab.gameObject);
        }
        else
        {
            obj = NGUITools.AddChild(this.gameObject, toggleItemPrefab.gameObject);
        }

        return obj;
    }

    public void SetButtonLabelColor(int index, Color color)
    {
        // Only the upper bound is checked; the label is looked up anywhere under the item.
        if (index < _children.Count)
        {
            GameObject obj = _children[index].gameObject; 
            UILabel label = obj.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.color = color;
            }
        }
    }

    public int SelectedIndex
    {
        get
        {
            return _selectedIndex;
        }
        set
        {
            // An index at or past the child count is ignored and the old index stays. The
            // selection is still reapplied either way.
            if (_selectedIndex != value && value < _children.Count)
            {
                _selectedIndex = value;
            }
            ResetSelected();
        }
    }

    UIToggle GetToggle(Transform trans)
    {
        GameObject obj = trans.gameObject;
        UIToggle t = obj.GetComponent<UIToggle>();
        return t;
    }

    /// <summary>
    /// Clears every toggle, then sets only the selected one. With no children, nothing is selected.
    /// </summary>
    void ResetSelected()
    {
        
        for (int i = 0; i < _children.Count; i++)
        {
            UIToggle toggle = GetToggle(_children[i]);
            toggle.Set(false);
            SetButtonLabelColor(i, normalColor);
        }
        // Clamps a stale index into range. For example, index 4 with 3 children becomes 2, and
        // with no children it becomes 0.
        if (_selectedIndex >= _children.Count)
        {
            _selectedIndex = Mathf.Max(0, _children.Count - 1);
        }
        if (_children.Count > 0)
        {
            UIToggle obj = GetToggle(_children[_selectedIndex]);
            SetButtonLabelColor(_selectedIndex, selectedColor);
            obj.Set(true);
        }

        // Records the applied colors so Update stops treating them as changed.
        _currentNomalColor = normalColor;
        _currentSelectedColor = selectedColor;
    }

    void Clear()
    {
        for (int i = 0; i < _children.Count; i++)
        {
            UIToggle toggle = GetToggle(_children[i]);
            // Only active toggles go back to the pool. Inactive ones are just dropped from
            // _children when the list is cleared.
            if (NGUITools.GetActive(toggle))
            {
                NGUITools.SetActive(toggle.gameObject, false);
                pools.Push(toggle.gameObject);
            }
        }
        _children.Clear();
    }

    public void Dispose()
    {
        onChange.Clear();
        _children.Clear();
        pools.Clear();
        // With the prefab null, Update returns early, so no rebuild happens after disposal.
        toggleItemPrefab = null;
        _currentPrefab = null;
    }

    private void Update()
    {
        if (toggleItemPrefab == null)
        {
            return;
        }
        // Any difference from the last-built snapshot rebuilds the whole bar, including a change
        // of color only.
        if (count != _currentCount || _currentNomalColor != normalColor || _currentSelectedColor != selectedColor || _currentPrefab != toggleItemPrefab)
        {
            ReCreate();
        }
    }
}
