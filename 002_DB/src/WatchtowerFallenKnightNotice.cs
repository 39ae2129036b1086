/*
 * Fills a fallen-knight event banner with localized text, the current wave count and the time of
 * the next wave. UpdateUI loads the background texture, sets every label and subscribes to the
 * Oscillator second tick. Each tick then rewrites only the next-wave line. The help button opens
 * the alliance war dialog.
 */
using System;
using UnityEngine;
using UI;

public class WatchtowerFallenKnightNotice : MonoBehaviour {
    private const string bgPath = "Texture/GUI_Textures/watchtower_banner_fallen_knight";

    public UILabel label0;
    public UILabel label1;
    public UILabel label2;
    public UILabel label3;
    public UILabel btnLabel;
    public UITexture backGround;

    public void UpdateUI()
    {
         BuilderFactory.Instance.HandyBuild(this.backGround, bgPath, (System.Action<bool>)null);

        label0.text = Utils.XLAT("watchtower_fallen_knight_title");
        // The wave count and the next-wave time are substituted into placeholders in their
        // localized format strings.
        label1.text = string.Format(Utils.XLAT("watchtower_fallen_knight_current_wave"), ActivityManager.Intance.knightData.GetFallenKnightCurrentWaves());
        label2.text = string.Format(Utils.XLAT("watchtower_fallen_knight_next_wave_time"), ActivityManager.Intance.knightData.GetNextWaveAppearTime());
        label3.text = Utils.XLAT("watchtower_fallen_knight_description");
        btnLabel.text = Utils.XLAT("watchtower_fallen_knight_help_button");

        // Each call keeps a single subscription; it is removed when this object is destroyed.
        Oscillator.Instance.secondEvent -= UpdateTime;
        Oscillator.Instance.secondEvent += UpdateTime;
    }

    private void OnDestroy()
    {
        Oscillator.Instance.secondEvent -= UpdateTime;
    }

    private void UpdateTime(int time)
    {
        label2.text = string.Format(Utils.XLAT("watchtower_fallen_knight_next_wave_time"), ActivityManager.Intance.knightData.GetNextWaveAppearTime());
    }

    public void OnHelpAlliesBtnClick()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceWarMainDlg", (UIControler.UIParameter)null, true, true, true);
    }
}
