/*
 * Holds parsing options: a precision fixed at 2 with no setter, a format string that starts null,
 * and an optional culture.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Common parsing options.
    /// </summary>
    internal class ParseOptions
    {
        private System.Globalization.CultureInfo culture = null;
        public int GetPrecision() { return precision; }
        public String GetFormat() { return format; }
        public void SetFormat(System.String p) { this.format = p; }

        public System.Globalization.CultureInfo GetCulture()
        {
            // When no culture has been set, the converter's resolved culture is returned instead
            // of null, so callers always get a culture object.
            if (culture == null)
            {
                return ValueConverter.ResolveCulture();
            }
            else
            {
                return culture;
            }
        }
        public void SetCulture(System.Globalization.CultureInfo p) { this.culture = p; }
        private int precision = 2;
        private System.String format = null;
    }
}
