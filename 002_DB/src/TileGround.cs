/*
 * Keeps a ground object under the centre of the tile camera's view and scrolls its material so the
 * texture appears fixed to the world. Each LateUpdate casts the camera's forward ray onto a plane
 * at zPosition and moves the object to the hit point. It then passes the fractional part of the
 * negated, scaled position to the shader as _WorldOffset. Without a tile camera from UIManager,
 * the per-frame work does nothing. Clicks are forwarded to the map as taps only while a tutorial
 * is running.
 */
using UnityEngine;
using UI;

//Convert: http://forum.unity3d.com/threads/full-screen-shader-that-has-it-s-texture-aligned-to-the-world.64402/
public class TileGround : MonoBehaviour
{
    public float zPosition;
    Plane xyPlane;
    Transform tileCamera;
    Ray cameraRay;

    Transform cacheForm;
    Material groundMaterial;

    // Use this for initialization
    void Start()
    {
        // Plane facing -Z through z = zPosition, parallel to the XY plane.
        xyPlane = new Plane(Vector3.back, new Vector3(0f, 0f, zPosition));
        cacheForm = transform;

        if(GetComponent<Renderer>()!=null)
        {
            groundMaterial = GetComponent<Renderer>().material;
        }
        

        // If no tile camera exists at Start, tileCamera stays null and LateUpdate skips all work.
        if(UIManager.inst != null && UIManager.inst.tileCamera != null)
        {
            tileCamera = UIManager.inst.tileCamera.transform;
        }

    }

    void LateUpdate()
    {
        if (tileCamera != null)
        {
            float distance = 0;

            cameraRay.origin = tileCamera.position;
            cameraRay.direction = tileCamera.forward;

            xyPlane.Raycast(cameraRay, out distance);
            cacheForm.position = cameraRay.GetPoint(distance);

            if(groundMaterial!= null)
            {
                // The offset is the negated position divided by the object's scale, times 0.1; for
                // example, x 25 with lossyScale.x 10 gives -0.25. The y offset divides by the z
                // scale.
                float posX = -cacheForm.position.x / cacheForm.lossyScale.x * 0.1f;
                float posY = -cacheForm.position.y / cacheForm.lossyScale.z * 0.1f;

                // Casting to int drops the whole part, so the offset stays between -1 and 1; for
                // example, -12.3 becomes -0.3.
                posX -= (int)posX;
                posY -= (int)posY;

                groundMaterial.SetVector("_WorldOffset", new Vector4(posX, posY, 0f, 0f));
            }
        }
    }

    void OnClick()
    {
        // Outside a running tutorial, clicks are ignored; inside one, the touch position is sent
        // to the map as a tap.
        if(TutorialManager.Instance.IsRunning)
        {
            TapGesture tap = new TapGesture();
            tap.Position = UICamera.currentTouch.pos;
            PVPSystem.inst.Map.OnTap(tap);
        }
    }
}
