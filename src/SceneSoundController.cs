/*
 * Base for per-scene sound components. On Start it applies its music volume override through
 * MasterSoundController, and it forwards click sounds there.
 */
using UnityEngine;

public class SceneSoundController : MonoBehaviour
{
    public SceneMusicOverride musicOverride;

    /// <summary>
    /// The flag is checked here before the call, so the master controller is reached only when an
    /// override is set.
    /// </summary>
    public void CheckMusicOverride()
    {
        if (musicOverride.overrideVolume)
            MasterSoundController.instance.CheckVolumeOverride(this);
    }

    protected virtual void Start()
    {
        CheckMusicOverride();
    }

    public void PlayClickSound()
    {
        MasterSoundController.instance.PlayClick();
    }
}
