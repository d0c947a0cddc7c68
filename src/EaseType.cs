/*
 * Easing modes: none, in, out, or both in and out.
 */
using UnityEngine;

public enum EaseType
{
    None = 0,
    In = 1,
    Out = 2,
    InOut = 3
}
