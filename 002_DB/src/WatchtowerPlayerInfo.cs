/*
 * Fills a player header from a march detail Hashtable. When an alliance entry exists it shows the
 * "shield_" sprite for its symbol code and the text "(acronym) name". Otherwise it hides the
 * symbol and shows "No alliance".
 */
using UnityEngine;
using System.Collections;

public class WatchtowerPlayerInfo : MonoBehaviour {
    public UILabel m_PlayerName;

    public UISprite m_AllianceSymbol;

    public UILabel m_AllianceName;

    void Start() {

    }

    public void SetMarchDetailData(Hashtable data) {
        m_PlayerName.text = data[NetWorkConstDefine.name] as string;

        // The alliance sub-table is only read when its key is present.
        if (data.ContainsKey(NetWorkConstDefine.alliance)) {
            Hashtable ally = data[NetWorkConstDefine.alliance] as Hashtable;

            m_AllianceSymbol.gameObject.SetActive(true);
            m_AllianceSymbol.spriteName = string.Format("shield_{0}", ally[NetWorkConstDefine.symbol_code] as string);
            m_AllianceName.text = string.Format("({0}) {1}", ally[NetWorkConstDefine.acronym] as string, ally[NetWorkConstDefine.name] as string);
        } else {
            m_AllianceSymbol.gameObject.SetActive(false);
            m_AllianceName.text = "No alliance";
        }
    }
}
