namespace RenneVo.Tools
{
	/// <summary>
	/// Case change applied to a localised text (LanguageManager.ApplyModifier).
	/// </summary>
	public enum ModifierType
	{
		None,
		LowerCase,
		UpperCase,
		Title,
		FirstCapital
	}
}
