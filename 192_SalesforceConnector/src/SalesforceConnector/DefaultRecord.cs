/*
 * Builds the record's string form with a RecordFormatter, passing the record and its Level.
 */
using System.Data.Common;

namespace SalesforceConnector {
	internal class DefaultRecord : RecordBase {
		/// <summary>
		/// Starts at 1 and is read anew on each ToString call.
		/// </summary>
		internal int Level = 1;
		internal DefaultRecord() : base() {
		}
		public override string ToString() {
			RecordFormatter formatter = new RecordFormatter(this, Level);
			return formatter.ToString();
		}
	}
}
