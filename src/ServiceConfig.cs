/// <summary>
/// Holds the settings for calling the server scripts: the server URL, the client key, optional
/// credentials and the script base URL. BugReport passes ClientKey, Credentials and a BuildUrl
/// result to ScriptClient.Post, and the action constants are the names meant for BuildUrl.
/// </summary>
internal sealed class ServiceConfig {
    public const string ActivateAction = "activate";
    public const string CheckUpdateAction = "check_update";
    public const string FeedbackAction = "feedback";
    public const string GetLicensesAction = "get_licenses";
    public const string GetProductsAction = "get_products";
    public const string GetSerialNumbersAction = "get_serial_numbers";
    public const string KeygenAction = "keygen";
    public const string RenewLicenseAction = "renew_license";
    public const string UpdateProductAction = "update_product";

    private readonly string serverUrl;
    private readonly string clientKey;
    private readonly System.Net.NetworkCredential credentials;
    private readonly string scriptBaseUrl;

    public string ServerUrl {
        get {
            return this.serverUrl;
        }
    }

    public string ClientKey {
        get {
            return this.clientKey;
        }
    }

    public string Host {
        get {
            // The URI is parsed on each call, and the constructor does not check its format, so a
            // malformed serverUrl throws only here.
            return new System.Uri(this.serverUrl).Host;
        }
    }

    public System.Net.NetworkCredential Credentials {
        get {
            return credentials;
        }
    }

    public ServiceConfig(string serverUrl, string clientKey, string userName, string password, string scriptBaseUrl) {
        global::Guard.NotNullOrEmpty(serverUrl, Strings.a(37479));
        global::Guard.NotNullOrEmpty(clientKey, Strings.a(35652));
        global::Guard.NotNull(userName, Strings.a(39842));
        global::Guard.NotNull(password, Strings.a(38997));
        global::Guard.NotNull(scriptBaseUrl, Strings.a(38988));

        this.serverUrl = serverUrl;
        this.clientKey = clientKey;
        // An empty userName yields null credentials, and the password is then ignored.
        this.credentials = !string.IsNullOrEmpty(userName)
               ? new System.Net.NetworkCredential(userName, password)
               : null;
        this.scriptBaseUrl = scriptBaseUrl;
    }

    public string BuildUrl(string action) {
        // The parts are joined with no separator added, so scriptBaseUrl must supply any trailing
        // slash before the action name.
        return scriptBaseUrl + action + Strings.a(38976);
    }

    public override string ToString() {
        return serverUrl;
    }
}
