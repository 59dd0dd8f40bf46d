namespace RenneVo.Tools
{
	/// <summary>
	/// Raised through LanguageManager.onLanguageChanged once a language has been set.
	/// </summary>
	public delegate void LanguageChanger();
}
