/*
 * Plain set of public parse flags, strings and format lists with defaults; it has no behaviour, so
 * callers read and write the fields directly.
 */
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
    internal class ParseOptions2 {
        public ParseOptions2() {
        }

        public bool UseCulture = true;
        public bool TrimValues = true;
        public bool IgnoreCase = true;
        public bool AllowEmpty = true;
        public bool StrictMode = true;
        public bool SkipNulls = true;
        public bool ValidateRange = true;
        public bool Normalize = true;
        public bool Verbose = false;
        public bool IncludeFraction = true;
        public bool ThrowOnError = false;
        public bool KeepSpaces = false;
        /// <summary>
        /// Separator and both format lists default to empty values, not null.
        /// </summary>
        public string Separator = "";
        public string[] AcceptedFormats = new string[0];
        public string[] RejectedFormats = new string[0];
        public bool Enabled = true;
    }
}
