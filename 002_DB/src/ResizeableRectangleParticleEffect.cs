/*
 * Moves four edge particle systems so they outline a rectangle of the given size, stopping them
 * first and playing them again afterwards.
 */
using UnityEngine;

public class ResizeableRectangleParticleEffect : MonoBehaviour
{
    public ParticleSystem left;
    public ParticleSystem right;
    public ParticleSystem top;
    public ParticleSystem bottom;

    /// <summary>
    /// 改变范围效果的大小
    /// </summary>
    public void Resize(int height,int width)
    {
        left.Stop();
        right.Stop();
        top.Stop();
        bottom.Stop();
        // The halves use integer division, which truncates toward zero: a width of 401 gives -200
        // here and 200 for the right edge. Each edge also gets half of its own length through
        // SetLSX.
        Utils.SetLPX( left.gameObject, -width / 2);
        Utils.SetLSX(left.gameObject ,height / 2);
        Utils.SetLPX(right.gameObject, width / 2);
        Utils.SetLSX(right.gameObject, height / 2);
        Utils.SetLPY(top.gameObject, height / 2 );
        Utils.SetLSX(top.gameObject,width / 2);
        Utils.SetLPY(bottom.gameObject, -height / 2);
        Utils.SetLSX(bottom.gameObject, width / 2);
        left.Play();
        right.Play();
        top.Play();
        bottom.Play();
    }
}
