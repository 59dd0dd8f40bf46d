/*
 * Central audio player for the whole game, loaded once from a Resources prefab and kept across
 * scenes. Music plays on two sources that take turns: a new track starts on the idle one and
 * crossfades over the playing one. Tracks marked playFromStop remember where they were left, keyed
 * by audio tag, and resume there the next time. Sound effects use one constant source, with extra
 * clones when it is busy. Every fade and volume change runs through the LerpValue coroutine, and
 * saved mixer volumes are restored on Start from PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

//Manage audios throughout game
public class MasterSoundController : MonoBehaviour
{
    //Dynamic variable keys
    private const string musicVol = "MusicVol";
    /// <summary>
    /// Used only as PlayerPrefs keys; the mixer's own parameter names are the lower-case "musicVol"
    /// and "sfxVol".
    /// </summary>
    private const string sfxVol = "SfxVol";

    /// <summary>
    /// Click sounds; PlayClick picks one of them at random.
    /// </summary>
    [Header("Sound Effects")]
    [SerializeField]
    private AudioClipHolder[] clickSfx;

    /// <summary>
    /// Tracks that RandomMusic() picks from under the "ThemeMusic" key.
    /// </summary>
    [Space]
    [Header("Music")]
    [SerializeField]
    private AudioClipHolder[] themeMusic;

    /// <summary>
    /// Cloned and parented to this object whenever the constant source is already busy, so sounds
    /// can overlap.
    /// </summary>
    [SerializeField]
    private AudioSource sfxSourcePrefab;
    [SerializeField]
    private AudioSource sfxSourceConstant;

    /// <summary>
    /// Music source pair: whichever is playing is the current track, and the other is loaded with
    /// the next one.
    /// </summary>
    [SerializeField]
    private AudioSource musicAudioSourceA;
    [SerializeField]
    private AudioSource musicAudioSourceB;

    /// <summary>
    /// Holder of the track started last; its audioTag is used to save its position when another
    /// track replaces it.
    /// </summary>
    private AudioClipHolder currentMusicClip;

    //Store paused source
    private bool mainAGotPaused;
    private bool mainBGotPaused;

    private static MasterSoundController _instance;

    /// <summary>
    /// Duration in seconds of every crossfade and volume change. At 0, deltaTime / 0 is infinite
    /// and the lerp completes on its first frame.
    /// </summary>
    public float fadeTime = 1f;

    //Stores audio keys and previous time at which it got dismounted
    private Dictionary<string, float> playFromStopTimes = new Dictionary<string, float>();

    /// <summary>
    /// Instantiating the prefab runs Awake, which registers it and keeps it across scene loads.
    /// </summary>
    public static MasterSoundController instance
    {
        get
        {
            if (_instance == null) //Instantiate
            {
                _instance = Instantiate(Resources.Load<GameObject>("MasterSoundController")).GetComponent<MasterSoundController>();
                _instance.name = "MasterSoundController"; //Remove (Clone)
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
            Destroy(gameObject);
    }

    /// <summary>
    /// Volumes never saved come back as 0 from PlayerPrefs and are written to the mixers as 0.
    /// </summary>
    private void Start()
    {
        //Update Volumes
        float musicVolValue = PlayerPrefs.GetFloat(musicVol, 0f);
        float sfxVolValue = PlayerPrefs.GetFloat(sfxVol, 0f);

        MusicMixer().audioMixer.SetFloat("musicVol", musicVolValue);
        SfxMixer().audioMixer.SetFloat("sfxVol", sfxVolValue);
    }

    //Play random clip from array of clips
    public void RandomMusic()
    {
        RandomMusic("ThemeMusic", null, themeMusic);
    }

    /// <summary>
    /// An empty list plays nothing new and only applies the scene's volume override.
    /// </summary>
    public void RandomMusic(string audioKey, SceneSoundController sceneSound, params AudioClipHolder[] clipHolders)
    {
        if (clipHolders.Length > 0)
            PlayMusic(audioKey, clipHolders[UnityEngine.Random.Range(0, clipHolders.Length)], sceneSound);
        else
            CheckVolumeOverride(sceneSound);
    }

    /// <summary>
    /// Example: a playFromStop track tagged "ThemeMusic" is replaced at 42.5 s, so 42.5 is stored.
    /// The next call with that key starts it at 42.5 s if the clip is longer than that. If the same
    /// clip is already playing, only its volume is eased to the holder's value. A holder with no
    /// clip only applies the scene override.
    /// </summary>
    public void PlayMusic(string audioKey, AudioClipHolder clipHolder, SceneSoundController sceneSound, AudioMixerGroup mixer = null)
    {
        if (clipHolder.audioClip != null)
        {
            //Same music, return
            if ((musicAudioSourceA.isPlaying && musicAudioSourceA.clip == clipHolder.audioClip)
            || (musicAudioSourceB.isPlaying && musicAudioSourceB.clip == clipHolder.audioClip))
            {
                AdjustMusicVolume(clipHolder.volume);
                return;
            }

            // The key becomes the holder's tag, so its position is saved under this key when the
            // track is later replaced.
            clipHolder.audioTag = audioKey;

            //Select free audio source
            AudioSource main = musicAudioSourceA.isPlaying ? musicAudioSourceB : musicAudioSourceA;
            AudioSource secondary = musicAudioSourceA.isPlaying ? musicAudioSourceA : musicAudioSourceB;

            main.clip = clipHolder.audioClip;
            main.volume = clipHolder.volume;
            if (mixer != null)
                main.outputAudioMixerGroup = mixer;

            // Stores the outgoing track's position, read from the source still playing it, before
            // currentMusicClip moves to the new holder.
            if (currentMusicClip != null && currentMusicClip.playFromStop)
            {
                if (playFromStopTimes.ContainsKey(currentMusicClip.audioTag))
                    playFromStopTimes[currentMusicClip.audioTag] = secondary.time;
                else
                    playFromStopTimes.Add(currentMusicClip.audioTag, secondary.time);
            }
            currentMusicClip = clipHolder;

            //Align with secondary audio
            if (currentMusicClip.playFromStop && playFromStopTimes.ContainsKey(audioKey))
            {
                float playTime = playFromStopTimes[audioKey];
                // Only a stored position strictly between 0 and the clip length is applied.
                if (playTime > 0 && playTime < main.clip.length)
                    main.time = playTime;
            }
            else
            {
                main.time = 0;
            }

            //Crossfade
            FadeInto(secondary, main);
        }
        else
        {
            //Override Volume
            CheckVolumeOverride(sceneSound);
        }
    }

    //Play sfx at the holder's volume
    public void PlaySfx(AudioClipHolder clipHolder)
    {
        if (clipHolder.audioClip == null)
            return;

        //The Constant Source is already in use
        if (sfxSourceConstant.isPlaying)
        {
            //Instantiate new sfx
            AudioSource source = Instantiate(sfxSourcePrefab);
            source.transform.SetParent(transform);
            source.transform.position = Vector3.zero;

            //Set Source clip
            source.clip = clipHolder.audioClip;
            source.volume = clipHolder.volume;
            source.Play();
        }
        else
        {
            //Set Source clip
            sfxSourceConstant.clip = clipHolder.audioClip;
            sfxSourceConstant.volume = clipHolder.volume;
            sfxSourceConstant.Play();
        }
    }

    /// <summary>
    /// An empty array throws: Random.Range(0, 0) returns 0 and index 0 is out of range.
    /// </summary>
    public void RandomizeSfx(params AudioClipHolder[] clipHolders)
    {
        PlaySfx(clipHolders[UnityEngine.Random.Range(0, clipHolders.Length)]);
    }

    /// <summary>
    /// Both volumes scale from what the sources held when the fade started; the incoming target is
    /// the volume set by PlayMusic. Example with holder volume 0.8 and outgoing volume 1: halfway
    /// through, in = 0.4 and out = 0.5. The outgoing source is stopped once the fade completes.
    /// </summary>
    public void FadeInto(AudioSource fadeOutSource, AudioSource fadeInSource, Action onComplete = null)
    {
        //Get Starting fade out volume
        float startingVolOut = fadeOutSource.volume;
        //Get Starting fade in volume
        float startingVolIn = fadeInSource.volume;
        //Mute fade in
        fadeInSource.volume = 0;
        fadeInSource.Play();

        //Loop from 0 to 1
        StartLerpValue(0, 1, fadeTime, val =>
        {
            //Adjust fade in volume based on the starting & lerp val
            fadeInSource.volume = startingVolIn * val;
            //Adjust out volume based on starting volume and lerp val
            fadeOutSource.volume = startingVolOut * (1 - val);
        }, onComplete: () =>
        {
            fadeOutSource.Stop();
            if (onComplete != null)
                onComplete.Invoke();
        });
    }

    /// <summary>
    /// Same fade-in as FadeInto without a fade-out. The source check skips updates once the source
    /// has been destroyed.
    /// </summary>
    public void FadeIn(AudioSource fadeInSource, Action onComplete = null)
    {
        //Get Starting fade in volume
        float startingVolIn = fadeInSource.volume;
        //Mute fade in
        fadeInSource.volume = 0;
        fadeInSource.Play();

        //Loop from 0 to 1
        StartLerpValue(0, 1, fadeTime, val =>
        {
            if (fadeInSource) //Might be destroyed before onComplete
                fadeInSource.volume = startingVolIn * val; //Adjust fade in volume based on the starting & lerp val
        }, onComplete: () =>
        {
            if (onComplete != null)
                onComplete.Invoke();
        });
    }

    /// <summary>
    /// A null scene controller changes nothing.
    /// </summary>
    public void CheckVolumeOverride(SceneSoundController sceneSound)
    {
        if (sceneSound != null)
            CheckVolumeOverride(sceneSound.musicOverride);
    }

    private void CheckVolumeOverride(SceneMusicOverride musicOverride)
    {
        //Override volume
        if (musicOverride.overrideVolume)
            AdjustMusicVolume(musicOverride.volume);
    }

    //Lerp current source volume
    public void AdjustMusicVolume(float vol)
    {
        AudioSource currentSource = musicAudioSourceA.isPlaying ? musicAudioSourceA : musicAudioSourceB;
        StartLerpValue(currentSource.volume, vol, fadeTime, val =>
        {
            currentSource.volume = val;
        }, null);
    }

    /// <summary>
    /// Uses the same choice of source as AdjustMusicVolume, and returns 0 only when that source
    /// reference is missing.
    /// </summary>
    public float GetMusicVolume()
    {
        AudioSource currentSource = musicAudioSourceA.isPlaying ? musicAudioSourceA : musicAudioSourceB;
        if (currentSource)
            return currentSource.volume;
        return 0;
    }

    /// <summary>
    /// The mixer group is read from music source A; Start and SetPreferredVolume reach the mixer
    /// through it.
    /// </summary>
    public AudioMixerGroup MusicMixer()
    {
        return musicAudioSourceA.outputAudioMixerGroup;
    }

    /// <summary>
    /// The mixer group is read from the constant sfx source, so the sfx volume goes through that
    /// source's mixer.
    /// </summary>
    public AudioMixerGroup SfxMixer()
    {
        return sfxSourceConstant.outputAudioMixerGroup;
    }

    public void PlayClick()
    {
        RandomizeSfx(clickSfx);
    }

    public void StopAllSounds()
    {
        if (sfxSourceConstant.isPlaying)
            sfxSourceConstant.Stop();

        if (musicAudioSourceA.isPlaying)
            musicAudioSourceA.Stop();

        if (musicAudioSourceB.isPlaying)
            musicAudioSourceB.Stop();
    }

    /// <summary>
    /// The constant sfx source is stopped, not paused, so ContinuePlayAllSounds never resumes an
    /// effect. A flag is cleared when its source was idle, so only sources this call paused are
    /// restarted.
    /// </summary>
    public void PauseAllSounds()
    {
        Debug.Log("Pausing Sounds");

        if (sfxSourceConstant.isPlaying)
            sfxSourceConstant.Stop();

        if (musicAudioSourceA.isPlaying)
        {
            mainAGotPaused = true;
            musicAudioSourceA.Pause();
        }
        else
        {
            mainAGotPaused = false;
        }

        if (musicAudioSourceB.isPlaying)
        {
            mainBGotPaused = true;
            musicAudioSourceB.Pause();
        }
        else
        {
            mainBGotPaused = false;
        }
    }

    public void ContinuePlayAllSounds()
    {
        Debug.Log("Continue Playing Sounds");

        if (mainAGotPaused)
            musicAudioSourceA.Play();

        if (mainBGotPaused)
            musicAudioSourceB.Play();
    }



    private void StartLerpValue(float from, float to, float duration, Action<float> onUpdate, Action onComplete)
    {
        StartCoroutine(LerpValue(from, to, duration, onUpdate, onComplete));
    }

    /// <summary>
    /// val moves from 0 to 1 in steps of deltaTime / duration. With a 1 s duration at 60 fps that
    /// takes about 60 frames. Mathf.Lerp clamps the last overshooting step, and the final
    /// onUpdate(to) lands exactly on the target. Scaled deltaTime is used, so a timeScale of 0
    /// holds the lerp in place.
    /// </summary>
    private IEnumerator LerpValue(float from, float to, float duration, Action<float> onUpdate, Action onComplete)
    {
        float val = 0;
        while (val < 1)
        {
            val += Time.deltaTime / duration;
            if (onUpdate != null)
                onUpdate(Mathf.Lerp(from, to, val));
            yield return null;
        }
        if (onUpdate != null)
            onUpdate(to);

        //On finish
        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Copies the current mixer values into PlayerPrefs; Start reads them back on the next launch.
    /// </summary>
    public void SetPreferredVolume()
    {
        //Get Volume
        float musicVolValue;
        MusicMixer().audioMixer.GetFloat("musicVol", out musicVolValue);
        float sfxVolValue;
        SfxMixer().audioMixer.GetFloat("sfxVol", out sfxVolValue);

        //Store Volume
        PlayerPrefs.SetFloat(musicVol, musicVolValue);
        PlayerPrefs.SetFloat(sfxVol, sfxVolValue);
    }
}

/// <summary>
/// Clip settings set in the inspector. audioTag is overwritten by PlayMusic with the key it is
/// played under.
/// </summary>
[System.Serializable]
public class AudioClipHolder
{
    public AudioClip audioClip;
    public float volume = 1;
    public bool playFromStop;

    public string audioTag;
}

/// <summary>
/// Per-scene music volume. It is applied only when overrideVolume is set.
/// </summary>
[System.Serializable]
public class SceneMusicOverride
{
    public bool overrideVolume;
    public float volume = 1;
}
