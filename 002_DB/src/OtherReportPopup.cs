/*
 * Shows mail reports that only need a header image and body text. The constructor maps several
 * mail types to header textures. Init picks the texture for the mail's type, falling back to the
 * watchtower image, then puts the mail body string into contentLabel. OnShow runs Init after the
 * base popup setup.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class OtherReportPopup : BaseReportPopup {
    public UILabel contentLabel;

    List<GameObject> resourcesList;
    WarMessage message;
    Dictionary<MailType, string> texturePath;

    public OtherReportPopup() {
        resourcesList = new List<GameObject>();

        Dictionary<MailType, string> texturePathTemp = new Dictionary<MailType, string>();
        texturePathTemp.Add(MailType.MAIL_TYPE_PVP_BE_SCOUTED_REPORT, "Texture/GUI_Textures/scouted_report");
        texturePathTemp.Add(MailType.MAIL_TYPE_PVP_ENCAMP_BACK, "Texture/GUI_Textures/march_returned_report_01");
        texturePathTemp.Add(MailType.MAIL_TYPE_GATHERING_REPORT, "Texture/GUI_Textures/march_returned_report_01");
        texturePathTemp.Add(MailType.MAIL_TYPE_ALLIANCE_REINFORCE_ARRIVED, "Texture/GUI_Textures/march_returned_report_01");
        texturePathTemp.Add(MailType.MAIL_TYPE_PVP_RALLY_CANCEL, "Texture/GUI_Textures/rallied_cancelled_report");
        texturePathTemp.Add(MailType.MAIL_TYPE_RALLY_BATTLE_REPORT, "Texture/GUI_Textures/rallied_cancelled_report");

        texturePath = texturePathTemp;
    }

    void Init() {
        string path = "Texture/GUI_Textures/watchtower_fallen_knight";
        // Any mail type not in the map keeps the default path.
        if (texturePath.ContainsKey(maildata.type)) {
            path = texturePath[maildata.type];
        }
        BuilderFactory.Instance.HandyBuild(headerTexture, path, null);

        contentLabel.text = maildata.GetBodyString();
    }


    /// <summary>
    /// Closes this popup through UIManager using its own ID.
    /// </summary>
    public void OnCloseBtnClick() {
        UIManager.inst.ClosePopup(ID);
    }

    public override void OnShow(UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        Init();
    }

}
