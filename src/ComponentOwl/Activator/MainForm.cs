/*
 * Shows a licence activation dialog where the user picks an edition, reads the machine
 * fingerprint, enters a key and optionally a proxy, then asks Launcher to activate. OnLoad fills
 * the edition list from Launcher.EditionsById, and OnShown loads the stored licence state through
 * LoadActivationState before the first UpdateForm. The fields status, systemKey and lastKey are
 * shared state: the load and key-change paths write them, and UpdateForm turns them into control
 * contents. Long steps on the UI thread are bracketed by ApplyStatus and ResetCursor, which
 * disable and then re-enable the whole form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Forms;
using ComponentOwl.Core.Services.Activation;
using ComponentOwl.Activator.Properties;

namespace ComponentOwl.Activator
{
	public class MainForm : Form
	{
		private const String Caption = @"Activator";

		private const String ipV4AddressPattern = @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$";
		/// <summary>
		/// Matches one or more dot-separated labels of letters, digits and hyphens, where a hyphen
		/// may not start or end a label; "proxy.local" matches and "-proxy" does not.
		/// </summary>
		private const String domainNamePattern = @"^(([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]*[a-zA-Z0-9])\.)*([A-Za-z0-9]|[A-Za-z0-9][A-Za-z0-9\-]*[A-Za-z0-9])$";

		/// <summary>
		/// Fingerprint from LicenseManager.GetFingerprint, refreshed by every LoadActivationState
		/// call; UpdateForm shows it in the read-only box and CopyText copies it.
		/// </summary>
		private String systemKey;
		/// <summary>
		/// Written only by LoadActivationState; UpdateForm maps it to label text and colour, and
		/// OnApplyButton asks for confirmation when it is Valid.
		/// </summary>
		private ActivationState status;
		/// <summary>
		/// Null until the user types a key; UpdateForm writes it back into the key box whenever an
		/// edition with id 3 or above is selected.
		/// </summary>
		private String lastKey;
		private Boolean loading;

		/// <summary>
		/// Editions with an id below 3 never take a key; UpdateForm shows a fixed notice in the key
		/// box for ids 1 and 2 instead of the stored key.
		/// </summary>
		private Boolean ProductCanBeActivated =>
			((ComponentRecord)this.product.SelectedItem).ComponentId >= 3;

		/// <summary>
		/// The paste button is enabled, and Ctrl+V is accepted, only when the edition takes a key
		/// and the clipboard text, upper-cased, passes the serial-number check.
		/// </summary>
		private Boolean IsValidKey =>
			ProductCanBeActivated &&
			Clipboard.ContainsText() &&
			License.IsValidSerialNumber(Clipboard.GetText().ToUpperInvariant());

		/// <summary>
		/// InitializeComponent only builds the controls and wires their events; the edition list
		/// and licence state are filled later, in OnLoad and OnShown.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			// While the combo box is being filled, setting SelectedIndex raises
			// SelectedIndexChanged. The flag keeps OnUpdateForm from running UpdateForm before the
			// activation state is loaded.
			loading = true;
			Font = LocalizationSupport.GetDesignerFont();
			Text = Launcher.Activation.Name + Resources.TitleSuffix;
			// BeginUpdate and EndUpdate suspend list repainting while all editions are added.
			product.BeginUpdate();
			int selected = 0;
			foreach (ComponentRecord componentRecord in Launcher.EditionsById.Values)
			{
				product.Items.Add(componentRecord);
				// This preselects the edition whose id equals Launcher.DefaultEditionId. If none matches,
				// the first entry stays selected.
				if (componentRecord.ComponentId == Launcher.DefaultEditionId)
					selected = product.Items.Count - 1;
			}
			// With a single edition there is nothing to choose, so the list is shown but locked.
			product.Enabled = Launcher.EditionsById.Count > 1;
			product.SelectedIndex = selected;
			product.EndUpdate();
			applyButton.Font = LocalizationSupport.GetFontWithVariant(FontStyle.Bold);
			loading = false;
			// base.OnLoad raises the Load event only after the list and fonts are set up.
			base.OnLoad(e);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The licence is checked once the form is visible, so the status-bar message and the
			// disabled form are seen during the check.
			LoadActivationState();
			UpdateForm();
		}

		/// <summary>
		/// Rerunning UpdateForm on every activation re-evaluates IsValidKey, so the paste button
		/// reflects text copied in another window while this one was in the background.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			UpdateForm();
		}

		/// <summary>
		/// KeyPreview is set in InitializeComponent, so the form sees these keys before the focused
		/// control does. Only Ctrl alone matches, so Ctrl+Shift+V falls through. Ctrl+C always
		/// copies the system key, whatever control has focus.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.Modifiers)
			{
				case Keys.Control:
				{
					switch (e.KeyCode)
					{
						case Keys.C: CopyText(); e.Handled = true; break;
						case Keys.V: PasteText(); e.Handled = true; break;
					}
					break;
				}
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Clicking the read-only fingerprint box selects all of its text for manual copying.
		/// </summary>
		void OnKeySelect(Object sender, EventArgs e)
		{
			activationInfoText.SelectAll();
		}

		void OnCopyText(Object sender, EventArgs e)
		{
			CopyText();
		}

		void OnPasteText(Object sender, EventArgs e)
		{
			PasteText();
		}

		void OnUpdateForm(Object sender, EventArgs e)
		{
			if (!loading)
				UpdateForm();
		}

		/// <summary>
		/// The key is remembered only for editions that take one, so the notices written into the
		/// key box for ids 1 and 2 never overwrite it. Switching back to such an edition then
		/// restores the typed key.
		/// </summary>
		void OnKeyStringChanged(Object sender, EventArgs e)
		{
			if (ProductCanBeActivated)
				lastKey = keyText.Text;
		}

		/// <summary>
		/// No request is sent here; the host, port and credential fields are only filled from the
		/// system proxy and default credential settings, between ApplyStatus and ResetCursor.
		/// </summary>
		void OnTestProxyClicked(Object sender, EventArgs e)
		{
			ApplyStatus(Messages.StatusTestingProxy);
			const String DummyUrlString = @"http://{0}:80";
			// This builds a port-80 URL to the activation host only to ask the system proxy
			// settings which proxy it would use. If GetProxy returns the same URI, requests go
			// direct and the proxy fields are cleared.
			Uri dummy = new Uri(string.Format(DummyUrlString, Launcher.SelectedServer.Host));
			Uri proxy = WebRequest.DefaultWebProxy.GetProxy(dummy);
			if (!dummy.Equals(proxy))
			{
				proxyHostTextBox.Text = proxy.Host;
				proxyPortTextBox.Text = proxy.Port.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				proxyHostTextBox.Text = String.Empty;
				proxyPortTextBox.Text = String.Empty;
			}
			// Fills the domain, user name and password boxes from the process's default network
			// credentials.
			NetworkCredential credential = CredentialCache.DefaultNetworkCredentials;
			if (credential != null)
			{
				proxyDomainTextBox.Text = credential.Domain;
				usernameTextBox.Text = credential.UserName;
				proxyPasswordTextBox.Text = credential.Password;
			}
			else
			{
				proxyDomainTextBox.Text = String.Empty;
				usernameTextBox.Text = String.Empty;
				proxyPasswordTextBox.Text = String.Empty;
			}
			ResetCursor();
		}

		void OnProxyAuthorizationChanged(Object sender, EventArgs e)
		{
			UpdateForm();
		}

		void OnApplyButton(Object sender, EventArgs e)
		{
			// A working licence is replaced only after the user confirms. Any answer but Yes
			// leaves it untouched.
			if (status == ActivationState.Valid &&
			    MessageBox.Show(String.Format(Messages.QuestionConfirmUsingNewKey, Environment.NewLine),
			                    Caption,
			                    MessageBoxButtons.YesNo,
			                    MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			// The key is upper-cased before both checks and before it is sent, so lower-case input
			// is accepted. After this point, every early return calls ResetCursor, because
			// ApplyStatus has disabled the form.
			String key = keyText.Text.ToUpperInvariant();
			if (String.IsNullOrEmpty(key))
			{
				MessageBox.Show(Messages.WarningComponentKeyIsNotProvided, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			if (!License.IsValidSerialNumber(key))
			{
				MessageBox.Show(String.Format(Messages.WarningComponentKeyHasInvalidValue, Environment.NewLine), Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			ApplyStatus(Messages.StatusActivating);
			WebProxy proxy;
			String error = String.Empty;
			// An empty host means no proxy: null is passed to Launcher.Activate.
			if (!String.IsNullOrEmpty(proxyHostTextBox.Text))
			{
				String proxyHost = proxyHostTextBox.Text;
				// The host is accepted if either pattern matches. The box then shows a fixed
				// message, not the text collected in error.
				if (!TextValidation.Matches(proxyHost, ipV4AddressPattern, Messages.ProxyAddressFieldName, ref error) &&
				    !TextValidation.Matches(proxyHost, domainNamePattern, Messages.ProxyAddressFieldName, ref error))
				{
					MessageBox.Show(Messages.ErrorProxyAddressHasInvalidValue, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
					ResetCursor();
					return;
				}
				// For example, "8080" gives 8080, while "0", "70000" or "abc" show the range
				// error.
				Int32 proxyPort;
				// An empty port means 80. Anything else must parse with invariant culture into the
				// range 1 to 65535.
				if (String.IsNullOrEmpty(proxyPortTextBox.Text))
					proxyPort = 80;
				else if (!Int32.TryParse(proxyPortTextBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out proxyPort) ||
				         proxyPort < 1 || proxyPort > 65535)
				{
					MessageBox.Show(Messages.ErrorProxyPortOutOfRange, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
					ResetCursor();
					return;
				}
				proxy = new WebProxy(proxyHostTextBox.Text, proxyPort);
				// Without the authentication box ticked, the proxy gets the process's default
				// credentials, and the username, password and domain fields are ignored.
				if (proxyAuthorizationCheckBox.Checked)
					proxy.Credentials = new NetworkCredential(usernameTextBox.Text, proxyPasswordTextBox.Text, proxyDomainTextBox.Text);
				else
					proxy.Credentials = CredentialCache.DefaultCredentials;
			}
			else
				proxy = null;
			MessageBoxIcon icon;

			// On success or failure, the text written to error is shown to the user. The state is
			// reloaded only on success so the status label reflects the new licence.
			if (Launcher.Activate(proxy, key, out error))
			{
				LoadActivationState();
				icon = MessageBoxIcon.Information;
			}
			else
				icon = MessageBoxIcon.Warning;
			MessageBox.Show(error, Caption, MessageBoxButtons.OK, icon);
			UpdateForm();
			ResetCursor();
		}

		void OnCancelButton(Object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// This rebuilds every state-dependent control from status, lastKey, systemKey and the
		/// selected edition. It is called after loading, activation, reactivation of the window and
		/// edition changes.
		/// </summary>
		private void UpdateForm()
		{
			// Builds the status label first, then the fingerprint and key box, then the enabled
			// states that depend on the clipboard and the authentication box.
			Color foreColor;
			String text;
			switch (status)
			{
				case ActivationState.NotActivated: text = Resources.StatusNotActivated; foreColor = Color.DimGray; break;
				case ActivationState.CheckFailed: text = Resources.StatusCheckFailed; foreColor = Color.DarkOrange; break;
				case ActivationState.Invalid: text = Resources.StatusInvalid; foreColor = Color.DarkRed; break;
				case ActivationState.Valid: text = String.Empty; foreColor = Color.DarkGreen; break;
				// Any ActivationState value without a case here throws, so a new state needs its
				// own text and colour.
				default: throw new ApplicationException(String.Format(Messages.ActivationStatus, status));
			}
			// Licence details are added only when LicenseManager.Current is non-null. Otherwise
			// the label shows just the status text, which is empty for Valid.
			if (LicenseManager.Current != null)
			{
				License license = LicenseManager.Current;
				// A licence for an edition id not in the server list is still shown, under a
				// generic name.
				String componentName = Launcher.EditionsById.ContainsKey(license.EditionCode)
					? Launcher.EditionsById[license.EditionCode].ComponentName
					: Resources.UnknownComponent;
				// IssuedAt is converted by TimestampConverter and shown as a short date and time
				// in the current culture.
				DateTime issuedAt = TimestampConverter.ToDateTime(license.IssuedAt);

				// When there is a status text, the licence details are appended after it. A valid
				// licence has no status text, so only the details appear.
				if (text.Length != 0)
					text += Resources.OpenBracket;
				text += Launcher.Activation.Name + Resources.RightBracket + license.LicensedSeats.ToString(CultureInfo.InvariantCulture) +
				        Environment.NewLine + componentName + Environment.NewLine +
				        issuedAt.ToShortDateString() + Resources.RightBracket + issuedAt.ToShortTimeString();
			}
			messageLabel.ForeColor = foreColor;
			messageLabel.Text = text;
			activationInfoText.Text = systemKey;
			// The cast assumes an item is selected, which OnLoad ensures by setting SelectedIndex.
			switch (((ComponentRecord)product.SelectedItem).ComponentId)
			{
				case 1:
				{
					keyText.Enabled = false;
					keyText.Text = Resources.KeyIsNotRequired;
					keyTextBackground.Visible = false;
					break;
				}
				case 2:
				{
					keyText.Enabled = false;
					keyText.Text = Resources.KeyIs32BitOnly;
					keyTextBackground.Visible = false;
					break;
				}
				default:
				{
					keyText.Enabled = true;
					keyText.Text = this.lastKey;
					keyTextBackground.Visible = true;
					break;
				}
			}
			// keyTextImage is the button wired to OnPasteText, so it is clickable only when the
			// clipboard holds a key the selected edition can take.
			keyTextImage.Enabled = IsValidKey;
			// The user name, password and domain boxes can be edited only while the authentication
			// box is ticked; OnProxyAuthorizationChanged reruns this method when it toggles.
			groupProxy.Enabled = proxyAuthorizationCheckBox.Checked;
		}

		/// <summary>
		/// Sets systemKey and status and nothing else; callers run UpdateForm afterwards to show
		/// the result.
		/// </summary>
		private void LoadActivationState()
		{
			ApplyStatus(Messages.StatusCheckingActivation);
			systemKey = LicenseManager.GetFingerprint();
			// With no licence file, nothing is validated and the state becomes NotActivated. Only
			// ActivationException is mapped to CheckFailed, and any other exception propagates to
			// the caller.
			if (File.Exists(Launcher.Activation.LicensePath))
			{
				try
				{
					// The licence is validated against the edition currently selected, so changing
					// the selection alone does not recheck it; only startup and a successful
					// activation reload it.
					status = LicenseManager.ValidateLicense(License.Load(Launcher.Activation.LicensePath), Launcher.Activation.ProductCode, ((ComponentRecord)product.SelectedItem).ComponentId, Launcher.Activation.MajorVersion) ? ActivationState.Valid : ActivationState.Invalid;
				}
				catch (ActivationException)
				{
					status = ActivationState.CheckFailed;
				}
			}
			else
				status = ActivationState.NotActivated;
			ResetCursor();
		}

		void CopyText()
		{
			Clipboard.SetText(activationInfoText.Text);
		}

		/// <summary>
		/// The raw clipboard text is inserted without upper-casing; OnApplyButton upper-cases it
		/// later, so a lower-case key still passes.
		/// </summary>
		void PasteText()
		{
			if (!IsValidKey)
				return;
			keyText.Text = Clipboard.GetText();
		}

		/// <summary>
		/// This disables the whole form and repaints at once, because the work that follows runs on
		/// the UI thread and would otherwise block painting. Every path that calls it must end with
		/// ResetCursor, or the form stays disabled.
		/// </summary>
		void ApplyStatus(string message)
		{
			// The label text is set before the repaint so the message is visible while the form is
			// disabled.
			this.toolStripStatusLabel1.Text = message;
			Enabled = false;
			Invalidate();
			Update();
		}

		/// <summary>
		/// Undoes ApplyStatus: it clears the status text, re-enables the form and repaints at once.
		/// </summary>
		void ResetCursor()
		{
			this.toolStripStatusLabel1.Text = string.Empty;
			Enabled = true;
			Invalidate();
			Update();
		}

		/// <summary>
		/// Holds the tooltip component, so it is released by Dispose.
		/// </summary>
		System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage activationTabPage;
		private System.Windows.Forms.TextBox keyText;
		private System.Windows.Forms.ComboBox product;
		private System.Windows.Forms.Label keyTextProduct;
		private System.Windows.Forms.Label keyTextName;
		private System.Windows.Forms.TextBox activationInfoText;
		private System.Windows.Forms.Label activationInfoTextName;
		private System.Windows.Forms.Label messageLabel;
		private System.Windows.Forms.Label activationPictureName;
		private System.Windows.Forms.TabPage connectionTabPage;
		private System.Windows.Forms.TextBox proxyHostTextBox;
		private System.Windows.Forms.Label proxyHostTextBoxName;
		private System.Windows.Forms.Button testProxyButton;
		private System.Windows.Forms.TextBox proxyDomainTextBox;
		private System.Windows.Forms.Label proxyDomainTextBoxName;
		private System.Windows.Forms.TextBox proxyPortTextBox;
		private System.Windows.Forms.Label proxyPortTextBoxName;
		private System.Windows.Forms.TextBox proxyPasswordTextBox;
		private System.Windows.Forms.Label proxyPasswordTextBoxName;
		private System.Windows.Forms.TextBox usernameTextBox;
		private System.Windows.Forms.Label proxyAddressTextBoxName;
		private System.Windows.Forms.CheckBox proxyAuthorizationCheckBox;
		private System.Windows.Forms.Button applyButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button keyTextPasteImage;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private System.Windows.Forms.Label keyTextBackground;
		private System.Windows.Forms.Panel groupProxy;
		private System.Windows.Forms.Button keyTextImage;

		/// <summary>
		/// Disposes the component container only when called from Dispose, not from a finaliser,
		/// then lets the base form release its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and lays out both tab pages and wires the handlers. keyTextImage click goes to
		/// OnPasteText, keyTextPasteImage click to OnCopyText, key box text changes to
		/// OnKeyStringChanged and edition changes to OnUpdateForm. The apply button is the
		/// AcceptButton, so Enter runs OnApplyButton. The cancel button is the CancelButton, so
		/// Escape triggers it.
		/// </summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.activationTabPage = new System.Windows.Forms.TabPage();
			this.keyTextImage = new System.Windows.Forms.Button();
			this.keyTextBackground = new System.Windows.Forms.Label();
			this.keyTextPasteImage = new System.Windows.Forms.Button();
			this.keyText = new System.Windows.Forms.TextBox();
			this.product = new System.Windows.Forms.ComboBox();
			this.keyTextProduct = new System.Windows.Forms.Label();
			this.keyTextName = new System.Windows.Forms.Label();
			this.activationInfoText = new System.Windows.Forms.TextBox();
			this.activationInfoTextName = new System.Windows.Forms.Label();
			this.messageLabel = new System.Windows.Forms.Label();
			this.activationPictureName = new System.Windows.Forms.Label();
			this.connectionTabPage = new System.Windows.Forms.TabPage();
			this.groupProxy = new System.Windows.Forms.Panel();
			this.proxyDomainTextBoxName = new System.Windows.Forms.Label();
			this.proxyPasswordTextBox = new System.Windows.Forms.TextBox();
			this.proxyDomainTextBox = new System.Windows.Forms.TextBox();
			this.proxyPasswordTextBoxName = new System.Windows.Forms.Label();
			this.proxyAddressTextBoxName = new System.Windows.Forms.Label();
			this.usernameTextBox = new System.Windows.Forms.TextBox();
			this.proxyAuthorizationCheckBox = new System.Windows.Forms.CheckBox();
			this.proxyPortTextBox = new System.Windows.Forms.TextBox();
			this.proxyPortTextBoxName = new System.Windows.Forms.Label();
			this.proxyHostTextBox = new System.Windows.Forms.TextBox();
			this.proxyHostTextBoxName = new System.Windows.Forms.Label();
			this.testProxyButton = new System.Windows.Forms.Button();
			this.applyButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.tabControl1.SuspendLayout();
			this.activationTabPage.SuspendLayout();
			this.connectionTabPage.SuspendLayout();
			this.groupProxy.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			this.tabControl1.Controls.Add(this.activationTabPage);
			this.tabControl1.Controls.Add(this.connectionTabPage);
			this.tabControl1.Location = new System.Drawing.Point(16, 16);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(496, 328);
			this.tabControl1.TabIndex = 0;
			this.activationTabPage.Controls.Add(this.keyTextImage);
			this.activationTabPage.Controls.Add(this.keyTextBackground);
			this.activationTabPage.Controls.Add(this.keyTextPasteImage);
			this.activationTabPage.Controls.Add(this.keyText);
			this.activationTabPage.Controls.Add(this.product);
			this.activationTabPage.Controls.Add(this.keyTextProduct);
			this.activationTabPage.Controls.Add(this.keyTextName);
			this.activationTabPage.Controls.Add(this.activationInfoText);
			this.activationTabPage.Controls.Add(this.activationInfoTextName);
			this.activationTabPage.Controls.Add(this.messageLabel);
			this.activationTabPage.Controls.Add(this.activationPictureName);
			this.activationTabPage.Location = new System.Drawing.Point(4, 22);
			this.activationTabPage.Name = "activationTabPage";
			this.activationTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.activationTabPage.Size = new System.Drawing.Size(488, 302);
			this.activationTabPage.TabIndex = 0;
			this.activationTabPage.Text = "Activation";
			this.activationTabPage.UseVisualStyleBackColor = true;
			this.keyTextImage.Image = ((System.Drawing.Image)(resources.GetObject("keyTextImage.Image")));
			this.keyTextImage.Location = new System.Drawing.Point(384, 232);
			this.keyTextImage.Name = "keyTextImage";
			this.keyTextImage.Size = new System.Drawing.Size(24, 24);
			this.keyTextImage.TabIndex = 11;
			this.toolTip1.SetToolTip(this.keyTextImage, "The key is a string made of five parts: 11-1-4-4-4.\r\nPress Ctrl+V to paste the key" +
        " from the clipboard.");
			this.keyTextImage.UseVisualStyleBackColor = true;
			this.keyTextImage.Click += new System.EventHandler(this.OnPasteText);
			this.keyTextBackground.BackColor = System.Drawing.Color.Transparent;
			this.keyTextBackground.Location = new System.Drawing.Point(120, 256);
			this.keyTextBackground.Name = "keyTextBackground";
			this.keyTextBackground.Size = new System.Drawing.Size(96, 23);
			this.keyTextBackground.TabIndex = 10;
			this.keyTextBackground.Text = "####-#-####-####-####";
			this.keyTextBackground.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.keyTextPasteImage.Image = ((System.Drawing.Image)(resources.GetObject("keyTextPasteImage.Image")));
			this.keyTextPasteImage.Location = new System.Drawing.Point(448, 136);
			this.keyTextPasteImage.Name = "keyTextPasteImage";
			this.keyTextPasteImage.Size = new System.Drawing.Size(24, 24);
			this.keyTextPasteImage.TabIndex = 9;
			this.toolTip1.SetToolTip(this.keyTextPasteImage, "Click here to copy text from here to the clipboard.");
			this.keyTextPasteImage.UseVisualStyleBackColor = true;
			this.keyTextPasteImage.Click += new System.EventHandler(this.OnCopyText);
			this.keyText.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.keyText.Location = new System.Drawing.Point(120, 232);
			this.keyText.MaxLength = 16;
			this.keyText.Name = "keyText";
			this.keyText.Size = new System.Drawing.Size(256, 22);
			this.keyText.TabIndex = 8;
			this.keyText.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.keyText.TextChanged += new System.EventHandler(this.OnKeyStringChanged);
			this.product.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.product.FormattingEnabled = true;
			this.product.Location = new System.Drawing.Point(120, 192);
			this.product.Name = "productChoice";
			this.product.Size = new System.Drawing.Size(256, 21);
			this.product.TabIndex = 7;
			this.product.SelectedIndexChanged += new System.EventHandler(this.OnUpdateForm);
			this.keyTextProduct.BackColor = System.Drawing.Color.Transparent;
			this.keyTextProduct.Location = new System.Drawing.Point(16, 192);
			this.keyTextProduct.Name = "keyTextProduct";
			this.keyTextProduct.Size = new System.Drawing.Size(96, 23);
			this.keyTextProduct.TabIndex = 6;
			this.keyTextProduct.Text = "Product key:";
			this.keyTextProduct.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.keyTextName.BackColor = System.Drawing.Color.Transparent;
			this.keyTextName.Location = new System.Drawing.Point(16, 232);
			this.keyTextName.Name = "keyTextName";
			this.keyTextName.Size = new System.Drawing.Size(96, 23);
			this.keyTextName.TabIndex = 4;
			this.keyTextName.Text = "Activation key:";
			this.keyTextName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.activationInfoText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.activationInfoText.Location = new System.Drawing.Point(120, 136);
			this.activationInfoText.Name = "activationInfoText";
			this.activationInfoText.ReadOnly = true;
			this.activationInfoText.Size = new System.Drawing.Size(320, 20);
			this.activationInfoText.TabIndex = 3;
			this.activationInfoText.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.activationInfoText.Click += new System.EventHandler(this.OnKeySelect);
			this.activationInfoTextName.BackColor = System.Drawing.Color.Transparent;
			this.activationInfoTextName.Location = new System.Drawing.Point(16, 136);
			this.activationInfoTextName.Name = "activationInfoTextName";
			this.activationInfoTextName.Size = new System.Drawing.Size(96, 23);
			this.activationInfoTextName.TabIndex = 2;
			this.activationInfoTextName.Text = "System key:";
			this.activationInfoTextName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.messageLabel.BackColor = System.Drawing.Color.Transparent;
			this.messageLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.messageLabel.Location = new System.Drawing.Point(120, 49);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new System.Drawing.Size(256, 55);
			this.messageLabel.TabIndex = 1;
			this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.activationPictureName.BackColor = System.Drawing.Color.Transparent;
			this.activationPictureName.Location = new System.Drawing.Point(16, 48);
			this.activationPictureName.Name = "activationPictureName";
			this.activationPictureName.Size = new System.Drawing.Size(96, 23);
			this.activationPictureName.TabIndex = 0;
			this.activationPictureName.Text = "Activation status:";
			this.activationPictureName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.connectionTabPage.Controls.Add(this.groupProxy);
			this.connectionTabPage.Controls.Add(this.proxyAuthorizationCheckBox);
			this.connectionTabPage.Controls.Add(this.proxyPortTextBox);
			this.connectionTabPage.Controls.Add(this.proxyPortTextBoxName);
			this.connectionTabPage.Controls.Add(this.proxyHostTextBox);
			this.connectionTabPage.Controls.Add(this.proxyHostTextBoxName);
			this.connectionTabPage.Controls.Add(this.testProxyButton);
			this.connectionTabPage.Location = new System.Drawing.Point(4, 22);
			this.connectionTabPage.Name = "connectionTabPage";
			this.connectionTabPage.Size = new System.Drawing.Size(488, 302);
			this.connectionTabPage.TabIndex = 2;
			this.connectionTabPage.Text = "Connection";
			this.connectionTabPage.UseVisualStyleBackColor = true;
			this.groupProxy.Controls.Add(this.proxyDomainTextBoxName);
			this.groupProxy.Controls.Add(this.proxyPasswordTextBox);
			this.groupProxy.Controls.Add(this.proxyDomainTextBox);
			this.groupProxy.Controls.Add(this.proxyPasswordTextBoxName);
			this.groupProxy.Controls.Add(this.proxyAddressTextBoxName);
			this.groupProxy.Controls.Add(this.usernameTextBox);
			this.groupProxy.Location = new System.Drawing.Point(64, 184);
			this.groupProxy.Name = "groupProxy";
			this.groupProxy.Size = new System.Drawing.Size(264, 104);
			this.groupProxy.TabIndex = 20;
			this.proxyDomainTextBoxName.BackColor = System.Drawing.Color.Transparent;
			this.proxyDomainTextBoxName.Location = new System.Drawing.Point(8, 72);
			this.proxyDomainTextBoxName.Name = "proxyDomainTextBoxName";
			this.proxyDomainTextBoxName.Size = new System.Drawing.Size(80, 23);
			this.proxyDomainTextBoxName.TabIndex = 13;
			this.proxyDomainTextBoxName.Text = Resources.DomainLabel;
			this.proxyDomainTextBoxName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.proxyPasswordTextBox.Location = new System.Drawing.Point(96, 40);
			this.proxyPasswordTextBox.Name = "proxyPasswordTextBox";
			this.proxyPasswordTextBox.PasswordChar = '*';
			this.proxyPasswordTextBox.Size = new System.Drawing.Size(160, 20);
			this.proxyPasswordTextBox.TabIndex = 19;
			this.proxyDomainTextBox.Location = new System.Drawing.Point(96, 72);
			this.proxyDomainTextBox.Name = "proxyDomainTextBox";
			this.proxyDomainTextBox.Size = new System.Drawing.Size(160, 20);
			this.proxyDomainTextBox.TabIndex = 14;
			this.proxyPasswordTextBoxName.BackColor = System.Drawing.Color.Transparent;
			this.proxyPasswordTextBoxName.Location = new System.Drawing.Point(8, 40);
			this.proxyPasswordTextBoxName.Name = "proxyPasswordTextBoxName";
			this.proxyPasswordTextBoxName.Size = new System.Drawing.Size(80, 23);
			this.proxyPasswordTextBoxName.TabIndex = 18;
			this.proxyPasswordTextBoxName.Text = "Password:";
			this.proxyPasswordTextBoxName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.proxyAddressTextBoxName.BackColor = System.Drawing.Color.Transparent;
			this.proxyAddressTextBoxName.Location = new System.Drawing.Point(8, 8);
			this.proxyAddressTextBoxName.Name = "proxyAddressTextBoxName";
			this.proxyAddressTextBoxName.Size = new System.Drawing.Size(80, 23);
			this.proxyAddressTextBoxName.TabIndex = 16;
			this.proxyAddressTextBoxName.Text = "Username:";
			this.proxyAddressTextBoxName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.usernameTextBox.Location = new System.Drawing.Point(96, 8);
			this.usernameTextBox.Name = "usernameTextBox";
			this.usernameTextBox.Size = new System.Drawing.Size(160, 20);
			this.usernameTextBox.TabIndex = 17;
			this.proxyAuthorizationCheckBox.Location = new System.Drawing.Point(48, 156);
			this.proxyAuthorizationCheckBox.Name = "proxyAuthorizationCheckBox";
			this.proxyAuthorizationCheckBox.Size = new System.Drawing.Size(392, 24);
			this.proxyAuthorizationCheckBox.TabIndex = 15;
			this.proxyAuthorizationCheckBox.Text = "Proxy Server Authentication";
			this.proxyAuthorizationCheckBox.UseVisualStyleBackColor = true;
			this.proxyAuthorizationCheckBox.CheckedChanged += new System.EventHandler(this.OnProxyAuthorizationChanged);
			this.proxyPortTextBox.Location = new System.Drawing.Point(376, 100);
			this.proxyPortTextBox.Name = "proxyPortTextBox";
			this.proxyPortTextBox.Size = new System.Drawing.Size(48, 20);
			this.proxyPortTextBox.TabIndex = 12;
			this.proxyPortTextBoxName.BackColor = System.Drawing.Color.Transparent;
			this.proxyPortTextBoxName.Location = new System.Drawing.Point(320, 100);
			this.proxyPortTextBoxName.Name = "proxyPortTextBoxName";
			this.proxyPortTextBoxName.Size = new System.Drawing.Size(48, 23);
			this.proxyPortTextBoxName.TabIndex = 11;
			this.proxyPortTextBoxName.Text = "Port:";
			this.proxyPortTextBoxName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.proxyHostTextBox.Location = new System.Drawing.Point(152, 100);
			this.proxyHostTextBox.Name = "proxyHostTextBox";
			this.proxyHostTextBox.Size = new System.Drawing.Size(160, 20);
			this.proxyHostTextBox.TabIndex = 10;
			this.proxyHostTextBoxName.BackColor = System.Drawing.Color.Transparent;
			this.proxyHostTextBoxName.Location = new System.Drawing.Point(64, 100);
			this.proxyHostTextBoxName.Name = "proxyHostTextBoxName";
			this.proxyHostTextBoxName.Size = new System.Drawing.Size(80, 23);
			this.proxyHostTextBoxName.TabIndex = 9;
			this.proxyHostTextBoxName.Text = "Address:";
			this.proxyHostTextBoxName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.testProxyButton.Location = new System.Drawing.Point(48, 28);
			this.testProxyButton.Name = "testProxyButton";
			this.testProxyButton.Size = new System.Drawing.Size(392, 32);
			this.testProxyButton.TabIndex = 0;
			this.testProxyButton.Text = "Test Server Connection Settings";
			this.testProxyButton.UseVisualStyleBackColor = true;
			this.testProxyButton.Click += new System.EventHandler(this.OnTestProxyClicked);
			this.applyButton.Location = new System.Drawing.Point(16, 360);
			this.applyButton.Name = "applyButton";
			this.applyButton.Size = new System.Drawing.Size(352, 40);
			this.applyButton.TabIndex = 1;
			this.applyButton.Text = "Apply";
			this.applyButton.UseVisualStyleBackColor = true;
			this.applyButton.Click += new System.EventHandler(this.OnApplyButton);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(384, 360);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(128, 40);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.OnCancelButton);
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripStatusLabel1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 416);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(528, 22);
			this.statusStrip1.TabIndex = 3;
			this.statusStrip1.Text = "statusStrip1";
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(513, 17);
			this.toolStripStatusLabel1.Spring = true;
			this.toolStripStatusLabel1.Text = "Ready.";
			this.AcceptButton = this.applyButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(528, 438);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.applyButton);
			this.Controls.Add(this.tabControl1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Activator";
			this.tabControl1.ResumeLayout(false);
			this.activationTabPage.ResumeLayout(false);
			this.activationTabPage.PerformLayout();
			this.connectionTabPage.ResumeLayout(false);
			this.connectionTabPage.PerformLayout();
			this.groupProxy.ResumeLayout(false);
			this.groupProxy.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
