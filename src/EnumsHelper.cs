/*
 * Enum utilities: display text from DescriptionAttribute, member counts, and a lenient parse that
 * returns null instead of throwing. TryParse first tries the enum's own names and numbers, then
 * falls back to aliases declared with ParseableAttribute, which ParseEnumImpl collects once per
 * enum type.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;
using RenneVo.Tools;

public static class EnumsHelper
{
    /// <summary>
    /// Generates a Description for each Enum Value, which is handed to a Component in the inspector i.e Dropdown, List, grid
    /// </summary>
    public static string ToDescription(this Enum value, ModifierType modifierType = ModifierType.None)
    {
        // Looks up the field named after the value and takes its first DescriptionAttribute; with
        // none, the member name is used before the modifier is applied.
        DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
        return LanguageManager.ApplyModifier(attributes.Length > 0 ? attributes[0].Description : value.ToString(), modifierType);
    }


    public static int typeCount(this Enum value)
    {
        return Enum.GetNames(value.GetType()).Length;
    }

    public static int Count<T>() where T : struct, IConvertible {
        if(typeof(T).IsEnum) {
            return Enum.GetNames(typeof(T)).Length;
        }else {
            throw new ArgumentException("T must be an enumerated type");
        }
    }

    public static T? TryParse<T>(string str) where T : struct, IConvertible
    {
        if(!typeof(T).IsEnum) {
            throw new ArgumentException("T must be an enumerated type");
        }

        try
        {
            // Enum.Parse is case-sensitive here; a null str throws and is caught, and the alias
            // lookup with a null key throws too, so null input yields null.
            T val = (T)Enum.Parse(typeof(T), str);
            // Enum.Parse also takes any number; one that names no member goes on to the aliases.
            if (!Enum.IsDefined(typeof(T), val)) throw new ArgumentException(str);
            return val;
        }
        catch (Exception)
        {
            try
            {
                // Alias fallback: a missing key throws KeyNotFoundException, which is caught
                // below, so an unknown string returns null.
                return ParseEnumImpl<T>.Values[str];
            }
            catch
            {
                return null;
            }
        }
    }

    static class ParseEnumImpl<TEnum> where TEnum : struct
    {
        public static readonly Dictionary<string, TEnum> Values = new Dictionary<string, TEnum>();
        static ParseEnumImpl()
        {
            var paired = from x in typeof(TEnum).GetFields()
                         select new
                         {
                             FieldInfo = x,
                             Attributes = x.GetCustomAttributes(typeof(ParseableAttribute), false)
                                           .Cast<ParseableAttribute>()
                         };
            var tagged = from x in paired
                         from y in x.Attributes.SelectMany(y => y.Parseable)
                         select new { x.FieldInfo, Name = y };
            // Replaces the empty dictionary from the field initializer; a repeated alias makes
            // ToDictionary throw, the type initializer then fails, and every alias lookup for that
            // enum returns null.
            Values = tagged.ToDictionary(x => x.Name, x => (TEnum)x.FieldInfo.GetValue(null));
        }
    }

}
