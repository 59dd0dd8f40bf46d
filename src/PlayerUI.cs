/*
 * Paints a player portrait through a per-instance copy of the Image's material, setting hair,
 * facial hair and kit textures and colour parameters from player and team data, or neutral
 * defaults for an empty slot. SetBaseColor and SetTint control the Image colour on top, with the
 * tint scaled by the base.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class PlayerUI : MonoBehaviour
{
    private Material mat;

    private CanvasRenderer canvasRenderer
    {
        get
        {
            return GetComponent<CanvasRenderer>();
        }
    }

    private Image _image;
    private Image image
    {
        get
        {
            if (!_image)
            {
                _image = GetComponent<Image>();
            }
            return _image;
        }
    }

    private Color baseColor;

    /// <summary>
    /// When set, the portrait shows only the kit: the kit-only texture is used and hair textures
    /// and skin colour are left untouched.
    /// </summary>
    public bool onlyKit;

    public void Initialise(RlPlayer rlPlayer)
    {
        // The first call clones the current material, so each portrait recolours only itself; later
        // calls reuse that copy.
        InitMaterial();
        if (!onlyKit)
        {
            mat.SetTexture("_Hair", IconResources.GetHair(rlPlayer.hairType));
            mat.SetTexture("_FHair", IconResources.GetFacialHair(rlPlayer.facialHairType));
            mat.SetTexture("_Kit", IconResources.GetKit(rlPlayer.rlTeam.kitType));
        }
        else
        {
            mat.SetTexture("_Kit", IconResources.GetKitOnly(rlPlayer.rlTeam.kitType));
        }
        // Each colour string goes through ColorUtility.TryParseHtmlString; "#FF0000" gives red,
        // and a string that fails to parse falls back to white.
        Color converter = Color.white;
        if (ColorUtility.TryParseHtmlString(rlPlayer.hairColour, out converter))
        {
            mat.SetColor("_HairCol", converter);
            mat.SetColor("_FHairCol", converter);
        }
        else
        {
            mat.SetColor("_HairCol", Color.white);
            mat.SetColor("_FHairCol", Color.white);
        }
        // With onlyKit set neither branch runs, so the skin colour keeps its previous value.
        if (ColorUtility.TryParseHtmlString(rlPlayer.skinColour, out converter) && !onlyKit)
        {
            mat.SetColor("_SkinCol", converter);
        }
        else if(!onlyKit)
        {
            mat.SetColor("_SkinCol", Color.white);
        }
        if (ColorUtility.TryParseHtmlString(rlPlayer.rlTeam.primaryColour, out converter))
        {
            mat.SetColor("_KitColA", converter);
        }
        else
        {
            mat.SetColor("_KitColA", Color.white);
        }
        if (ColorUtility.TryParseHtmlString(rlPlayer.rlTeam.secondaryColour, out converter))
        {
            mat.SetColor("_KitColB", converter);
        }
        else
        {
            mat.SetColor("_KitColB", Color.white);
        }
        if (ColorUtility.TryParseHtmlString(rlPlayer.rlTeam.badgeColour, out converter))
        {
            mat.SetColor("_BadgeCol", converter);
        }
        else
        {
            mat.SetColor("_BadgeCol", Color.white);
        }
        if (ColorUtility.TryParseHtmlString(rlPlayer.rlTeam.collorColour, out converter))
        {
            mat.SetColor("_CollarCol", converter);
        }
        else
        {
            mat.SetColor("_CollarCol", Color.white);
        }
        if (ColorUtility.TryParseHtmlString(rlPlayer.rlTeam.sleeveBorderOuterColour, out converter))
        {
            mat.SetColor("_OSleeveCol", converter);
        }
        else
        {
            mat.SetColor("_OSleeveCol", Color.white);
        }
        if (ColorUtility.TryParseHtmlString(rlPlayer.rlTeam.sleeveBorderInnerColour, out converter))
        {
            mat.SetColor("_ISleeveCol", converter);
        }
        else
        {
            mat.SetColor("_ISleeveCol", Color.white);
        }
    }

    public void Initialise()
    {
        InitMaterial();
        // Index 0 textures and all-white colours give the neutral look PlayerPlaceholder uses for
        // a slot with no player.
        mat.SetTexture("_Hair", IconResources.GetHair(0));
        mat.SetTexture("_FHair", IconResources.GetFacialHair(0));
        mat.SetTexture("_Kit", IconResources.GetKit(0));

        mat.SetColor("_HairCol", Color.white);
        mat.SetColor("_FHairCol", Color.white);
        mat.SetColor("_SkinCol", Color.white);
        mat.SetColor("_KitColA", Color.white);
        mat.SetColor("_KitColB", Color.white);
        mat.SetColor("_BadgeCol", Color.white);
        mat.SetColor("_CollarCol", Color.white);
        mat.SetColor("_OSleeveCol", Color.white);
        mat.SetColor("_ISleeveCol", Color.white);
    }

    private void InitMaterial()
    {
        if (mat)
            return;
        // Instantiate returns a new material, so the SetColor and SetTexture calls here leave the
        // source material alone.
        mat = Instantiate(image.material);        
        image.material = mat;
    }

    public void SetBaseColor(Color col)
    {
        // Remembered so SetTint scales from the base rather than from the current, possibly
        // tinted, colour.
        baseColor = col;
        image.color = col;
    }

    public void SetTint(Color col)
    {
        // Component-wise product: a white tint restores the base, and red (1,0,0,1) on grey
        // (0.5,0.5,0.5,1) gives (0.5,0,0,1).
        image.color = col * baseColor;
    }

    public string SkinColour()
    {
        // mat exists only after one of the Initialise methods has run.
        return mat.GetColor("_SkinCol").ToString();
    }
}
