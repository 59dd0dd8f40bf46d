/*
 * Backs the settings screen: two sliders drive the mixer volumes, mute buttons move those sliders,
 * and a pair of orientation toggles appears only on mobile. Slider positions from 0 to 1 map
 * linearly to -60 to 10 dB, and the minimum position sends -80 dB instead. OnEnable runs the
 * inverse mapping, so the sliders match the mixers each time the screen opens. The settingUp flag
 * lets code set an orientation toggle without that change being sent back as a user request.
 */
using System.Collections;
using System.Collections.Generic;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : SceneController
{
    [SerializeField]
    private Slider musicSlider;
    [SerializeField]
    private Slider sfxSlider;
    [SerializeField]
    private Image musicMuteImg;
    [SerializeField]
    private Image sfxMuteImg;
    [SerializeField]
    private GameObject orientationTitle;
    [SerializeField]
    private GameObject orientationSlider;
    [SerializeField]
    private Toggle portraitTgl;
    [SerializeField]
    private Toggle landscapeTgl;
    [SerializeField]
    private Sprite muteSprite;
    [SerializeField]
    private Sprite unmuteSprite;

    private bool settingUp = false;
    private bool sfxMuted = false;
    private bool musicMuted = false;

    public void Initialise()
    {
        SetOrientationOption();
    }

    void OnEnable()
    {
        float vol = 0;
        MasterSoundController.instance.MusicMixer().audioMixer.GetFloat("musicVol", out vol);
        // Inverse of the slider mapping: 0 dB gives (0 + 60) / 70 = 6/7, and the -80 dB mute value
        // gives a negative result that clamps to 0, so a muted mixer shows as muted.
        vol = Mathf.Clamp01((vol + 60f) / 70f);
        musicSlider.value = vol;
        musicMuted = vol <= musicSlider.minValue;
        musicMuteImg.sprite = musicMuted ? muteSprite : unmuteSprite;

        MasterSoundController.instance.SfxMixer().audioMixer.GetFloat("sfxVol", out vol);
        vol = Mathf.Clamp01((vol + 60f) / 70f);
        sfxSlider.value = vol;
        sfxMuted = vol <= sfxSlider.minValue;
        sfxMuteImg.sprite = sfxMuted ? muteSprite : unmuteSprite;
    }

    public void SetMusicVol(float val)
    {
        musicMuted = val <= musicSlider.minValue;
        // For example, val = 0.5 gives 70 * 0.5 - 60 = -25 dB; at the slider minimum, -80 is used
        // instead of -60.
        float volume = musicMuted ? -80 : 70f * val - 60f;
        MasterSoundController.instance.MusicMixer().audioMixer.SetFloat("musicVol", volume);
        musicMuteImg.sprite = musicMuted ? muteSprite : unmuteSprite;
        SetPreferredVolume();
    }


    public void SetSfxVol(float val)
    {
        sfxMuted = val <= sfxSlider.minValue;
        float volume = sfxMuted ? -80 : 70f * val - 60f;
        MasterSoundController.instance.SfxMixer().audioMixer.SetFloat("sfxVol", volume);
        sfxMuteImg.sprite = sfxMuted ? muteSprite : unmuteSprite;
        SetPreferredVolume();
    }

    public void SetPreferredVolume()
    {
        MasterSoundController.instance.SetPreferredVolume();
    }

    public void MuteMusic()
    {
        if (musicMuted)
        {
            // Only moves the slider, and 6/7 maps to 0 dB; the mute flag and mixer change only
            // when SetMusicVol receives the new value.
            musicSlider.value = 6f / 7;
        }
        else
        {
            musicSlider.value = 0f;
        }
    }

    public void MuteSfx()
    {
        if (sfxMuted)
        {
            sfxSlider.value = 6f / 7;
        }
        else
        {
            sfxSlider.value = 0f;
        }
    }

    private void SetOrientationOption()
    {
        if (Application.isMobilePlatform)
        {
            bool landscape = OrientationManager.IsLandscape();
            // Turns on only the toggle for the current orientation, and only if it is off, and
            // marks settingUp so the resulting ToggleClicked call is ignored.
            if (landscape && !landscapeTgl.isOn)
            {
                settingUp = true;
                landscapeTgl.isOn = landscape;
            }

            if (!landscape && !portraitTgl.isOn)
            {
                settingUp = true;
                portraitTgl.isOn = !landscape;
            }

            orientationSlider.SetActive(true);
            orientationTitle.SetActive(true);
        }
        else
        {
            settingUp = false;
            orientationSlider.SetActive(false);
            orientationTitle.SetActive(false);
        }
    }

    public void ToggleClicked(bool val)
    {
        if (val)
        {
            // Uses up the flag set by a code-driven change instead of requesting an orientation
            // change.
            if (settingUp)
            {
                settingUp = false;
            }
            else
            {
                GameManager.instance.GetComponent<OrientationManager>().SetOrientation(landscapeTgl.isOn, (flipped) =>
                {
                    // When the orientation did not change, the toggles are put back, with
                    // settingUp set so that reverting them does not send a new request.
                    if (flipped == false)
                    {
                        settingUp = true;
                        var isLandscape = landscapeTgl.isOn;
                        landscapeTgl.isOn = !isLandscape;
                        portraitTgl.isOn = isLandscape;
                    }
                });
            }
        }
    }

    public void RestartTutorial()
    {
        GameManager.ShowMessage(LanguageManager.Get("restart_tutorial", ModifierType.FirstCapital), LanguageManager.Get("warning_restart_tut"), LanguageManager.Get("restart"),
            LanguageManager.Get("cancel"), string.Empty, (obj) =>
            {
                TutorialManager.instance.RestartTutorials();
                StartCoroutine(DeleyadShowMessage());
            });
    }

    public IEnumerator DeleyadShowMessage()
    {
        // Shows the follow-up message one end-of-frame later, after the confirmation dialog's
        // callback has returned.
        yield return new WaitForEndOfFrame();
        GameManager.ShowMessage(LanguageManager.Get("tutorial_restarted"), LanguageManager.Get("notif_tutorial_started"), 
            LanguageManager.Get("ok"));
    }

    public void OpenAboutUs()
    {
        NavigationManager.LoadScene(SolmebexScenes.About);
    }

    void Start()
    {
    }
}
