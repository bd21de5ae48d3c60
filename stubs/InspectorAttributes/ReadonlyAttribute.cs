// Stand-in for the inspector attribute that shows a field greyed out (read-only) in the inspector;
// it changes nothing at run time. Own implementation.
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class ReadonlyAttribute : PropertyAttribute
{
}
