/*
 * Emblem editor. Initialize splits the packed symbol into flag, shield and pattern indices, shows
 * them on a preview, and opens one picker per layer at the current index. Each picker's selection
 * updates its index and redraws the preview. OnOkay closes the popup and returns the repacked
 * symbol to the callback, while OnClose returns nothing.
 */
using UnityEngine;

public class AllianceSymbolPopup : PopupBase
{
    [SerializeField] private AllianceSymbolPiecePanel m_FlagSymbolPanel;
    [SerializeField] private AllianceSymbolPiecePanel m_ShieldSymbolPanel;
    [SerializeField] private AllianceSymbolPiecePanel m_PatternSymbolPanel;
    [SerializeField] private AllianceSymbol m_AllianceSymbol;

    private int m_Flag = 0;
    private int m_Shield = 0;
    private int m_Pattern = 0;
    private System.Action<int> m_Callback;

    public void Initialize(int symbol, System.Action<int> callback)
    {
        m_Callback = callback;
        m_Flag = AllianceSymbol.GetFlag(symbol);
        m_Shield = AllianceSymbol.GetShield(symbol);
        m_Pattern = AllianceSymbol.GetPattern(symbol);
        m_AllianceSymbol.SetSymbols(m_Flag, m_Shield, m_Pattern);
        m_FlagSymbolPanel.Initialize(AllianceSymbol.FLAG_SPRITES, m_Flag, OnFlagSelected);
        m_ShieldSymbolPanel.Initialize(AllianceSymbol.SHIELD_SPRITES, m_Shield, OnShieldSelected);
        m_PatternSymbolPanel.Initialize(AllianceSymbol.PATTERN_SPRITES, m_Pattern, OnPatternSelected);
    }

    /// <summary>
    /// The index comes from the AllianceSymbolPiece of the centered item, which matches its
    /// position in the sprite array.
    /// </summary>
    private void OnFlagSelected(GameObject go)
    {
        m_Flag = go.GetComponent<AllianceSymbolPiece>().index;
        m_AllianceSymbol.SetSymbols(m_Flag, m_Shield, m_Pattern);
    }

    private void OnShieldSelected(GameObject go)
    {
        m_Shield = go.GetComponent<AllianceSymbolPiece>().index;
        m_AllianceSymbol.SetSymbols(m_Flag, m_Shield, m_Pattern);
    }

    private void OnPatternSelected(GameObject go)
    {
        m_Pattern = go.GetComponent<AllianceSymbolPiece>().index;
        m_AllianceSymbol.SetSymbols(m_Flag, m_Shield, m_Pattern);
    }

    public void OnClose()
    {
        Close();
    }

    public void OnOkay()
    {
        Close();
        if (m_Callback != null)
        {
            m_Callback(AllianceSymbol.GetSymbol(m_Flag, m_Shield, m_Pattern));
        }
    }
}
