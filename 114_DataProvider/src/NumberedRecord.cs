/*
 * Adds nothing to RecordBase; its constructor passes both arguments through unchanged.
 */
namespace DataProvider {
	internal sealed class NumberedRecord : RecordBase {
		public NumberedRecord(int databaseType, string existingConnectionString) : base(databaseType, existingConnectionString) {
		}
	}
}
