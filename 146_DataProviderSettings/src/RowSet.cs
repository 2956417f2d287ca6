/*
 * Keyed set built with a value type that skips the formatted-text conversion, so keys are stored
 * and found exactly as given.
 */
using DataProviderSettings;
namespace DataProviderSettings {
    /// <summary>File: DataProviderSettings.RowSet.cs.</summary>
    internal sealed class RowSet : KeyedSet {
        public RowSet() : base (-99)

        {
        }


        public override bool ContainsKeyOf(ILeaf key)

        {

            bool found = ContainsKey(key);
            return found;
        }
    }
}
