using System;
using System.Collections.Generic;

/// <summary>
/// Other texts that EnumsHelper.TryParse accepts for an enum member, such as a server code.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ParseableAttribute : Attribute
{
    public IEnumerable<string> Parseable { get; private set; }

    public ParseableAttribute(params string[] parseable)
    {
        Parseable = parseable;
    }
}
