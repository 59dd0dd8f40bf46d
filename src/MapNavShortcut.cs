/*
 * Shows one shortcut entry by setting its icon and caption and activating it; Hide just
 * deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapNavShortcut : MonoBehaviour {
    [SerializeField]
    private Image img;
    [SerializeField]
    private Text desctiption;

    public void Show(string desc, Sprite sprite) {
        img.sprite = sprite;
        desctiption.text = desc;
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
