/*
 * Serves player-portrait textures and position sprites from one IconResources object loaded lazily
 * from Resources. Each texture getter bounds-checks its index, logging an error and returning null
 * when it is out of range, while the position lookup maps a one-letter code to an array slot.
 * Destroy drops the cached object so the next access loads it again.
 */
using UnityEngine;
using System;

public class IconResources : MonoBehaviour {

	private static IconResources _instance;
	public static IconResources instance{
		get{
			if (_instance == null) {
				// Loaded on first access and cached; Resources.Load gives null when no asset of
				// that name and type exists.
				_instance = Resources.Load<IconResources> ("IconResources");
			}
			return _instance;
		}
	}

	[Header("Player Portrait")]
	[SerializeField]
	private Texture[] hair;
	[SerializeField]
	private Texture[] facialHair;
	[SerializeField]
	private Texture[] kits;
	[SerializeField]
	private Texture[] onlyKits;

	[Header("Player Positions")]
	[SerializeField]
	private Sprite[] positions;

	public static void Destroy(){
		if (_instance != null) {
			Destroy (_instance.gameObject);
			_instance = null;
		}
	}

	public static Texture GetHair(int index){
		if (index < 0 || index >= instance.hair.Length) {
			Debug.LogError ("Hair Index Out of Bounds: " + index);
			return null;
		}
		return instance.hair [index];
	}

	public static Texture GetFacialHair(int index){
		if (index < 0 || index >= instance.facialHair.Length) {
			Debug.LogError ("Facial Hair Index Out of Bounds: " + index);
			return null;
		}
		return instance.facialHair [index];
	}

	public static Texture GetKit(int index){
		if (index < 0 || index >= instance.kits.Length) {
			Debug.LogError ("Kit Index Out of Bounds: " + index);
			return null;
		}
		return instance.kits [index];
	}

	public static Texture GetKitOnly(int index){
		if (index < 0 || index >= instance.onlyKits.Length) {
			Debug.LogError ("Kit Index Out of Bounds: " + index);
			return null;
		}
		return instance.onlyKits [index];
	}

	public static Sprite GetPositionSprite(string positionStr){
		// G, D, M and F map to slots 0 to 3, and any other string, null included, falls to slot 4,
		// so positions needs at least five entries; for example "GK" gives slot 4.
		switch (positionStr) {
		case "G":
			return instance.positions [0];
		case "D":
			return instance.positions [1];
		case "M":
			return instance.positions [2];
		case "F":
			return instance.positions [3];
		default:
			return instance.positions [4];
		}
	}
}
