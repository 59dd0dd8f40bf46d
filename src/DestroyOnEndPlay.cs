/*
 * Removes its GameObject on the first frame on which the AudioSource on that same object is not
 * playing.
 */
using UnityEngine;

public class DestroyOnEndPlay : MonoBehaviour
{
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if (!audioSource.isPlaying)
            Destroy(gameObject);
    }
}
