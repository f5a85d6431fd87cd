using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>Unix time stamps: seconds since 1970-01-01 UTC.</summary>
internal static class TimestampConverter
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>Seconds since 1970-01-01 UTC.</summary>
    public static long ToTimestamp(DateTime time)
    {
        return (long)(time.ToUniversalTime() - Epoch).TotalSeconds;
    }

    /// <summary>Turns a time stamp written by ToTimestamp back into local time.</summary>
    public static DateTime ToDateTime(long seconds)
    {
        return Epoch.AddSeconds(seconds).ToLocalTime();
    }
}

/// <summary>Shared patterns.</summary>
internal static class Patterns
{
    /// <summary>
    /// The e-mail pattern; an empty address is allowed. It also salts the licence file key.
    /// </summary>
    public static readonly string Email = @"^$|^[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}$";
}

/// <summary>Key material of the licence file.</summary>
internal static class KeyMaterial
{
    /// <summary>Derives 24 key bytes from a seed and a salt.</summary>
    public static byte[] DeriveKey(string seed, string salt)
    {
        using (var derive = new Rfc2898DeriveBytes(seed, Encoding.UTF8.GetBytes(salt), 1000))
            return derive.GetBytes(24);
    }

    /// <summary>The 8-byte initialisation vector for a seed.</summary>
    public static byte[] DeriveIv(string seed)
    {
        using (var sha = SHA256.Create())
        {
            byte[] iv = new byte[8];
            Array.Copy(sha.ComputeHash(Encoding.UTF8.GetBytes(seed)), iv, 8);
            return iv;
        }
    }
}
