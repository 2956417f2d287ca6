/*
 * Holds four enum-related strings (values, enum descriptions, descriptions, and the text set by
 * SetGoogleEnumDescriptions) plus a vendor-extension map. The class has only setters, so the
 * stored strings are never read within it.
 */
namespace fn220P
{
    internal class EnumDescriptor
    {
        /// <summary>The enum values.</summary>
        private string enumValues;

        /// <summary>The enumDescriptions.</summary>
        private string enumDescriptions;

        /// <summary>The descriptions.</summary>
        private string descriptions;

        /// <summary>The x google enum descriptions.</summary>
        private string googleEnumDescriptions;

        /// <summary>
        /// Each setter overwrites its field, with no validation or parsing of the string.
        /// </summary>
        public void SetEnumValues(string value)
        {
            enumValues = value;
        }

        public void SetEnumDescriptions(string value)
        {
            enumDescriptions = value;
        }

        public void SetDescriptions(string value)
        {
            this.descriptions = value;
        }

        public void SetGoogleEnumDescriptions(string value)
        {
            googleEnumDescriptions = value;
        }

        /// <summary>Holds definable vendor extensions.</summary>
        private kuf<string, object> vendorExtensions = new kuf<string, object>();
    }
}
