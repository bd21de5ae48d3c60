/*
 * Relays UI input messages from the attached widget to plain delegates, tagging each with BtnIndex
 * so that one listener can tell many buttons apart. Nothing in this class calls the private
 * handlers; their names match the UI event messages. Each handler does nothing when its delegate
 * is unassigned, so an unused event is simply ignored.
 */
using System;
using UnityEngine;

/// <summary>
/// UIボタンとの接続クラス
/// </summary>
public class UI_Button : MonoBehaviour
{
    /// <summary>
    /// Passed unchanged as the first argument of every delegate, so two buttons sharing an index
    /// cannot be told apart.
    /// </summary>
    public int BtnIndex;
    public Action<int> ClickEvent;
    public Action<int, bool> HoverEvent;
    public Action<int, bool> PressEvent;
    public Action<int> DoubleClickEvent;
    public Action<int, bool> SelectEvent;
    public Action<int, Vector2> DragEvent;
    public Action<int, float> ScrollEvent;
    public Action<int> DragStartEvent;
    public Action<int> DragEndEvent;
    public Action<int, GameObject> DragOverEvent;
    public Action<int, GameObject> DragOutEvent;

    private void OnClick()
    {
        // Each event holds one delegate: assigning with = replaces any earlier handler, while +=
        // adds another.
        if (ClickEvent != null) { ClickEvent(BtnIndex); }
    }

    private void OnHover(bool isover)
    {
        if (HoverEvent != null) { HoverEvent(BtnIndex, isover); }
    }

    private void OnPress(bool pressed)
    {
        if (PressEvent != null) { PressEvent(BtnIndex, pressed); }
    }

    private void OnDoubleClick()
    {
        if (DoubleClickEvent != null) { DoubleClickEvent(BtnIndex); }
    }

    private void OnSelect(bool selected)
    {
        if (SelectEvent != null) { SelectEvent(BtnIndex, selected); }
    }

    private void OnDrag(Vector2 delta)
    {
        if (DragEvent != null) { DragEvent(BtnIndex, delta); }
    }

    private void OnScroll(float delta)
    {
        if (ScrollEvent != null) { ScrollEvent(BtnIndex, delta); }
    }

    private void OnDragStart()
    {
        if (DragStartEvent != null) { DragStartEvent(BtnIndex); }
    }

    private void OnDragEnd()
    {
        if (DragEndEvent != null) { DragEndEvent(BtnIndex); }
    }

    private void OnDragOver(GameObject go)
    {
        if (DragOverEvent != null) { DragOverEvent(BtnIndex, go); }
    }

    private void OnDragOut(GameObject go)
    {
        if (DragOutEvent != null) { DragOutEvent(BtnIndex, go); }
    }
}
