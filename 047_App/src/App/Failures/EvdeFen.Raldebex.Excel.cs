/*
 * Declares a sealed BaseRecord subtype with no members of its own.
 */
namespace App.Failures {
    internal sealed class SealedRecord : BaseRecord {
        /// <summary>
        /// Forwards both arguments unchanged to the base constructor.
        /// </summary>
        public SealedRecord(string name, ColumnNode node) : base(name, node) {
        }
    }
}
