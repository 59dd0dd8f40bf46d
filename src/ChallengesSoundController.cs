/*
 * Plays the challenge scene's start and result sound effects through MasterSoundController.
 */
using UnityEngine;

public class ChallengesSoundController : SceneSoundController
{
    [SerializeField]
    private AudioClipHolder winSfx;
    [SerializeField]
    private AudioClipHolder drawSfx;
    [SerializeField]
    private AudioClipHolder lossSfx;

    [SerializeField]
    private AudioClipHolder startChallengeSfx;

    public void PlayWin()
    {
        MasterSoundController.instance.PlaySfx(winSfx);
    }

    public void PlayLoss()
    {
        MasterSoundController.instance.PlaySfx(lossSfx);
    }

    public void PlayDraw()
    {
        MasterSoundController.instance.PlaySfx(drawSfx);
    }

    /// <summary>
    /// Only the sign of result counts: 0 is a draw, -2 a loss, 3 a win.
    /// </summary>
    public void PlayResultSound(int result)
    {
        if (result == 0)
            PlayDraw();
        else if (result < 0)
            PlayLoss();
        else if (result > 0)
            PlayWin();
    }

    public void PlayerStartChallenge()
    {
        MasterSoundController.instance.PlaySfx(startChallengeSfx);
    }
}
