/*
 * Refreshes a cubemap from cam one face per frame, cycling through all six faces so the whole
 * cubemap is redrawn every six frames.
 */
using UnityEngine;


public class RealTimeCube : MonoBehaviour
{

    public Camera cam;
    public Cubemap CubeTex;

    public int t;
    private int old = -1;

    void Awake()
    {
        if (CubeTex == null)
        {
            CubeTex = new Cubemap(128, TextureFormat.ARGB32, true);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void LateUpdate()
    {
        // 1 << t picks the single face bit for this frame; old stops the same face from being
        // rendered twice within one frame.
        t = Time.frameCount % 6;
        if (t != old)
        {
            cam.RenderToCubemap(CubeTex, 1 << t);
            old = t;
        }

    }
}
