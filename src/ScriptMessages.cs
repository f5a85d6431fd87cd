/*
 * Builds and reads the XML messages exchanged with the server scripts. BuildRequestXml turns a
 * dictionary into a root element with one child element per entry. Reading is a chain:
 * ParseResponse calls FindResponseNode, which calls LoadResponseDocument. LoadResponseDocument
 * parses the text, extracts the error code and message, and throws ScriptException for a defined
 * non-Ok code. FindResponseNode then selects the response node, and ParseResponse copies its
 * children into a dictionary. BugReport.SendBugReport wraps ScriptClient.Post with BuildRequestXml
 * and ParseResponse.
 */
using System;
using System.Collections.Generic;
using System.Xml;

internal static class ScriptMessages {
    public const string RequestElement = "request";
    public const string ResponseElement = "response";
    public const string ErrorCodeElement = "errorcode";
    public const string ErrorMessageElement = "errormessage";

    public static string BuildRequestXml(Dictionary<string, string> values) {
        // Validate.
        global::Guard.NotNull(values, Strings.a(39786));
        // All keys and values are checked before anything is written, so a bad element name or a
        // null value fails without producing partial XML.
        foreach (KeyValuePair<string, string> keyValue in values) {
            string key = keyValue.Key;
            string value = keyValue.Value;
            global::Guard.IsElementName(key, Strings.a(39778));
            global::Guard.NotNull(value, Strings.a(39693));
        }

        // Build the output.
        var res = new System.Text.StringBuilder();
        // The writer is backed by res, so everything the XmlTextWriter emits accumulates in that
        // StringBuilder.
        System.IO.StringWriter stringWriter = new Utf8StringWriter(res, System.Text.Encoding.UTF8);
        var xmlWriter = new System.Xml.XmlTextWriter(
                                 stringWriter
                              );
        xmlWriter.Formatting = Formatting.None;

        xmlWriter.WriteStartDocument();
        xmlWriter.WriteStartElement(Strings.a(39786));
        foreach (var keyValue in values) {
            // Elements follow the dictionary's enumeration order; an empty dictionary yields just
            // an empty root element.
            xmlWriter.WriteElementString(keyValue.Key, keyValue.Value);
        }
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndDocument();

        var xml = res.ToString();
        xmlWriter.Close();
        stringWriter.Close();
        stringWriter.Dispose();
        return xml;
    }

    public static void ParseResponse(string response, out int errorCode, out string errorMessage,
                          out Dictionary<string, string> values) {
        // Read the response.
        global::Guard.NotNullOrEmpty(response, Strings.a(39680));
        XmlNode xmlResponse;
        // Any error status has already been thrown as ScriptException by the time this returns, so
        // the loop below only sees successful or undefined-code responses.
        FindResponseNode(response, out errorCode, out errorMessage, out xmlResponse);

        // Hand out the values.
        values = new Dictionary<string, string>(response.Length);
        foreach ( XmlNode curNode in xmlResponse.ChildNodes ) {
            // Add throws ArgumentException if two child nodes share a name, so repeated elements
            // in a response are not tolerated.
            values.Add(curNode.Name, curNode.InnerText);
        }
    }

    public static void FindResponseNode(string response, out int errorCode, out string errorMessage, out XmlNode responseNode) {
        // Validate.
        global::Guard.NotNullOrEmpty(response, Strings.a(39680));

        // Read the response.
        XmlDocument xResponse;
        // Parsing, validation and the throw for failure codes all happen inside this call.
        LoadResponseDocument(response, out errorCode, out errorMessage, out xResponse);

        // Hand out the response node.
        responseNode = xResponse.SelectSingleNode(
            String.Format(
                Strings.a(39732),
                Strings.a(39730)
            )
        );
    }

    public static void LoadResponseDocument(string response, out int errorCode, out string errorMessage, out XmlDocument document) {
        // Validate.
        global::Guard.NotNullOrEmpty(response, Strings.a(39680));

        // Read the response.
        document = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched while the response is
        // loaded.
        document.XmlResolver = null;
        try {
            document.LoadXml(response);
        } catch ( XmlException ex ) {
            // Malformed XML surfaces as ScriptException with Result left at Undefined, and the
            // XmlException is kept as the inner exception.
            throw new ComponentOwl.Core.Services.ScriptException(
                Strings.a(39717),
                ex
            );
        }

        var nResponse = document.SelectSingleNode(
            Strings.a(39730)
        );
        // A well-formed document without the expected root node is also reported as
        // ScriptException.
        if ( nResponse == null ) {
            throw new ComponentOwl.Core.Services.ScriptException(
                String.Format(
                    Strings.a(39891),
                    Strings.a(39730)
                )
            );
        }

        var nCodeNode = nResponse.SelectSingleNode(
            String.Format(
                Strings.a(39913),
                Strings.a(39905)
            )
        );
        var nMessageNode = nResponse.SelectSingleNode(
            String.Format(
                Strings.a(39913),
                Strings.a(39835)
            )
        );
        // A missing code node counts as 0. int.Parse here uses the current culture, and
        // non-numeric text throws FormatException without being wrapped.
        errorCode = ((nCodeNode != null) ? int.Parse(nCodeNode.InnerText) : 0);
        errorMessage = ((nMessageNode != null) ? nMessageNode.InnerText : "");

        // Codes not defined in ScriptResult return normally, leaving the caller to judge
        // errorCode; for example, BugReport treats anything but Ok as failure.
        if ( !Enum.IsDefined(typeof(
                                 ComponentOwl.Core.Services.ScriptResult
                             ), errorCode) ) {
            return;
        }

        var result = (ComponentOwl.Core.Services.ScriptResult) errorCode;
        if ( result == ComponentOwl.Core.Services.ScriptResult.Ok ) {
            return;
        }

        // The decoded result travels in ScriptException.Result, so callers can branch on the
        // specific failure code.
        throw new ComponentOwl.Core.Services.ScriptException(
            result,
            String.Format(
                Strings.a(39822),
                result,
                errorMessage
            )
        );
    }
}
