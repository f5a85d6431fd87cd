using System.Resources;
using System.Globalization;
using System.Diagnostics;
using System.ComponentModel;
using System.CodeDom.Compiler;

namespace ComponentOwl.Activator.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceManager;
        private static CultureInfo resourceCulture;
        internal Resources()
        {
        }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager Manager
        {
            get
            {
                if (object.ReferenceEquals(resourceManager, null))
                {
                    resourceManager = new ResourceManager(Strings.a(0xA768), typeof(Resources).Assembly);
                }
                return resourceManager;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        internal static string TitleSuffix { get { return " Activation"; } }
        internal static string StatusNotActivated { get { return "Not activated"; } }
        internal static string StatusCheckFailed { get { return "Licence check unavailable"; } }
        internal static string StatusInvalid { get { return "Licence invalid"; } }
        internal static string UnknownComponent { get { return "Unknown edition"; } }
        internal static string OpenBracket { get { return " ("; } }
        internal static string RightBracket { get { return ") "; } }
        internal static string KeyIsNotRequired { get { return "No key is required"; } }
        internal static string KeyIs32BitOnly { get { return "32-bit only, no key"; } }
        internal static string DomainLabel { get { return "Domain:"; } }
    }
}
