/*
 * Holds a pitch slot's id, position, current placeholder and its RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamPositionMarker: MonoBehaviour
{
	public int positionID;
	public TeamPosition position;
	public PlayerPlaceholder currentPlayer;

	public RectTransform myTr {
		get { return (RectTransform)transform; }
	}
}
