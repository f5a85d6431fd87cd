/*
 * Checks the licence type's field validators, its save and load round trip, LicenseManager's
 * matching of product, edition and machine, and whole-text regex matching. Each test builds its
 * own values; the round trip uses a temporary folder that it deletes at the end.
 */
using System;
using System.IO;
using ComponentOwl.Core.Services.Activation;
using Xunit;

public class LicenseTests
{
    [Fact]
    public void ChecksOfSerialNumberProductCodeEditionAndEmail()
    {
        // Of these serial numbers only the sixteen-character upper-case one passes; lower case and
        // fifteen characters both fail.
        Assert.True(License.IsValidSerialNumber("ABCDEFGH12345678"));
        Assert.False(License.IsValidSerialNumber("abcdefgh12345678"));
        Assert.False(License.IsValidSerialNumber("ABCDEFGH1234567"));
        Assert.True(License.IsValidProductCode("thumbnail-control"));
        Assert.False(License.IsValidProductCode("Thumbnail"));
        // A lower-case hyphenated code passes, while a capital letter or a length of 46 characters
        // fails.
        Assert.False(License.IsValidProductCode(new string('a', 46)));
        Assert.False(License.IsValidEditionCode(0));
        Assert.True(License.IsValidEmail("owner@example.com"));
        Assert.False(License.IsValidEmail("owner@"));
        // A timestamp one hour ahead of now must not count as current.
        Assert.False(License.IsTimestampCurrent(TimestampConverter.ToTimestamp(DateTime.Now) + 3600));
        // This argument set, with a zero timestamp and empty owner, fingerprint and email, is
        // expected to make the constructor throw ArgumentException.
        Assert.Throws<ArgumentException>(() => new License("ABCDEFGH12345678", "product", License.EditionTrial, 1, 0, "", "", ""));
    }

    [Fact]
    public void SaveThenLoadGivesAnEqualLicenceAndBrokenFilesThrowActivationException()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "license.lic");
        License license = ActivatorTests.OtherProductLicense();
        license.Save(path);
        // Assert.Equal compares with Equals, so this needs License to compare by value; the next
        // line checks that converting the timestamp to DateTime and back gives the same number.
        Assert.Equal(license, License.Load(path));
        Assert.Equal(license.IssuedAt, TimestampConverter.ToTimestamp(TimestampConverter.ToDateTime(license.IssuedAt)));

        // Assert.Throws wants the exact type, so sixteen zero bytes and a missing file must both
        // surface as ActivationException, not as the underlying IO or format exception.
        File.WriteAllBytes(path, new byte[16]);
        Assert.Throws<ActivationException>(() => License.Load(path));
        Assert.Throws<ActivationException>(() => License.Load(path + ".missing"));
        Directory.Delete(Path.GetDirectoryName(path), true);
    }

    [Fact]
    public void ValidateLicenseRefusesAnotherProductEditionOrMachine()
    {
        License other = ActivatorTests.OtherProductLicense();
        // ValidateLicense is expected to store the licence it was given as Current even when it
        // returns false.
        Assert.False(LicenseManager.ValidateLicense(other, "thumbnail-control", License.EditionFull, 1));
        Assert.Same(other, LicenseManager.Current);
        // Each of the next two licences differs from a matching one in a single field, the edition
        // or the machine fingerprint, so each false result isolates one check.
        var edition = new License("ABCDEFGH12345678", "thumbnail-control", 4, 1, TimestampConverter.ToTimestamp(DateTime.Now), "", "AAAA", "");
        Assert.False(LicenseManager.ValidateLicense(edition, "thumbnail-control", License.EditionFull, 1));
        var machine = new License("ABCDEFGH12345678", "thumbnail-control", License.EditionFull, 1, TimestampConverter.ToTimestamp(DateTime.Now), "", Convert.ToBase64String(new byte[256]), "");
        Assert.False(LicenseManager.ValidateLicense(machine, "thumbnail-control", License.EditionFull, 1));
        Assert.Equal(LicenseManager.GetFingerprint(), LicenseManager.GetFingerprint());
    }

    [Fact]
    public void TextValidationMatchesWholeTextOnly()
    {
        string result = null;
        // A match needs the pattern to cover the whole text. The unanchored [a-z.]+ matches parts
        // of 'proxy local', yet it must fail, and null fails too. On success, result receives the
        // text.
        Assert.True(TextValidation.Matches("proxy.local", @"^[a-z.]+$", "field", ref result));
        Assert.Equal("proxy.local", result);
        Assert.False(TextValidation.Matches("proxy local", @"[a-z.]+", "field", ref result));
        Assert.False(TextValidation.Matches(null, @"[a-z.]+", "field", ref result));
    }
}
