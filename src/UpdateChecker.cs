/*
 * Decides whether an update check is due, asks a remote script service for the latest version of a
 * product, and compares that version with the installed one. Automatic checks can be skipped by
 * suppression, by UpdateInterval.Never or by an interval that has not yet elapsed. A failed post
 * also yields NotChecked with both outputs null. A service error, a missing or malformed field, or
 * a version older than the installed one throws UpdateException. Versions are compared by packing
 * their four parts into one unsigned number with ToVersionNumber, and the class keeps no state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ComponentOwl.Core.Services.Update;

internal sealed class UpdateChecker
{
    private const string ProductKey = "product";
    private const string VersionKey = "version";
    private const string DownloadUrlKey = "download_url";
    private const int MaxVersionPart = 0xff;
    private const long VersionPartBase = 0x100L;
    /// <summary>
    /// BaseDate is the lower bound for now and lastCheck. It is a local-time midnight converted to
    /// UTC, so its exact instant depends on the machine's time zone.
    /// </summary>
    public static readonly DateTime BaseDate = new DateTime(2009, 1, 1).ToUniversalTime();
    public static UpdateCheckResult CheckForUpdate(ServiceConfig config, DateTime now, DateTime lastCheck, UpdateInterval interval, string productCode, Version currentVersion, bool suppressAutomatic, bool isAutomatic, out Version latestVersion, out string downloadUrl)
    {
        // Both timestamps must be UTC and not earlier than BaseDate. Each part of currentVersion
        // is checked against 0 to MaxVersionPart, which keeps the result of ToVersionNumber within
        // 32 bits.
        global::Guard.NotNull(config, Strings.a(0x9244));
        global::Guard.AreEqual(now.Kind, DateTimeKind.Utc, Strings.a(0x987F), Strings.a(0x986A));
        global::Guard.IsTrue(now.Ticks >= BaseDate.Ticks, Strings.a(0x9815));
        global::Guard.AreEqual(lastCheck.Kind, DateTimeKind.Utc, Strings.a(0x982A), Strings.a(0x986A));
        global::Guard.IsTrue(lastCheck.Ticks >= BaseDate.Ticks, Strings.a(0x98C9));
        global::Guard.IsTrue(License.IsValidProductCode(productCode), Strings.a(0x904C));
        global::Guard.NotNull(currentVersion, Strings.a(0x9896));
        global::Guard.InRange(currentVersion.Major, 0, MaxVersionPart, Strings.a(0x9881));
        global::Guard.InRange(currentVersion.Minor, 0, MaxVersionPart, Strings.a(0x98AE));
        global::Guard.InRange(currentVersion.Build, 0, MaxVersionPart, Strings.a(0x9957));
        global::Guard.InRange(currentVersion.Revision, 0, MaxVersionPart, Strings.a(0x997C));
        // A suppressed automatic check is skipped before the interval is looked at. Every skip
        // path sets both out parameters to null, because C# requires them to be assigned on each
        // return.
        if (suppressAutomatic && isAutomatic)
        {
            latestVersion = null;
            downloadUrl = null;
            return UpdateCheckResult.NotChecked;
        }
        // UpdateInterval.Never stops automatic checks entirely. A manual check still reaches the
        // service.
        if (interval == UpdateInterval.Never && isAutomatic)
        {
            latestVersion = null;
            downloadUrl = null;
            return UpdateCheckResult.NotChecked;
        }
        // If lastCheck lies after now, elapsed is negative, so none of the day-count branches
        // below passes and an automatic check is skipped.
        TimeSpan elapsed = now.Subtract(lastCheck);
        // Automatic checks run only once the chosen period is strictly exceeded. For example, with
        // UpdateInterval.Weekly, 7.0 days elapsed is skipped and 7.1 days is checked. UpdateInterval.Always
        // checks every time, and manual checks ignore the interval. An interval value matching
        // none of these branches skips an automatic check.
        if (isAutomatic && interval != UpdateInterval.Always && !(
            (interval == UpdateInterval.Daily && elapsed.TotalDays > 1) ||
            (interval == UpdateInterval.Weekly && elapsed.TotalDays > 7) ||
            (interval == UpdateInterval.Monthly && elapsed.TotalDays > 30) ||
            (interval == UpdateInterval.Yearly && elapsed.TotalDays > 365)
            ))
        {
            latestVersion = null;
            downloadUrl = null;
            return UpdateCheckResult.NotChecked;
        }
        // The request carries a single entry, the product code, which
        // ScriptMessages.BuildRequestXml serialises and which is posted to the URL that config
        // builds.
        Dictionary<string, string> request = new Dictionary<string, string>(1);
        request.Add(Strings.a(0x90B0), productCode);
        string response;
        // A failed post returns NotChecked instead of throwing, so the caller sees it the same way
        // as a skipped check.
        if (!ScriptClient.Post(config.ClientKey, config.BuildUrl(Strings.a(0x9966)), ScriptMessages.BuildRequestXml(request), config.Credentials, null, out response))
        {
            latestVersion = null;
            downloadUrl = null;
            return UpdateCheckResult.NotChecked;
        }
        int errorCode;
        string errorMessage;
        Dictionary<string, string> values;
        ScriptMessages.ParseResponse(response, out errorCode, out errorMessage, out values);
        // ParseResponse throws for the defined error codes only; any other code but zero is the
        // service's own error, not version data.
        if (errorCode != 0)
        {
            throw new UpdateException(string.Format(Strings.a(0x9B8E), errorCode, errorMessage));
        }
        // The version and download URL entries must both be present before either is read. A
        // missing one throws UpdateException naming that key.
        if (!values.ContainsKey(Strings.a(0x9262)))
        {
            throw new UpdateException(string.Format(Strings.a(0x9915), Strings.a(0x9262)));
        }
        if (!values.ContainsKey(Strings.a(0x9927)))
        {
            throw new UpdateException(string.Format(Strings.a(0x9915), Strings.a(0x9927)));
        }
        string versionText = values[Strings.a(0x9262)];
        // ArgumentException, FormatException and OverflowException raised in this block are
        // rethrown as UpdateException, with the original kept as the inner exception.
        try
        {
            if (string.IsNullOrEmpty(versionText))
            {
                throw new ArgumentException(string.Format(Strings.a(0x99DA), Strings.a(0x9262)));
            }
            string[] parts = versionText.Split('.');
            if (parts.Length != 4)
            {
                throw new ArgumentException(string.Format(Strings.a(0x99F4), parts.Length));
            }
            int major;
            if (!int.TryParse(parts[0], out major) || major < 0 || major > MaxVersionPart)
            {
                throw new FormatException(string.Format(Strings.a(0x99BD), parts[0]));
            }
            int minor;
            if (!int.TryParse(parts[1], out minor) || minor < 0 || minor > MaxVersionPart)
            {
                throw new FormatException(string.Format(Strings.a(0xA64A), parts[1]));
            }
            int build;
            if (!int.TryParse(parts[2], out build) || build < 0 || build > MaxVersionPart)
            {
                throw new FormatException(string.Format(Strings.a(0xA613), parts[2]));
            }
            int revision;
            if (!int.TryParse(parts[3], out revision) || revision < 0 || revision > MaxVersionPart)
            {
                throw new FormatException(string.Format(Strings.a(0xA620), parts[3]));
            }
            latestVersion = new Version(major, minor, build, revision);
        }
        catch (ArgumentException argumentException)
        {
            throw new UpdateException(argumentException.Message, argumentException);
        }
        catch (FormatException formatException)
        {
            throw new UpdateException(formatException.Message, formatException);
        }
        catch (OverflowException overflowException)
        {
            throw new UpdateException(overflowException.Message, overflowException);
        }
        uint currentNumber = ToVersionNumber(currentVersion);
        uint latestNumber = ToVersionNumber(latestVersion);
        // A service version lower than the installed one is an error and throws, rather than being
        // reported as up to date.
        if (latestNumber < currentNumber)
        {
            throw new UpdateException(Strings.a(0xA6F2));
        }
        // downloadUrl is set for both UpdateAvailable and UpToDate results.
        downloadUrl = values[Strings.a(0x9927)];
        if (latestNumber > currentNumber)
        {
            return UpdateCheckResult.UpdateAvailable;
        }
        return UpdateCheckResult.UpToDate;
    }
    private static uint ToVersionNumber(Version version)
    {
        return (uint)((version.Major * VersionPartBase * VersionPartBase * VersionPartBase) + (version.Minor * VersionPartBase * VersionPartBase) + (version.Build * VersionPartBase) + version.Revision);
    }
}
