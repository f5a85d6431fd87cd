using System;
using System.IO;
using System.Net;
using System.Text;

/// <summary>Posts requests to the service scripts.</summary>
internal static class ScriptClient
{
    private const int TimeoutMs = 30000;

    /// <summary>
    /// POSTs the body to the url, through the proxy when one is given. True with the answer;
    /// false with the reason when the request fails or the service refuses it.
    /// </summary>
    public static bool Post(string clientKey, string url, string body, NetworkCredential credentials, IWebProxy proxy, out string response)
    {
        try
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["X-Client-Key"] = clientKey;
            request.Credentials = credentials;
            request.Proxy = proxy;
            request.Timeout = TimeoutMs;
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            request.ContentLength = bytes.Length;
            using (Stream stream = request.GetRequestStream())
                stream.Write(bytes, 0, bytes.Length);
            using (var answer = (HttpWebResponse)request.GetResponse())
                response = ReadBody(answer);
            return true;
        }
        catch (WebException ex)
        {
            var refusal = ex.Response as HttpWebResponse;
            response = refusal != null ? ReadBody(refusal) : ex.Message;
            if (string.IsNullOrEmpty(response))
                response = ex.Message;
            return false;
        }
    }

    private static string ReadBody(HttpWebResponse answer)
    {
        using (var reader = new StreamReader(answer.GetResponseStream(), Encoding.UTF8))
            return reader.ReadToEnd();
    }
}

/// <summary>Outcome of an update check.</summary>
internal enum UpdateCheckResult
{
    /// <summary>A newer version is available.</summary>
    UpdateAvailable,
    /// <summary>The installed version is the latest.</summary>
    UpToDate,
    /// <summary>The check was skipped or failed.</summary>
    NotChecked
}

/// <summary>How often updates are checked automatically.</summary>
internal enum UpdateInterval
{
    /// <summary>Never automatically.</summary>
    Never,
    Always,
    Daily,
    Weekly,
    Monthly,
    Yearly
}

/// <summary>A StringWriter that reports the encoding it is given, so XML declares it.</summary>
internal sealed class Utf8StringWriter : StringWriter
{
    private readonly Encoding encoding;

    public Utf8StringWriter(StringBuilder builder, Encoding encoding) : base(builder)
    {
        this.encoding = encoding;
    }

    public override Encoding Encoding
    {
        get { return encoding; }
    }
}
