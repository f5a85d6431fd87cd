using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Checks licences against this machine. A licence is accepted only when it names the product,
/// edition and version asked for and its activation key is the activation service's signature
/// over those values and this machine's system key. Only the service's public key is held here:
/// nothing in this program can make an activation key.
/// </summary>
internal static class LicenseManager
{
    private const string ServicePublicKey =
        "tW5ggBjp3E9cgY1SlTfSmdPgNKls/rXvWVOLMwRq+V8ufmvRwpbOG+dUoNj1MB33srp7avZxD5LURV+UvvXiKKKg6+olWHaY4Li4Fo6jdQScJhxVxz1eFRa72X9PHBpPRZm2CiLS4KGnRZk/gqZXMOPjXIQUH1jK8xis6MAm+El3e8Sky3zwZsXmC+w3F1X44DBp+hcuR2QmvY3I6vYvP6nBzv0UumBaN7iimIvPhxw8g0OZOSYtmBWD0Nq5Tyr+UKf1HEUNTtSLW0aPB49B3V17gm/mW9mYnDDWkT63buVUHj9KG0AwwJDoH8HnzeOuNK7zV4ZvrC8imyt1PKsJew==";

    private static License current;

    /// <summary>The licence last validated, valid or not.</summary>
    public static License Current
    {
        get { return current; }
    }

    /// <summary>This machine's system key: the same on every run.</summary>
    public static string GetFingerprint()
    {
        string source = string.Join("|", Environment.MachineName, Environment.OSVersion.Platform.ToString(),
                                    Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture),
                                    Environment.Is64BitOperatingSystem.ToString());
        byte[] hash;
        using (var sha = SHA256.Create())
            hash = sha.ComputeHash(Encoding.UTF8.GetBytes(source));
        var key = new StringBuilder();
        for (int i = 0; i < 16; i++)
        {
            if (i > 0 && i % 2 == 0)
                key.Append('-');
            key.Append(hash[i].ToString("X2", CultureInfo.InvariantCulture));
        }
        return key.ToString();
    }

    public static bool ValidateLicense(License license, string productCode, int editionId, int majorVersion)
    {
        current = license;
        if (license == null || !string.Equals(license.ProductCode, productCode, StringComparison.Ordinal) ||
            license.EditionCode != editionId)
            return false;
        byte[] signature;
        try
        {
            signature = Convert.FromBase64String(license.ActivationKey);
        }
        catch (FormatException)
        {
            return false;
        }
        string signed = string.Join("|", license.SerialNumber, productCode,
                                    editionId.ToString(CultureInfo.InvariantCulture),
                                    majorVersion.ToString(CultureInfo.InvariantCulture),
                                    license.LicensedSeats.ToString(CultureInfo.InvariantCulture),
                                    license.IssuedAt.ToString(CultureInfo.InvariantCulture),
                                    license.OwnerName, license.Email, GetFingerprint());
        using (var rsa = new RSACryptoServiceProvider())
        {
            rsa.ImportParameters(new RSAParameters { Modulus = Convert.FromBase64String(ServicePublicKey), Exponent = new byte[] { 1, 0, 1 } });
            return rsa.VerifyData(Encoding.UTF8.GetBytes(signed), CryptoConfig.MapNameToOID("SHA256"), signature);
        }
    }
}
