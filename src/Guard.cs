using System;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Argument checks shared by the licensing core. Each throws an ArgumentException (or one of its
/// subclasses) naming the argument.
/// </summary>
internal static class Guard
{
    /// <summary>Throws when the condition does not hold.</summary>
    public static void IsTrue(bool condition, string name)
    {
        if (!condition)
            throw new ArgumentException(name, name);
    }

    /// <summary>Throws when the value is null.</summary>
    public static void NotNull(object value, string name)
    {
        if (value == null)
            throw new ArgumentNullException(name);
    }

    /// <summary>Throws when the text is null or empty.</summary>
    public static void NotNullOrEmpty(string text, string name)
    {
        NotNull(text, name);
        if (text.Length == 0)
            throw new ArgumentException(name, name);
    }

    /// <summary>Throws when the value differs from the expected one.</summary>
    public static void AreEqual<T>(T actual, T expected, string name, string message)
    {
        if (!Equals(actual, expected))
            throw new ArgumentException(message, name);
    }

    /// <summary>Throws when the value equals the forbidden one.</summary>
    public static void AreNotEqual<T>(T value, T forbidden, string name, string message)
    {
        if (Equals(value, forbidden))
            throw new ArgumentException(message, name);
    }

    /// <summary>Throws when the value lies outside min..max.</summary>
    public static void InRange(int value, int min, int max, string name)
    {
        if (value < min || value > max)
            throw new ArgumentOutOfRangeException(name, value, name);
    }

    /// <summary>Checks a path to read from: not empty and well formed.</summary>
    public static void IsReadablePath(string path, string name)
    {
        NotNullOrEmpty(path, name);
        if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            throw new ArgumentException(name, name);
    }

    /// <summary>Checks a path to write to: as IsReadablePath, and naming a file rather than a folder.</summary>
    public static void IsWritablePath(string path, string name)
    {
        IsReadablePath(path, name);
        if (Path.GetFileName(path).Length == 0)
            throw new ArgumentException(name, name);
    }

    /// <summary>Throws when the text is not an e-mail address.</summary>
    public static void IsEmail(string email, string name)
    {
        string parsed = null;
        if (!TextValidation.Matches(email, Patterns.Email, name, ref parsed))
            throw new ArgumentException(name, name);
    }

    /// <summary>Throws when the key can't be used as an element name of a request.</summary>
    public static void IsElementName(string key, string name)
    {
        NotNullOrEmpty(key, name);
        try
        {
            System.Xml.XmlConvert.VerifyName(key);
        }
        catch (System.Xml.XmlException ex)
        {
            throw new ArgumentException(name, name, ex);
        }
    }
}

/// <summary>Whole-text pattern checks.</summary>
internal static class TextValidation
{
    /// <summary>
    /// True when the whole value matches the pattern; parsed then holds the matched text.
    /// </summary>
    public static bool Matches(string value, string pattern, string name, ref string parsed)
    {
        Guard.NotNullOrEmpty(pattern, name);
        if (value == null)
            return false;
        Match match = Regex.Match(value, pattern);
        if (!match.Success || match.Length != value.Length)
            return false;
        parsed = match.Value;
        return true;
    }
}
