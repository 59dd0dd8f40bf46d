using UnityEngine;

public static class RectTransformHelper
{
    public enum AnchorPresets
    {
        StretchAll
    }

    /// <summary>
    /// Sets the anchors from the preset (a null preset keeps them), then the edges: left and
    /// bottom go to offsetMin, right and top to offsetMax, all shifted by offsetX and offsetY.
    /// </summary>
    public static void SetAnchor(this RectTransform source, AnchorPresets? preset, float offsetX = 0f, float offsetY = 0f, float left = 0f, float bottom = 0f, float right = 0f, float top = 0f)
    {
        switch (preset)
        {
            case AnchorPresets.StretchAll:
                source.anchorMin = Vector2.zero;
                source.anchorMax = Vector2.one;
                break;
        }

        source.offsetMin = new Vector2(left + offsetX, bottom + offsetY);
        source.offsetMax = new Vector2(right + offsetX, top + offsetY);
    }
}
