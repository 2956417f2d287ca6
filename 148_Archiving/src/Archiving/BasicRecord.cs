/*
 * Empty internal record type with only a parameterless constructor and no state.
 */
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
    internal class BasicRecord {
        #region Methods

        public BasicRecord() {
        }

        #endregion
    }
}
