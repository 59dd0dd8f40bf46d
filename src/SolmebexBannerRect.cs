/*
 * Turns a UI RectTransform into a dp rectangle measured from the screen's top-left corner, used to
 * place the banner ad. It also reports size changes through a callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SolmebexBannerRect : UIBehaviour
{
	[Header ("RectTransform Pivot MUST be at X:0 Y:1")]
	[Space]
	[SerializeField]
	private Canvas parentCanvas;

	public System.Action onDimensionsChanged;

	private RectTransform myTr
	{
		get
		{
			return (RectTransform)transform;
		}
	}

	protected override void OnRectTransformDimensionsChange ()
	{
		if (onDimensionsChanged != null)
			onDimensionsChanged.Invoke ();
	}

	public Rect GetRect ()
	{


		if (parentCanvas == null)
			parentCanvas = GetComponentInParent<Canvas> ();

		// With the pivot at the top-left corner, anchoredPosition is that corner's offset from the
		// anchor, which the position math below relies on.
		myTr.pivot = Vector2.up;

		// Canvas scale turns canvas units into pixels before the dp conversion; a width of 200 at
		// scale 2 on a 320 dpi screen gives 400 px, or 200 dp.
		Vector2 size = new Vector2 (SolmebexBannerAd.PXtoDP(myTr.rect.size.x * parentCanvas.transform.localScale.x), SolmebexBannerAd.PXtoDP(myTr.rect.size.y * parentCanvas.transform.localScale.y));
		// Screen y grows downward here, so the anchor is measured from the top with 1 minus
		// anchorMax.y, and the offset's y is negated to match.
		Vector2 anchor = new Vector2 (Screen.width * myTr.anchorMin.x, Screen.height * (1 - myTr.anchorMax.y));
		Vector2 offset = new Vector2 (myTr.anchoredPosition.x * parentCanvas.transform.localScale.x, -myTr.anchoredPosition.y * parentCanvas.transform.localScale.y);
		Vector2 position = anchor + offset;
		Vector2 dpPosition = new Vector2 (SolmebexBannerAd.PXtoDP(position.x), SolmebexBannerAd.PXtoDP(position.y));

		return new Rect (dpPosition, size);
	}
}
