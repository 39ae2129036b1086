/*
 * Fills one row with a VIP effect's icon, name and formatted modifier. OnDispose releases the icon
 * texture that Init built.
 */
using UnityEngine;
using I2.Loc;
public class VIPEntryRender : MonoBehaviour
{
    public UITexture iconTexture;
    public UILabel descriptionLabel;
    public UILabel valueLabel;
    public GameObject increaseGameobject;

    public void Init(Effect effect, bool showIncrease)
    {
        BuilderFactory.Instance.HandyBuild(iconTexture, effect.Property.ImagePath, null, true);
        descriptionLabel.text = effect.Property.Name;
        valueLabel.text = effect.FormattedModifier;
        // The increase marker may be unassigned, in which case its toggle is skipped.
        if (this.increaseGameobject != null)
            this.increaseGameobject.SetActive(showIncrease);
    }

    public void OnDispose()
    {
        BuilderFactory.Instance.Release(iconTexture);
    }
}
