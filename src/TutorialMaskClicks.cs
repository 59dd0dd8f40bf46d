/*
 * Image types for a tutorial mask. TutorialMaskClicks caches the TutorialUnmaskedImage on its
 * first child, and TutorialUnmaskedImage accepts raycasts only where its sprite's alpha is at
 * least 0.5. The hit test maps the screen point into sprite pixels, respecting Sliced and Tiled
 * layouts, then converts to texture UVs and samples the alpha.
 */
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;

public class TutorialMaskClicks : Image{
    private TutorialUnmaskedImage _childImage;
    TutorialUnmaskedImage childImage {
        get {
            // Unity's null check also fetches the child again after the cached one is destroyed;
            // the first child must exist.
            if(_childImage == null) {
                _childImage = transform.GetChild(0).GetComponent<TutorialUnmaskedImage>();
            }
            return _childImage;
        }
    }

    RectTransform childImageRect {
        get {
            return childImage.rectTransform;
        }
    }
}

public class TutorialUnmaskedImage : Image {
    public float val = 0;

    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) {
        if (this.alphaHitTestMinimumThreshold >= 1f)
            return true;
        Sprite overrideSprite = this.overrideSprite;
        if (overrideSprite == null)
            return true;
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out local);
        Rect pixelAdjustedRect = this.GetPixelAdjustedRect();
        // Moves the origin to the rect's bottom-left corner; for example, with pivot 0.5 and width
        // 200, x -50 becomes 50.
        local.x += rectTransform.pivot.x * pixelAdjustedRect.width;
        local.y += rectTransform.pivot.y * pixelAdjustedRect.height;
        local = MapCoordinate(local, pixelAdjustedRect);
        Rect textureRect = overrideSprite.textureRect;
        Vector2 vector2 = new Vector2(local.x / textureRect.width, local.y / textureRect.height);
        // Converts to texture UVs; for example, a 100-wide sprite at x 300 in a 1024-wide atlas
        // maps 25 via Lerp(300, 400, 0.25) to 325, about 0.317.
        float x = Mathf.Lerp(textureRect.x, textureRect.xMax, vector2.x) / overrideSprite.texture.width;
        float y = Mathf.Lerp(textureRect.y, textureRect.yMax, vector2.y) / overrideSprite.texture.height;
        try {
            Color pixelBilinear = overrideSprite.texture.GetPixelBilinear(x, y);
            val = pixelBilinear.a;
            return pixelBilinear.a >= 0.5f;
        } catch (UnityException ex) {
            Debug.LogError(
                "Using clickAlphaThreshold lower than 1 on Image whose sprite texture cannot be read. "
                + ex.Message + " Also make sure to disable sprite packing for this sprite.",
                this
            );
            return true;
        }
    }

    Vector2 MapCoordinate(Vector2 local, Rect rect) {
        Rect rect1 = this.sprite.rect;
        if (this.type == Image.Type.Simple || this.type == Image.Type.Filled)
            return new Vector2(local.x * rect1.width / rect.width, local.y * rect1.height / rect.height);
        Vector4 border = this.sprite.border;
        Vector4 adjustedBorders = GetAdjustedBorders(border / this.pixelsPerUnit, rect);
        for (int index = 0; index < 2; ++index) {
            // Points inside the start border keep their position; border holds left, bottom, right
            // and top, so index + 2 is the matching end border.
            if (local[index] > adjustedBorders[index]) {
                float num = rect.size[index];
                if (num - local[index] <= adjustedBorders[index + 2]) {
                    // A point inside the end border is shifted by the size difference; for
                    // example, x 290 in a 300-wide rect with a 100-wide sprite becomes 90.
                    local[index] -= rect.size[index] - rect1.size[index];
                } else if (this.type == Image.Type.Sliced) {
                    // Sliced images map the stretched middle proportionally; for example, with
                    // borders of 20, a 300-wide rect and a 100-wide sprite, x 150 gives t 0.5 and
                    // then 50.
                    float t = Mathf.InverseLerp(adjustedBorders[index], rect.size[index] - adjustedBorders[index + 2], local[index]);
                    local[index] = Mathf.Lerp(border[index], rect1.size[index] - border[index + 2], t);
                } else {
                    local[index] -= adjustedBorders[index];
                    // Tiled images wrap the offset into one tile of the sprite's middle section.
                    local[index] = Mathf.Repeat(local[index], rect1.size[index] - border[index] - border[index + 2]);
                    local[index] += border[index];
                }
            }
        }
        return local;
    }

    Vector4 GetAdjustedBorders(Vector4 border, Rect rect) {
        for (int axis = 0; axis <= 1; ++axis) {
            float borders = border[axis] + border[axis + 2];
            // Borders too large for the rect shrink proportionally; for example, borders of 20 and
            // 20 in a 30-wide rect scale by 0.75 to 15 each.
            if (rect.size[axis] < borders && borders != 0f) {
                float num = rect.size[axis] / borders;
                border[axis] *= num;
                border[axis + 2] *= num;
            }
        }
        return border;
    }
}
