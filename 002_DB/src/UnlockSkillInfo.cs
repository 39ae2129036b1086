/*
 * Shows an unlocked skill's name and loads its icon from the given path through
 * BuilderFactory.HandyBuild.
 */
#pragma warning disable 169, 649

using UnityEngine;

public class UnlockSkillInfo : MonoBehaviour
{
    public UILabel name;
    public UITexture icon;

    public void SeedData(Data d)
    {
        name.text = d.name;
        BuilderFactory.Instance.HandyBuild(icon, d.icon);
    }

    public class Data
    {
        public string name;
        public string icon;
    }
}
