// Stand-in for NGUI's UICamera (NGUI asset): the event system on the UI camera. Each frame it reads
// the mouse (Input.mousePosition, Mouse0), casts a ray through its camera into the colliders of
// its event layers, and sends NGUI's messages to the object hit: OnPress(true) on press, OnDrag
// (the frame's movement in pixels) while held and moving, OnPress(false) on release, and OnClick
// when the pointer moved less than the click threshold. Own implementation.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The layers whose colliders receive events.</summary>
    public LayerMask eventReceiverMask = -1;
    /// <summary>Movement (pixels) past which a press is a drag and gives no click.</summary>
    public float mouseClickThreshold = 10f;

    GameObject mPressed;
    Vector3 mLastPos, mPressPos;
    bool mDragging;

    GameObject Hit(Vector3 screen)
    {
        Camera cam = GetComponent<Camera>();
        if (cam == null) return null;
        Ray ray = cam.ScreenPointToRay(screen);
        return Physics.Raycast(ray, out RaycastHit hit, cam.farClipPlane, eventReceiverMask) ? hit.collider.gameObject : null;
    }

    void Update()
    {
        Vector3 pos = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            mPressed = Hit(pos);
            mPressPos = mLastPos = pos;
            mDragging = false;
            if (mPressed != null) mPressed.SendMessage("OnPress", true);
        }
        else if (Input.GetMouseButton(0) && mPressed != null)
        {
            Vector3 delta = pos - mLastPos;
            if (delta != Vector3.zero)
            {
                if (!mDragging && (pos - mPressPos).magnitude > mouseClickThreshold)
                {
                    mDragging = true;
                    mPressed.SendMessage("OnDragStart");
                }
                if (mDragging) mPressed.SendMessage("OnDrag", new Vector2(delta.x, delta.y));
            }
        }
        if (Input.GetMouseButtonUp(0) && mPressed != null)
        {
            GameObject go = mPressed;
            mPressed = null;
            if (mDragging) go.SendMessage("OnDragEnd");
            go.SendMessage("OnPress", false);
            if (!mDragging) go.SendMessage("OnClick");
        }
        mLastPos = pos;
    }
}
