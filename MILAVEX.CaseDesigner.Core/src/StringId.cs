/*
 * Wraps a string as an identifier with value equality and implicit conversions to and from string.
 */
using System;
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Core;

public class StringId : IEquatable<StringId>
{
    private readonly string _value;

    private StringId(string stringId)
    {
        _value = stringId;
    }

    public static StringId Create(string stringId) => new(stringId);

    /// <summary>
    /// Stores the result of SeparateCamelCaseWords, so equality compares that transformed text
    /// rather than the input.
    /// </summary>
    public static StringId CreateForDisplay(string stringId) => new(CaseDesigner.Common.StringExtensions.SeparateCamelCaseWords(stringId));

    public override string ToString() => _value;

    public static implicit operator string(StringId stringIdValue) => stringIdValue.ToString();
    public static implicit operator StringId(string stringValue) => Create(stringValue);
    public static bool operator !=(StringId? left, StringId? right) => !(left == right);
    /// <summary>
    /// Two nulls compare equal and null never equals an instance; otherwise the strings are
    /// compared ordinally and case-sensitively.
    /// </summary>
    public static bool operator ==(StringId? left, StringId? right) => EqualityComparer<StringId>.Default.Equals(left, right);
    public bool Equals(StringId? other) => other is not null && _value == other._value;

    public override int GetHashCode() => HashCode.Combine(_value);
    public override bool Equals(object? obj) => Equals(obj as StringId);
}
