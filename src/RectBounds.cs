using System;
using UnityEngine;

/// <summary>
/// A map area the camera fits: x and y are its centre, size its width and height (MapCamera).
/// </summary>
[Serializable]
public class RectBounds
{
    public Rect bounds;
}
