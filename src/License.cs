using System;

internal sealed class License {
    #region Constants
    public const int EditionNone = 0;
    public const int EditionTrial = 1;
    public const int EditionFree = 2;
    public const int EditionFull = 3;
    public const int SerialNumberLength = 16;

    public const string EditionFreeName = "FREE";
    public const string EditionTrialName = "TRIAL";

    /// <summary>
    ///   The maximum amount of seconds the time stamp of a License may be ahead of the local system time.
    /// </summary>
    private const int MaxTimestampDrift = 1800;

    private const string LicenseElement = "License";
    private const string SerialNumberElement = "SerialNumber";
    private const string ProductElement = "Product";
    private const string EditionElement = "Edition";
    private const string VersionElement = "Version";
    private const string TimestampElement = "Timestamp";
    private const string NameElement = "Name";
    private const string EmailElement = "EMail";
    private const string ActivationKeyElement = "ActivationKey";

    private const string ReadErrorMessage = "Unable to read license.";
    private const string WriteErrorMessage = "Unable to write license.";
    private const string InvalidDataMessage = "License contains invalid data.";

    private const string KeySeed = "KEY_PLACEHOLDER";
    private const string IvSeed = "IV_PLACEHOLDER";

    /// <summary>
    ///   That is the maximum length of a product code.
    /// </summary>
    private const int MaxValueLength = 45;
    #endregion // Constants

    #region Fields
    private readonly string serialNumber;
    private readonly string productCode;
    private readonly int editionCode;
    private readonly int licensedSeats;
    private readonly long issuedAt;

    private readonly string ownerName;
    private readonly string activationKey;
    private readonly string email;
    #endregion // Fields

    /// <summary>
    ///   Gets the serial number.
    /// </summary>
    public string SerialNumber {
        get {
            return this.serialNumber;
        }
    }

    /// <summary>
    ///   Gets the ID of the product the license has been issued for.
    /// </summary>
    public string ProductCode {
        get {
            return this.productCode;
        }
    }

    /// <summary>
    ///   Gets the license type.
    /// </summary>
    public int EditionCode {
        get {
            return this.editionCode;
        }
    }

    /// <summary>
    ///   Gets the number of licensed seats.
    /// </summary>
    public int LicensedSeats {
        get {
            return this.licensedSeats;
        }
    }

    /// <summary>
    ///   Gets the time the license has been issued.
    /// </summary>
    public long IssuedAt {
        get {
            return this.issuedAt;
        }
    }

    /// <summary>
    ///   Gets the name to whom the license has been issued.
    /// </summary>
    public string OwnerName {
        get {
            return this.ownerName;
        }
    }

    /// <summary>
    ///   Gets the activation key of the license.
    /// </summary>
    public string ActivationKey {
        get {
            return activationKey;
        }
    }

    /// <summary>
    ///   Gets the e-mail address to whom the license has been issued.
    /// </summary>
    public string Email {
        get {
            return email;
        }
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="License" /> class.
    /// </summary>
    /// <param name="serialNumber">Serial number of the product license.</param>
    /// <param name="productCode">The ID of the product the license has been issued for.</param>
    /// <param name="editionCode">The type of the license.</param>
    /// <param name="licensedSeats">The number of licensed seats.</param>
    /// <param name="issuedAt">The time the license has been issued.</param>
    /// <param name="ownerName">The name of the person the license has been issued to.</param>
    /// <param name="activationKey">The activation key of the license.</param>
    /// <param name="email">The e-mail address of the person the license has been issued to.</param>
    public License(string serialNumber, string productCode, int editionCode, int licensedSeats, long issuedAt, string ownerName,
             string activationKey, string email) {
        global::Guard.IsTrue(IsValidSerialNumber(serialNumber), Strings.a(39998));
        global::Guard.IsTrue(IsValidProductCode(productCode), Strings.a(40152));
        global::Guard.IsTrue(IsValidEditionCode(editionCode), Strings.a(40128));
        global::Guard.IsTrue(IsValidSeatCount(licensedSeats), Strings.a(40168));
        global::Guard.IsTrue(IsTimestampCurrent(issuedAt), Strings.a(40080));
        global::Guard.NotNull(ownerName, Strings.a(37479));
        global::Guard.NotNull(activationKey, Strings.a(32850));
        global::Guard.IsTrue(IsValidEmail(email), Strings.a(40116));

        if (serialNumber.Equals(Strings.a(35310), StringComparison.Ordinal)) {
            global::Guard.AreEqual(editionCode, 1, Strings.a(37180), Strings.a(40272));
        } else if (serialNumber.Equals(Strings.a(35301), StringComparison.Ordinal)) {
            global::Guard.AreEqual(editionCode, 2, Strings.a(37180), Strings.a(40317));
        } else {
            global::Guard.IsTrue(editionCode > 0 && editionCode != 1 && editionCode != 2, Strings.a(40297));
        }

        this.serialNumber = serialNumber;
        this.productCode = productCode;
        this.editionCode = editionCode;
        this.licensedSeats = licensedSeats;
        this.issuedAt = issuedAt;
        this.ownerName = ownerName;
        this.activationKey = activationKey;
        this.email = email;
    }

    /// <summary>
    ///   Reads a license from a file.
    /// </summary>
    /// <param name="path">The path of the file the License has to be loaded from.</param>
    /// <returns>A new <c>License</c> instance containing the license read from the file.</returns>
    /// <exception cref="ComponentOwl.Core.Services.Activation.ActivationException">
    ///   The license could not be read from the file.
    /// </exception>
    public static License Load(string path) {
        global::Guard.IsReadablePath(path, Strings.a(34257));

        // Read the file.
        byte[] bytes;
        try {
            bytes = System.IO.File.ReadAllBytes(path);
        } catch (System.IO.DirectoryNotFoundException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(40404), ex);
        } catch (System.IO.FileNotFoundException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(40404), ex);
        } catch (System.IO.IOException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(40404), ex);
        } catch (System.UnauthorizedAccessException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(40404), ex);
        } catch (System.Security.SecurityException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(40404), ex);
        }

        // Decrypt the file.
        byte[] decryptedBytes;
        try {
            using (System.Security.Cryptography.SymmetricAlgorithm symmetricAlgorithm = CreateAlgorithm()) {
                using (System.Security.Cryptography.ICryptoTransform cryptoTransform = symmetricAlgorithm.CreateDecryptor()) {
                    decryptedBytes = cryptoTransform.TransformFinalBlock(bytes, 0, bytes.Length);
                }
                symmetricAlgorithm.Clear();
            }
        } catch (System.Security.Cryptography.CryptographicException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(40404), ex);
        }


        // Parse the licence.
        var xmlDocument = new System.Xml.XmlDocument();
        xmlDocument.XmlResolver = null;
        try {
            xmlDocument.LoadXml(System.Text.Encoding.UTF8.GetString(decryptedBytes));
        } catch (System.Xml.XmlException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(40404), ex);
        }

        // Check that every required element is present.
        System.Xml.XmlNode xmlNode = xmlDocument.SelectSingleNode(Strings.a(40444));
        if (xmlNode == null) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(40436));
        }

        System.Xml.XmlNode nSerialNumber = xmlNode.SelectSingleNode(Strings.a(40049));
        System.Xml.XmlNode nProduct = xmlNode.SelectSingleNode(Strings.a(40350));
        System.Xml.XmlNode nEdition = xmlNode.SelectSingleNode(Strings.a(37439));
        System.Xml.XmlNode nVersion = xmlNode.SelectSingleNode(Strings.a(39960));
        System.Xml.XmlNode nTimestamp = xmlNode.SelectSingleNode(Strings.a(40342));
        System.Xml.XmlNode nName = xmlNode.SelectSingleNode(Strings.a(38302));
        System.Xml.XmlNode nActivationKey = xmlNode.SelectSingleNode(Strings.a(40328));
        System.Xml.XmlNode nEmail = xmlNode.SelectSingleNode(Strings.a(40326));

        if (nSerialNumber == null || nProduct == null || nEdition == null || nVersion == null ||
            nTimestamp == null || nName == null || nActivationKey == null || nEmail == null) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(40372));
        }

        // Parse the numeric fields.
        try {
            return new License(nSerialNumber.InnerText, nProduct.InnerText,
                               int.Parse(
                                   nEdition.InnerText, 
                                   System.Globalization.NumberStyles.Integer,
                                   System.Globalization.CultureInfo.InvariantCulture
                                ),
                               int.Parse(
                                   nVersion.InnerText, 
                                   System.Globalization.NumberStyles.Integer,
                                   System.Globalization.CultureInfo.InvariantCulture
                                ),
                               long.Parse(
                                   nTimestamp.InnerText, 
                                   System.Globalization.NumberStyles.Integer,
                                   System.Globalization.CultureInfo.InvariantCulture
                                ),
                               nName.InnerText, nActivationKey.InnerText, nEmail.InnerText);
        } catch (ArgumentException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(39510), ex);
        } catch (FormatException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(39510), ex);
        } catch (InvalidCastException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(39510), ex);
        } catch (OverflowException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(39510), ex);
        }

    }

    /// <summary>
    ///   Returns the serial number of the license for display.
    /// </summary>
    public string GetDisplaySerial() {
        if (this.serialNumber.Length == 0 ||
            this.serialNumber.Equals(Strings.a(35310), StringComparison.Ordinal) ||
            this.serialNumber.Equals(Strings.a(35301), StringComparison.Ordinal)) {
            return Strings.a(36257);
        }

        return this.serialNumber;
    }

    /// <summary>
    ///   Determines whether a serial number is valid.
    /// </summary>
    /// <param name="value">The serial number.</param>
    /// <returns>Returns true if it is valid. Otherwise false is returned.</returns>
    public static bool IsValidSerialNumber(string value) {
        if (string.IsNullOrEmpty(value)) {
            return false;
        }

        if (value.Equals(Strings.a(35310), StringComparison.Ordinal)) {
            return true;
        }

        if (value.Equals(Strings.a(35301), StringComparison.Ordinal)) {
            return true;
        }

        if (value.Length != 16) {
            return false;
        }

        foreach (char c in value) {
            if (c >= '0' && c <= '9') {
                continue;
            }
            if (c >= 'A' && c <= 'Z') {
                continue;
            }

            return false;
        }
        return true;
    }

    /// <summary>
    ///   Determines whether a product ID is valid.
    /// </summary>
    /// <param name="value">The product ID.</param>
    /// <returns>Returns true if it is valid. Otherwise false is returned.</returns>
    public static bool IsValidProductCode(string value) {
        if (string.IsNullOrEmpty(value)) {
            return false;
        }

        if (value.Length > MaxValueLength) {
            return false;
        }

        // { a-z, '-' }^n, n <= 45.
        foreach (char c in value) {
            if ((c >= 'a' && c <= 'z') || c == '-') {
                continue;
            }

            return false;
        }

        return true;
    }

    /// <summary>
    ///   Determines whether a seat count is valid.
    /// </summary>
    /// <param name="value">The seat count.</param>
    /// <returns>Returns true if it is valid. Otherwise false is returned.</returns>
    public static bool IsValidSeatCount(int value) {
        return value >= 1;
    }

    /// <summary>
    ///   Determines whether a timestamp is valid.
    /// </summary>
    /// <param name="value">The timestamp.</param>
    /// <returns>Returns true if it is valid. Otherwise false is returned.</returns>
    public static bool IsTimestampCurrent(long value) {
        long currTimestamp = global::TimestampConverter.ToTimestamp(System.DateTime.Now);

        if (value < 0) {
            return false;
        }

        if (value > currTimestamp) {
            return System.Math.Abs(value - currTimestamp) <= MaxTimestampDrift;
        }

        return true;
    }

    /// <summary>
    ///   Returns a value indicating whether an e-mail value is valid.
    /// </summary>
    /// <param name="value">The value to check.</param>
    /// <returns>
    ///   True if the checked value is valid, otherwise false.
    /// </returns>
    public static bool IsValidEmail(string value) {
        string parsedValue = null;
        return global::TextValidation.Matches(value, global::Patterns.Email, Strings.a(39543), ref parsedValue);
    }

    /// <summary>
    ///   Determines whether a license type is valid.
    /// </summary>
    /// <param name="value">The license type.</param>
    /// <returns>Returns true if it is valid. Otherwise false is returned.</returns>
    public static bool IsValidEditionCode(int value) {
        return value >= 0 && value != 0;
    }

    /// <summary>
    ///   Parses a serial number of a license.
    /// </summary>
    /// <param name="serialNumber">The serial number as entered.</param>
    /// <returns>
    ///   The normalized serial number, or null if it is not valid.
    /// </returns>
    public static string NormalizeSerialNumber(string serialNumber) {
        if (string.IsNullOrEmpty(serialNumber)) {
            return null;
        }

        string value = serialNumber.Replace(Strings.a(36257), "").Replace(Strings.a(35308), "").Trim()
                                                 .ToUpperInvariant();
        if (IsValidSerialNumber(value)) {
            return value;
        }

        return null;
    }

    /// <summary>
    ///   Gets the amount of remainig days.
    /// </summary>
    /// <remarks>
    ///   Returns zero for other license types and zero if the license is expired.
    /// </remarks>
    public int GetRemainingDays(int daysToTest) {
        global::Guard.IsTrue(daysToTest > 0, Strings.a(39525));

        if (editionCode != 2) {
            return 0;
        }

        int days = (int) System.Math.Ceiling(daysToTest - (global::TimestampConverter.ToTimestamp(System.DateTime.Now) - issuedAt) /
                                      new System.TimeSpan(1, 0, 0, 0).TotalSeconds);

        return days < 0 ? 0 : days;
    }

    /// <summary>
    ///   Saves the license to a file.
    /// </summary>
    /// <param name="path">The path of the file the license has to be saved to.</param>
    /// <exception cref="ComponentOwl.Core.Services.Activation.ActivationException">
    ///   The license could not be saved to the file.
    /// </exception>
    public void Save(string path) {
        // Validate.
        global::Guard.IsWritablePath(path, Strings.a(34257));

        // Write the licence as XML.
        System.Text.StringBuilder xml = new System.Text.StringBuilder();
        using (System.IO.TextWriter textWriter = new System.IO.StringWriter(xml)) {
            using (var xmlWriter = new System.Xml.XmlTextWriter(textWriter)) {
                xmlWriter.Formatting = System.Xml.Formatting.Indented;
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement(Strings.a(40444));
                xmlWriter.WriteElementString(Strings.a(40049), this.serialNumber);
                xmlWriter.WriteElementString(Strings.a(40350), this.productCode);
                xmlWriter.WriteElementString(Strings.a(37439), this.editionCode.ToString(System.Globalization.CultureInfo.InvariantCulture));
                xmlWriter.WriteElementString(Strings.a(39960), this.licensedSeats.ToString(System.Globalization.CultureInfo.InvariantCulture));
                xmlWriter.WriteElementString(Strings.a(40342), this.issuedAt.ToString(System.Globalization.CultureInfo.InvariantCulture));
                xmlWriter.WriteElementString(Strings.a(38302), this.ownerName);
                xmlWriter.WriteElementString(Strings.a(40328), this.activationKey);
                xmlWriter.WriteElementString(Strings.a(40326), this.email);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
                xmlWriter.Close();
            }
        }

        // Encrypt the file.
        var bytes = System.Text.Encoding.UTF8.GetBytes(xml.ToString());
        byte[] encryptedBytes;
        using (System.Security.Cryptography.SymmetricAlgorithm symmetricAlgorithm = CreateAlgorithm()) {
            using (System.Security.Cryptography.ICryptoTransform cryptoTransform = symmetricAlgorithm.CreateEncryptor()) {
                encryptedBytes = cryptoTransform.TransformFinalBlock(bytes, 0, bytes.Length);
            }
            symmetricAlgorithm.Clear();
        }

        // Write the file.
        try {
            if (System.IO.File.Exists(path)) {
                System.IO.File.Delete(path);
            } else {
                var directoryPath = System.IO.Path.GetDirectoryName(path);
                if (!System.IO.Directory.Exists(directoryPath)) {
                    System.IO.Directory.CreateDirectory(directoryPath);
                }
            }
            System.IO.File.WriteAllBytes(path, encryptedBytes);
        } catch (System.IO.DirectoryNotFoundException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(40404), ex);
        } catch (System.UnauthorizedAccessException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(39445), ex);
        } catch (System.IO.IOException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(39445), ex);
        } catch (System.Security.SecurityException ex) {
            throw new ComponentOwl.Core.Services.Activation.ActivationException(Strings.a(39445), ex);
        }
    }

    /// <summary>
    ///   Determines whether 2 objects are equal.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>True if objects are equal. False if not.</returns>
    public override bool Equals(object obj) {
        License license = obj as License;
        if (license == null) return false;
        return this.serialNumber.Equals(license.serialNumber, StringComparison.Ordinal) &&
        this.productCode.Equals(license.productCode) && this.editionCode.Equals(license.editionCode) && this.licensedSeats.Equals(license.licensedSeats) &&
        this.ownerName.Equals(license.ownerName, StringComparison.Ordinal) && this.activationKey.Equals(license.activationKey, StringComparison.Ordinal) &&
        this.email.Equals(license.email, StringComparison.Ordinal);
    }

    public override int GetHashCode() {
        return this.serialNumber.GetHashCode() ^ this.productCode.GetHashCode() ^ this.editionCode.GetHashCode() ^ this.licensedSeats.GetHashCode() ^
        this.ownerName.GetHashCode() ^ this.activationKey.GetHashCode() ^ this.email.GetHashCode();
    }

    private static System.Security.Cryptography.SymmetricAlgorithm CreateAlgorithm() {
        var key = global::KeyMaterial.DeriveKey(Strings.a(39484), global::Patterns.Email);
        System.Array.Resize(ref key, 16);

        var provider = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
        provider.IV = global::KeyMaterial.DeriveIv(Strings.a(39471));
        provider.Key = key;
        return provider;
    }
}

internal sealed class BugReport {
    #region Constants
    private const string EmailKey = "email";
    private const string MessageKey = "message";
    private const string BugHeaderKey = "bug_header";
    private const string BugReportKey = "bug_report";
    private const string SerialNumberKey = "serial_number";
    private const string ProductKey = "product";
    private const string ProductNameKey = "product_name";
    private const string EditionKey = "edition";
    private const string VersionKey = "version";
    private const string TimestampKey = "timestamp";
    private const string OsVersionKey = "info_os_version";
    #endregion // Constants

    public static bool SendBugReport(ServiceConfig config, string serialNumber, string productCode, string productName, string edition, System.Version version,
                          string email, string message, System.Exception exception, bool isCrash) {
        // Validate.
        global::Guard.NotNull(config, Strings.a(37444));
        if (!string.IsNullOrEmpty(serialNumber)) {
            global::Guard.IsTrue(License.IsValidSerialNumber(serialNumber), Strings.a(37083));
        }
        global::Guard.IsTrue(License.IsValidProductCode(productCode), Strings.a(36940));
        global::Guard.NotNullOrEmpty(productName, Strings.a(39646));
        global::Guard.NotNullOrEmpty(edition, Strings.a(37180));
        global::Guard.NotNull(version, Strings.a(37474));
        global::Guard.NotNull(email, Strings.a(39634));
        if (email.Length > 0) {
            global::Guard.IsEmail(email, Strings.a(39634));
        }
        global::Guard.NotNull(message, Strings.a(39624));

        // Work out the bug report's title and body.
        string bugTitle;
        string bugBody;
        if (exception != null) {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder();
            if (isCrash) {
                buffer.Append(Strings.a(39672));
            }
            buffer.AppendFormat(Strings.a(39667), productName, edition, version.ToString(4));

            if (exception.TargetSite != null) {
                if (exception.TargetSite.DeclaringType != null) {
                    buffer.AppendFormat(Strings.a(39654), exception.TargetSite.DeclaringType.Name);
                    buffer.AppendFormat(Strings.a(39581), exception.TargetSite.Name);
                    buffer.AppendFormat(Strings.a(39581), exception.GetType().Name);
                } else {
                    buffer.AppendFormat(Strings.a(39654), exception.TargetSite.Name);
                    buffer.AppendFormat(Strings.a(39581), exception.GetType().Name);
                }
            } else {
                buffer.AppendFormat(Strings.a(39654), exception.GetType().Name);
            }

            if (message.Length > 0) {
                buffer.Append(Strings.a(39576));
            }
            buffer.AppendFormat(Strings.a(39574), exception.Message);


            bugTitle = buffer.ToString();
            bugBody = FormatExceptionDetails(exception);
        } else {
            bugTitle = String.Empty;
            bugBody = String.Empty;
        }

        var request = new System.Collections.Generic.Dictionary<string, string>();
        request.Add(Strings.a(32850), email);
        request.Add(Strings.a(39567), message);
        request.Add(Strings.a(39559), bugTitle);
        request.Add(Strings.a(39608), bugBody);
        request.Add(Strings.a(36994), serialNumber ?? String.Empty);
        request.Add(Strings.a(37040), productCode);
        request.Add(Strings.a(39597), productName);
        request.Add(Strings.a(37180), edition);
        request.Add(Strings.a(37474), version.ToString(4));
        request.Add(Strings.a(37266), System.Convert.ToString(global::TimestampConverter.ToTimestamp(System.DateTime.Now)));
        request.Add(Strings.a(39584), System.Environment.OSVersion.VersionString);

        string response;
        if (!global::ScriptClient.Post(config.ClientKey, config.BuildUrl(Strings.a(39760)), ScriptMessages.BuildRequestXml(request), config.Credentials, null, out response)) {
            return false;
        }

        int responseResult;
        string responseMessage;
        System.Collections.Generic.Dictionary<string, string> responseResponse;
        ScriptMessages.ParseResponse(response, out responseResult, out responseMessage, out responseResponse);
        return responseResult == (int)ComponentOwl.Core.Services.ScriptResult.Ok;
    }

    public static string FormatExceptionDetails(System.Exception exception) {
        global::Guard.NotNull(exception, Strings.a(39755));
        return string.Format(Strings.a(35392), exception.Message, System.Environment.NewLine, exception.StackTrace);
    }
}
