using System;
using System.ComponentModel;
using RenneVo.Tools;

/// <summary>
/// A Description looked up in the current language each time it is read, so
/// EnumsHelper.ToDescription shows the localised text.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LocalisedDescriptionAttribute : DescriptionAttribute
{
    private readonly string key;

    public LocalisedDescriptionAttribute(string key)
    {
        this.key = key;
    }

    public override string Description
    {
        get { return LanguageManager.Get(key); }
    }
}
