/*
 * Scrolling picker for one emblem layer. Initialize stores the sprite names, the starting index
 * and a callback, then flags a rebuild. The next Update builds one pooled item per sprite, tagged
 * with its index, and wraps and centers the selected one. It then hooks the centering event so
 * later snaps report the centered item to the caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllianceSymbolPiecePanel : MonoBehaviour
{
    [SerializeField] private UIWrapContent m_WrapContent;
    [SerializeField] private UIScrollView m_ScrollView;
    [SerializeField] private GameObject m_Renderer;
    [SerializeField] private UICenterOnChild m_Center;

    private GameObjectPool m_ItemPool = new GameObjectPool();
    private List<GameObject> m_ItemList = new List<GameObject>();
    private int m_SelectIndex = -1;
    private System.Action<GameObject> m_Callback;
    private bool m_NeedUpdate;

    private string[] m_Sprites;


    public void Initialize(string[] sprites, int selectedIndex, System.Action<GameObject> callback)
    {
        m_Callback = callback;
        m_ItemPool.Initialize(m_Renderer, gameObject);
        // Items are built on the next Update, not here.
        m_NeedUpdate = true;
        m_SelectIndex = selectedIndex;
        m_Sprites = sprites;
    }

    void Update()
    {
        if (m_NeedUpdate)
        {
            m_NeedUpdate = false;
            UpdateData();
        }
    }

    private void UpdateData()
    {
        for (var i = 0; i < m_Sprites.Length; ++i)
        {
            GameObject g = m_ItemPool.AddChild(m_WrapContent.gameObject);
            g.SetActive(true);

            UISprite sprite = g.GetComponent<UISprite>();
            sprite.spriteName = m_Sprites[i];
            AllianceSymbolPiece piece = g.GetComponent<AllianceSymbolPiece>();
            piece.index = i;
            m_ItemList.Add(g);
        }

        m_WrapContent.SortBasedOnScrollMovement();
        m_WrapContent.WrapContent();
        // onCenter is assigned only after this call, but CenterOn calls OnCenter directly, so the
        // caller's callback still fires for the starting selection.
        SetSelectedIndex(m_SelectIndex);

        m_Center.onCenter = OnCenter;
    }

    /// <summary>
    /// selectedIndex indexes m_ItemList directly, so it must be less than the sprite count.
    /// </summary>
    private void SetSelectedIndex(int selectedIndex)
    {
        GameObject target = m_ItemList[selectedIndex];
        CenterOn(target.transform);
        m_WrapContent.WrapContent();
    }

    private void OnCenter(GameObject go)
    {
        if (go != null && m_Callback != null)
        {
            m_Callback(go);
        }
    }

    /// <summary>
    /// Moves the panel by the offset between the target and the given center in panel space, and
    /// shifts clipOffset by the same amount so the visible contents follow. Axes the scroll view
    /// cannot move along are left unchanged.
    /// </summary>
    private void CenterOn(Transform target, Vector3 panelCenter)
    {
        if (target != null && m_ScrollView != null && m_ScrollView.panel != null)
        {
            Transform panelTrans = m_ScrollView.panel.cachedTransform;

            Vector3 pos = panelTrans.InverseTransformPoint(target.position);
            Vector3 currentPos = panelTrans.InverseTransformPoint(panelCenter);
            Vector3 delta = pos - currentPos;

            if (!m_ScrollView.canMoveHorizontally)
            {
                delta.x = 0f;
            }

            if (!m_ScrollView.canMoveVertically)
            {
                delta.y = 0f;
            }

            delta.z = 0f;
            panelTrans.localPosition -= delta;
            m_ScrollView.panel.clipOffset += new Vector2(delta.x, delta.y);

            OnCenter(target.gameObject);
        }
    }

    private void CenterOn(Transform target)
    {
        if (m_ScrollView != null && m_ScrollView.panel != null)
        {
            Vector3[] corners = m_ScrollView.panel.worldCorners;
            // The midpoint of opposite corners 0 and 2 is the panel's center in world space.
            Vector3 currentPos = (corners[2] + corners[0]) * 0.5f;
            CenterOn(target, currentPos);
        }
    }
}
