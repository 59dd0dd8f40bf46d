/*
 * Keeps a disk cache of downloaded images as a dictionary keyed by URL, written through Serializer
 * to a file under Application.persistentDataPath. Each image is stored as PNG bytes with its width
 * and height and turned back into a sprite on demand. GetImage and AddImage each reload the whole
 * file on every call, and AddImage rewrites it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ImageDownloads{

	[Serializable]
	private class DownloadedImage{
		/// <summary>
		/// Not serialised: the sprite is rebuilt from the PNG bytes on first read and then cached
		/// on this instance only.
		/// </summary>
		[NonSerialized]
		private Sprite _sprite;
		public byte[] textureData;
		public int width;
		public int height;
		public string url;

		public DownloadedImage(Texture2D texture, string url){
			textureData = texture.EncodeToPNG ();
			width = texture.width;
			height = texture.height;
			this.url = url;
		}

		public Sprite sprite{
			get{
				if (_sprite == null) {
					// The texture is created at the stored size, and LoadImage then fills it from
					// the PNG; the pivot (0, 0) is the sprite's bottom-left corner.
					Texture2D texture = new Texture2D (width, height);
					texture.LoadImage (textureData);
					_sprite = Sprite.Create (texture, new Rect (0, 0, width, height), new Vector2 (0, 0));
				}
				return _sprite;
			}
		}
	}

	public static Sprite GetImage(string url){
		// A null or empty URL returns null without touching the disk.
		if (string.IsNullOrEmpty (url)) {
			return null;
		}
		Serializer<Dictionary<string, DownloadedImage>> serializer = new Serializer<Dictionary<string, DownloadedImage>>("SERIALIZER_KEY_PLACEHOLDER");
		Dictionary<string, DownloadedImage> dictionary = (serializer.LoadSerialized (Application.persistentDataPath + "/si.pmb", true));
		if (dictionary != null) {
			if (dictionary.ContainsKey (url)) {
				DownloadedImage image = dictionary [url];
				if (image != null) {
					return image.sprite;
				}
			}
		}
		return null;
	}

	public static void AddImage(Texture2D texture, string url){
		Serializer<Dictionary<string, DownloadedImage>> serializer = new Serializer<Dictionary<string, DownloadedImage>>("SERIALIZER_KEY_PLACEHOLDER");
		Dictionary<string, DownloadedImage> dictionary = serializer.LoadSerialized (Application.persistentDataPath + "/si.pmb", true);
		if (dictionary == null) {
			dictionary = new Dictionary<string, DownloadedImage> ();
		}
		// An existing entry for the URL is kept as it is, and the file is not rewritten.
		if (dictionary.ContainsKey (url)) {
			return;
		}
		DownloadedImage dImage = new DownloadedImage (texture, url);
		dictionary.Add (url, dImage);
		serializer.SaveSerialized (Application.persistentDataPath + "/si.pmb", dictionary, true);
	}
}
