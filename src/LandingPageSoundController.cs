/*
 * Scene sound controller that adds nothing to the base behaviour.
 */
using UnityEngine;

public class LandingPageSoundController : SceneSoundController
{
}
