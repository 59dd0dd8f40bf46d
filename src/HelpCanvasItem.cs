/*
 * Help panel whose Show toggles its GameObject; Close, or Escape pressed while it is active,
 * raises onClose for its owner.
 */
using UnityEngine;

public class HelpCanvasItem : MonoBehaviour {
    public System.Action onClose;

    public void Show(bool show) {
        gameObject.SetActive(show);
    }

    public void Close() {
        onClose?.Invoke();
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Close();
        }
    }
}
