/*
 * Implements INPCMode by loading two fixed banner textures into its two UITexture slots whenever
 * SeedData runs, ignoring the parameter.
 */
using UnityEngine;

public class InfoMode : MonoBehaviour, INPCMode
{

    public UITexture banner1;
    public UITexture banner2;

    public void SeedData(object param)
    {
        BuilderFactory.Instance.HandyBuild(banner1, "Texture/baner_1", null, false);
        BuilderFactory.Instance.HandyBuild(banner2, "Texture/baner_2", null, false);
    }
}
