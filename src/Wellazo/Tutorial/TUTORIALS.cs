namespace Wellazo.Tutorial {
    /// <summary>
    /// One member per tutorial; TutorialMasterController keeps a completion flag for each.
    /// </summary>
    public enum TUTORIALS {
    }
}
