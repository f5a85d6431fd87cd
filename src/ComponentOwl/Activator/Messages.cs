/*
 * Holds the activation dialog's fixed texts and its fonts. Texts containing {0} are format strings
 * that need an argument before they are shown.
 */
using System.Drawing;

namespace ComponentOwl.Activator
{
    /// <summary>Texts of the activation dialog's status bar and message boxes.</summary>
    internal static class Messages
    {
        public const string StatusTestingProxy = "Testing the connection settings...";
        public const string StatusActivating = "Activating...";
        public const string StatusCheckingActivation = "Checking the activation...";
        /// <summary>
        /// {0} separates the statement from the question.
        /// </summary>
        public const string QuestionConfirmUsingNewKey = "The product is already activated.{0}Do you want to activate it with the new key?";
        public const string WarningComponentKeyIsNotProvided = "Enter an activation key.";
        public const string WarningComponentKeyHasInvalidValue = "The activation key is not valid.{0}It has 16 letters and digits.";
        public const string ProxyAddressFieldName = "Proxy address";
        public const string ErrorProxyAddressHasInvalidValue = "The proxy address is neither an IPv4 address nor a domain name.";
        public const string ErrorProxyPortOutOfRange = "The proxy port must be a number from 1 to 65535.";
        /// <summary>
        /// {0} takes the status value that was not recognised.
        /// </summary>
        public const string ActivationStatus = "Unknown activation status: {0}";
        public const string ActivationSucceeded = "The product has been activated.";
    }

    /// <summary>Fonts of the activation dialog.</summary>
    internal static class LocalizationSupport
    {
        /// <summary>The font the dialog was designed with.</summary>
        public static Font GetDesignerFont()
        {
            // Each call returns a new 8.25 point Font, which the caller owns.
            return new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
        }

        public static Font GetFontWithVariant(FontStyle style)
        {
            // Keeps the designer font's family and size and changes only the style.
            return new Font(GetDesignerFont(), style);
        }
    }
}
