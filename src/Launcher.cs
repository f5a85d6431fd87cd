/*
 * Describes the product being activated and carries out activation. Activate builds a request from
 * the key, the product code, the full edition, the major version and this machine's system key. It
 * posts the request to the configured service, parses the reply into a License and saves it at the
 * licence path. Each read of Activation and SelectedServer builds a new object from the current
 * settings, so a changed setting takes effect on the next call. Any failure returns false with a
 * reason in error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using ComponentOwl.Activator.Properties;
using ComponentOwl.Core.Services;
using ComponentOwl.Activator;
using ComponentOwl.Core.Services.Activation;

/// <summary>What the activation dialog activates, and where it sends the request.</summary>
internal static class Launcher
{
    /// <summary>
    /// Passed to ServiceConfig as its client key.
    /// </summary>
    private const string ClientKey = "activator";
    /// <summary>
    /// Element names shared by the request and the reply. The reply must hold every name the
    /// License constructor reads, or a KeyNotFoundException ends activation.
    /// </summary>
    private const string SerialNumberKey = "serial_number";
    private const string ProductKey = "product";
    private const string EditionKey = "edition";
    private const string VersionKey = "version";
    private const string SystemKeyKey = "system_key";
    private const string SeatsKey = "seats";
    private const string TimestampKey = "timestamp";
    private const string NameKey = "name";
    private const string EmailKey = "email";
    private const string ActivationKeyKey = "activation_key";

    /// <summary>
    /// Each id key matches the id given to its record.
    /// </summary>
    private static readonly Dictionary<int, ComponentRecord> editionsById = new Dictionary<int, ComponentRecord>
    {
        { License.EditionTrial, new ComponentRecord(License.EditionTrial, "Trial edition") },
        { License.EditionFree, new ComponentRecord(License.EditionFree, "Free edition") },
        { License.EditionFull, new ComponentRecord(License.EditionFull, "Full edition") },
    };

    public static ProductActivation Activation
    {
        // The licence path comes from Settings, so an empty setting resolves to license.lic under
        // the local application data folder.
        get { return new ProductActivation("Thumbnail Control", Settings.Default.LicensePath, "thumbnail-control", 1); }
    }

    /// <summary>Edition id to edition.</summary>
    public static Dictionary<int, ComponentRecord> EditionsById
    {
        get { return editionsById; }
    }

    /// <summary>The edition preselected in the dialog.</summary>
    public static int DefaultEditionId
    {
        get { return License.EditionFull; }
    }

    /// <summary>The activation service.</summary>
    public static ServiceConfig SelectedServer
    {
        get
        {
            string url = Settings.Default.ActivationServiceUrl;
            return new ServiceConfig(url, ClientKey, string.Empty, string.Empty, url);
        }
    }

    /// <summary>
    /// Sends the key and this machine's system key to the activation service. On success the
    /// licence it returns is saved to the licence path.
    /// </summary>
    public static bool Activate(IWebProxy proxy, string key, out string error)
    {
        ProductActivation activation = Activation;
        ServiceConfig server = SelectedServer;
        var request = new Dictionary<string, string>
        {
            { SerialNumberKey, key },
            { ProductKey, activation.ProductCode },
            { EditionKey, License.EditionFull.ToString(CultureInfo.InvariantCulture) },
            { VersionKey, activation.MajorVersion.ToString(CultureInfo.InvariantCulture) },
            { SystemKeyKey, LicenseManager.GetFingerprint() },
        };
        string response;
        // On a failed post, response holds the service's refusal body or the web error text, and
        // it becomes error unchanged.
        if (!ScriptClient.Post(server.ClientKey, server.BuildUrl(ServiceConfig.ActivateAction), ScriptMessages.BuildRequestXml(request), server.Credentials, proxy, out response))
        {
            error = response;
            return false;
        }
        try
        {
            int code;
            string message;
            Dictionary<string, string> values;
            ScriptMessages.ParseResponse(response, out code, out message, out values);
            // The numbers are parsed with the invariant culture. A malformed value throws
            // FormatException, which is caught below.
            var license = new License(values[SerialNumberKey], values[ProductKey],
                                      int.Parse(values[EditionKey], CultureInfo.InvariantCulture),
                                      int.Parse(values[SeatsKey], CultureInfo.InvariantCulture),
                                      long.Parse(values[TimestampKey], CultureInfo.InvariantCulture),
                                      values[NameKey], values[ActivationKeyKey], values[EmailKey]);
            // The licence file is written only after every field has parsed and the License has
            // been built.
            license.Save(activation.LicensePath);
        }
        catch (Exception ex) when (ex is ScriptException || ex is ActivationException || ex is ArgumentException ||
                                   ex is FormatException || ex is KeyNotFoundException)
        {
            // Only the listed exception types become an error message; any other exception reaches
            // the caller.
            error = ex.Message;
            return false;
        }
        // On success, error carries the text the dialog shows.
        error = Messages.ActivationSucceeded;
        return true;
    }
}

/// <summary>The product the dialog activates.</summary>
internal sealed class ProductActivation
{
    /// <summary>
    /// All four values are set only here and cannot change afterwards.
    /// </summary>
    public ProductActivation(string name, string licensePath, string productCode, int majorVersion)
    {
        Name = name;
        LicensePath = licensePath;
        ProductCode = productCode;
        MajorVersion = majorVersion;
    }

    public string Name { get; }
    public string LicensePath { get; }
    public string ProductCode { get; }
    public int MajorVersion { get; }
}
