using System.Collections;
using UnityEngine;

/// <summary>
/// A short pulse: the scale grows to pulseScale and back over duration seconds.
/// </summary>
public class SizeAnimation : MonoBehaviour {

    [SerializeField] private float pulseScale = 1.2f;
    [SerializeField] private float duration = 0.3f;

    private Vector3 baseScale;
    private Coroutine pulse;

    void Awake() {
        baseScale = transform.localScale;
    }

    /// <summary>
    /// A pulse started during another restarts it from the base scale.
    /// </summary>
    public void Animate() {
        if (pulse != null) {
            StopCoroutine(pulse);
        }
        transform.localScale = baseScale;
        // A coroutine can't start on an inactive object; the change then shows without a pulse.
        if (gameObject.activeInHierarchy) {
            pulse = StartCoroutine(Pulse());
        }
    }

    private IEnumerator Pulse() {
        float time = 0f;
        while (time < duration) {
            time += Time.deltaTime;
            // Up for the first half, down for the second.
            float t = 1f - Mathf.Abs(2f * Mathf.Min(time / duration, 1f) - 1f);
            transform.localScale = baseScale * Mathf.Lerp(1f, pulseScale, t);
            yield return null;
        }
        transform.localScale = baseScale;
        pulse = null;
    }
}
