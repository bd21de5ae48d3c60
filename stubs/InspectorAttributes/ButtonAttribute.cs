// Stand-in for the inspector button attribute the game's scripts use (an editor helper that draws a
// button in the inspector and calls the named method of the component). Here the console's
// `button PATH METHOD` plays the button: it calls METHOD only when a [Button] field of the
// component names it (MethodName). Own implementation.
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class ButtonAttribute : PropertyAttribute
{
    public ButtonAttribute(string methodName, string label)
    {
        MethodName = methodName;
        Label = label;
    }

    /// <summary>The parameterless method of the component that the button calls.</summary>
    public string MethodName { get; }

    /// <summary>The button's caption in the inspector.</summary>
    public string Label { get; }
}
