/*
 * Shows the default sprite tinted with tintColor, and resets the colour to white before any loaded
 * sprite.
 */
using UnityEngine;

public class ColouredImageURL : ImageURL{

	[SerializeField]
	private Color tintColor;

	protected override void SetSprite(Sprite s){
		image.color = Color.white;
		base.SetSprite (s);
	}

	protected override void SetDefaultSprite(){
		if (defultSprite == null) {
			return;
		}
		image.sprite = defultSprite;
		image.color = tintColor;
	}
}
