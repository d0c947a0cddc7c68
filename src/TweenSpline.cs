/*
 * Spline tween options: endpoint handling, once-or-loop wrapping, and node-or-tangent orientation.
 */
using UnityEngine;

public enum eEndPointsMode
{
  AUTO,
  AUTOCLOSED,
  EXPLICIT
}

public enum eWrapMode
{
  ONCE,
  LOOP
}

public enum eOrientationMode
{
  NODE,
  TANGENT
}
