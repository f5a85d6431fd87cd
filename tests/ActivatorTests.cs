/*
 * Tests the activator's main form and its Activate call against a local licence server that
 * refuses every request. For each test, the constructor starts that server on a free loopback
 * port. It also points the shared settings at the server and at a licence path inside a fresh
 * temporary folder, so the path starts with no file. Form tests go through WithForm, which shows a
 * new MainForm, passes it to the body and disposes it afterwards. OtherProductLicense is also used
 * by LicenseTests.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ComponentOwl.Activator;
using ComponentOwl.Activator.Properties;
using ComponentOwl.Core.Services.Activation;
using Xunit;

public class ActivatorTests : IDisposable
{
    /// <summary>
    /// Unique per test instance through the GUID, since xUnit builds a new instance for each test;
    /// nothing creates the folder here, so the licence path points at a file that does not exist.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "activator-" + Guid.NewGuid().ToString("N"));
    private readonly HttpListener standIn;

    public ActivatorTests()
    {
        int port = FreePort();
        // Start has already started the listener when it returns, so requests made later in the
        // test reach it; Dispose stops it again.
        standIn = LicenseServerStandIn.Program.Start(port);
        // Settings.Default is shared by the whole process, so every constructor overwrites both
        // values before its test runs.
        Settings.Default.ActivationServiceUrl = "http://127.0.0.1:" + port + "/";
        Settings.Default.LicensePath = Path.Combine(folder, "license.lic");
    }

    public void Dispose()
    {
        // The folder exists only if something created it during the test, such as the licence Save
        // in A6, hence the Exists check before deleting.
        standIn.Stop();
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }

    /// <summary>
    /// Binding port 0 makes the operating system pick an unused loopback port; the number is read
    /// and the socket released, so the caller gets a port that nothing was listening on a moment
    /// ago.
    /// </summary>
    internal static int FreePort()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        int port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return port;
    }

    internal static License OtherProductLicense()
    {
        // A full-edition licence issued now for a product code that the form and LicenseManager
        // are expected to reject as invalid, not as unreadable.
        return new License("ABCDEFGH12345678", "other-product", License.EditionFull, 1, TimestampConverter.ToTimestamp(DateTime.Now), "Owner", "AAAA", "owner@example.com");
    }

    /// <summary>
    /// The form is shown before the body runs, and the using disposes it even when an assertion in
    /// the body throws.
    /// </summary>
    private static void WithForm(Action<MainForm> body)
    {
        Ui.Run(() =>
        {
            using (var form = new MainForm())
            {
                form.Show();
                Ui.Pump();
                body(form);
            }
        });
    }

    [Fact]
    public void A1_StartShowsNotActivatedSystemKeyAndEditions()
    {
        WithForm(form =>
        {
            // No licence file exists at the temporary path, so the status must begin with the
            // not-activated text and the key box must hold this machine's fingerprint.
            Assert.StartsWith(Resources.StatusNotActivated, Ui.Find<Label>(form, "messageLabel").Text);
            Assert.Equal(LicenseManager.GetFingerprint(), Ui.Find<TextBox>(form, "activationInfoText").Text);
            var product = Ui.Find<ComboBox>(form, "productChoice");
            // Three editions are expected, with the launcher's default edition preselected.
            Assert.Equal(3, product.Items.Count);
            Assert.Equal(Launcher.DefaultEditionId, ((ComponentRecord)product.SelectedItem).ComponentId);
            Assert.True(form.Enabled);
        });
    }

    [Fact]
    public void A2_EditionsWithoutKeyDisableTheKeyBoxAndTheTypedKeyReturns()
    {
        WithForm(form =>
        {
            var product = Ui.Find<ComboBox>(form, "productChoice");
            var key = Ui.Find<TextBox>(form, "keyText");
            // The key is typed before switching editions. Indexes 0 and 1 are expected to replace
            // the box text with a notice, and index 0 disables the box. Returning to index 2 must
            // bring back the typed key and enable the box.
            key.Text = "ABCDEFGH12345678";
            product.SelectedIndex = 0;
            Assert.False(key.Enabled);
            Assert.Equal(Resources.KeyIsNotRequired, key.Text);
            product.SelectedIndex = 1;
            Assert.Equal(Resources.KeyIs32BitOnly, key.Text);
            product.SelectedIndex = 2;
            Assert.True(key.Enabled);
            Assert.Equal("ABCDEFGH12345678", key.Text);
        });
    }

    [Fact]
    public void A3_CopyAndPasteGoThroughTheClipboard()
    {
        WithForm(form =>
        {
            // Clicking keyTextPasteImage is expected to put the fingerprint on the clipboard;
            // keyTextImage is the button that pastes.
            Ui.Find<Button>(form, "keyTextPasteImage").PerformClick();
            Assert.Equal(LicenseManager.GetFingerprint(), Clipboard.GetText());
            Clipboard.SetText("not a key");
            // After each OnActivated the paste button is expected to follow the clipboard:
            // disabled for text that is not a valid key, enabled for one that is.
            Ui.Call(form, "OnActivated", EventArgs.Empty);
            Assert.False(Ui.Find<Button>(form, "keyTextImage").Enabled);

            Clipboard.SetText("ABCDEFGH12345678");
            Ui.Call(form, "OnActivated", EventArgs.Empty);
            var paste = Ui.Find<Button>(form, "keyTextImage");
            Assert.True(paste.Enabled);
            paste.PerformClick();
            Assert.Equal("ABCDEFGH12345678", Ui.Find<TextBox>(form, "keyText").Text);

            Ui.Find<TextBox>(form, "keyText").Text = string.Empty;
            Clipboard.SetText("ZZZZZZZZ99999999");
            // Ctrl+V and Ctrl+C reaching the form's OnKeyDown are expected to paste into the key
            // box and copy the fingerprint, the same as the buttons.
            Ui.Call(form, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.V));
            Assert.Equal("ZZZZZZZZ99999999", Ui.Find<TextBox>(form, "keyText").Text);
            Ui.Call(form, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.C));
            Assert.Equal(LicenseManager.GetFingerprint(), Clipboard.GetText());
        });
    }

    [Fact]
    public void A4_ConnectionTestFillsProxyFieldsFromTheSystemProxy()
    {
        WithForm(form =>
        {
            var host = Ui.Find<TextBox>(form, "proxyHostTextBox");
            // The stale value must be overwritten. The expected text is the host of the system
            // proxy for the selected server on port 80. It is empty when GetProxy returns the
            // address itself, which is how the default proxy reports that no proxy applies.
            host.Text = "stale.example";
            Ui.Find<TabControl>(form, "tabControl1").SelectedIndex = 1;
            Ui.Find<Button>(form, "testProxyButton").PerformClick();
            var dummy = new Uri("http://" + Launcher.SelectedServer.Host + ":80");
            Uri proxy = WebRequest.DefaultWebProxy.GetProxy(dummy);
            Assert.Equal(dummy.Equals(proxy) ? string.Empty : proxy.Host, host.Text);
            Assert.True(form.Enabled);
        });
    }

    [Fact]
    public void A5_ApplyShowsEachNoticeAndTheStandInRefusal()
    {
        WithForm(form =>
        {
            var key = Ui.Find<TextBox>(form, "keyText");
            var proxyHost = Ui.Find<TextBox>(form, "proxyHostTextBox");
            var proxyPort = Ui.Find<TextBox>(form, "proxyPortTextBox");
            var apply = Ui.Find<Button>(form, "applyButton");
            // Assert.Single fails the click unless exactly one text comes back, and returns that
            // text for comparison.
            Func<string> click = () => Assert.Single(Ui.AnswerMessageBoxes(apply.PerformClick));

            // Each step corrects the field the previous step complained about, so the next check
            // is reached: empty key, malformed key, bad proxy host, then proxy port.
            key.Text = string.Empty;
            Assert.Equal(Messages.WarningComponentKeyIsNotProvided, click());
            key.Text = "SHORT";
            Assert.Equal(string.Format(Messages.WarningComponentKeyHasInvalidValue, Environment.NewLine), click());
            key.Text = "ABCDEFGH12345678";
            proxyHost.Text = "bad host!";
            Assert.Equal(Messages.ErrorProxyAddressHasInvalidValue, click());
            proxyHost.Text = "127.0.0.1";
            // Port 0 is expected to count as out of range.
            proxyPort.Text = "0";
            Assert.Equal(Messages.ErrorProxyPortOutOfRange, click());
            Assert.True(form.Enabled);

            // With both proxy fields cleared, the message must carry the local server's 403 reason
            // text. The form must be enabled again and no licence file may appear.
            proxyHost.Text = string.Empty;
            proxyPort.Text = string.Empty;
            Assert.StartsWith("Activation refused", click());
            Assert.True(form.Enabled);
            Assert.False(File.Exists(Settings.Default.LicensePath));
        });
    }

    [Fact]
    public void A6_LicenceForAnotherProductIsInvalidAndGarbageIsUnavailable()
    {
        // A readable licence for another product must give the invalid status, naming the full
        // edition.
        OtherProductLicense().Save(Settings.Default.LicensePath);
        WithForm(form =>
        {
            string status = Ui.Find<Label>(form, "messageLabel").Text;
            Assert.StartsWith(Resources.StatusInvalid, status);
            Assert.Contains(Launcher.EditionsById[License.EditionFull].ComponentName, status);
        });
        // Eight arbitrary bytes that cannot be read as a licence must give the check-failed status
        // instead.
        File.WriteAllBytes(Settings.Default.LicensePath, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
        WithForm(form => Assert.StartsWith(Resources.StatusCheckFailed, Ui.Find<Label>(form, "messageLabel").Text));
    }

    [Fact]
    public void A7_CancelCloses()
    {
        WithForm(form =>
        {
            // Cancel is expected to leave the form hidden.
            Ui.Find<Button>(form, "cancelButton").PerformClick();
            Ui.Pump();
            Assert.False(form.Visible);
        });
    }

    [Fact]
    public void ActivateIsRefusedByTheStandInAndFailsWhenNothingAnswers()
    {
        string error;
        // The configured URL points at the local server, so Activate must return false with that
        // server's refusal reason in error.
        Assert.False(Launcher.Activate(null, "ABCDEFGH12345678", out error));
        Assert.StartsWith("Activation refused", error);

        // A port that was just freed has no listener, so the request cannot connect. Activate must
        // still return false with a non-empty error and write no licence.
        Settings.Default.ActivationServiceUrl = "http://127.0.0.1:" + FreePort() + "/";
        Assert.False(Launcher.Activate(null, "ABCDEFGH12345678", out error));
        Assert.False(string.IsNullOrEmpty(error));
        Assert.False(File.Exists(Settings.Default.LicensePath));
    }
}
