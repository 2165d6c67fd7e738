/*
 * Exposes the program's embedded resources through one ResourceManager. Each property looks up its
 * own name in the culture given by Culture, so an image or text is read again on every access
 * rather than kept.
 */
using System.Globalization;
using System.Resources;
using DevExpress.Utils.Svg;

namespace SimplePacking.Properties
{
    /// <summary>
    /// The program's resources (Resources.resx): toolbar art and message texts.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager mS_resourceManager;

        /// <summary>
        /// Created on first access and then reused. The base name must match the embedded resource
        /// name, or each lookup throws MissingManifestResourceException.
        /// </summary>
        internal static ResourceManager ResourceManager => mS_resourceManager ?? (mS_resourceManager = new ResourceManager("SimplePacking.Properties.Resources", typeof(Resources).Assembly));

        /// <summary>
        /// Null, which is the default, makes every lookup use the current thread's UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// GetObject returns null for a name it does not find, and the cast then gives null instead
        /// of throwing.
        /// </summary>
        internal static SvgImage Shape => (SvgImage)ResourceManager.GetObject(nameof(Shape), Culture);

        internal static SvgImage SpecialSymbols => (SvgImage)ResourceManager.GetObject(nameof(SpecialSymbols), Culture);

        internal static SvgImage Ruler => (SvgImage)ResourceManager.GetObject(nameof(Ruler), Culture);

        internal static SvgImage Highlight => (SvgImage)ResourceManager.GetObject(nameof(Highlight), Culture);

        internal static string Confirm => ResourceManager.GetString(nameof(Confirm), Culture);

        internal static string FormulaEditorForm_Confirm => ResourceManager.GetString(nameof(FormulaEditorForm_Confirm), Culture);

        internal static string RemoteLicenseProvider_CantLoadData => ResourceManager.GetString(nameof(RemoteLicenseProvider_CantLoadData), Culture);

        internal static string RemoteLicenseProvider_CantBind => ResourceManager.GetString(nameof(RemoteLicenseProvider_CantBind), Culture);
    }
}
