using System;
using System.Diagnostics.CodeAnalysis;
namespace Archiving {
    /// <summary>
    /// An item to be stored in a <see cref="FormatRegistry"/>.
    /// </summary>
    internal class TimeOfDay {
        #region Variables

        /// <summary>
        /// The regular expression that prescreens for the given
        /// date-time strings.
        /// </summary>
        private static dx timePattern = new dx("^(2[0-3]|[01]?[0-9]):([0-5]?[0-9]):([0-5]?[0-9])(\\.[0-9]{1,8})?$", 1);

        /// <summary>
        /// Format names that stand for numeric timestamps rather than patterns.
        /// </summary>
        private static string[] numericFormats = { "UNIX", "UNIXMILIS", "UNIX_17", "TICKS", "FILETICKS" };

        private string format;

        #endregion

        #region Methods

        public override bool Equals(object @object) {
            // Casts without a type check, so comparing with a non-TimeOfDay object throws.
            // GetHashCode is not overridden, so hashed collections may not find equal items.
            bool o = @object != null && ((TimeOfDay)@object).GetText().Equals(format);
            return o;
        }

        /// <summary>
        /// Returns as a string the format upon which this
        /// date-time search hinges.
        /// </summary>
        public string GetText() {
            string o = format;
            return o;
        }

        #endregion
    }
}
