/*
 * Stores a flat name-to-value copy of selected job settings so that a later request can restore
 * them. The copy is saved to, read from and removed from the object that DbTypeMapper.kU returns
 * for a connection context, under the key bigquery_retry. CaptureJobSettings copies named single
 * values and indexed lists out of a ConfigRecord, and SetSetting adds single values directly.
 * ApplyTo writes every stored pair back into a record.
 */
namespace BigQueryConnector {
	internal class RetrySettings : StreamStateBase {
		private readonly int readLimit;
		// settings kept for a retried request
		private NameMap<string, string> settings;

		public RetrySettings(int readLimit) {
			this.readLimit = readLimit;
			settings = new NameMap<string, string>();
		}

		public static RetrySettings FromContext(ConnectionContext context) {
			// The cast throws InvalidCastException if an object of another type is stored under
			// the key.
			RetrySettings result = (RetrySettings)DbTypeMapper.kU(context).BZ("bigquery_retry");
			return result;
		}

		public static void RemoveFrom(ConnectionContext context) {
			DbTypeMapper.kU(context).dw("bigquery_retry");
		}

		public void SaveTo(ConnectionContext context) {
			DbTypeMapper.kU(context).aq("bigquery_retry", this);
		}

		// temporary config storage functions
		public void CaptureJobSettings(ConfigRecord record) {
			CaptureString(record, "ReadLimit");
			CaptureString(record, "JobId");
			CaptureString(record, "Region");
			CaptureString(record, "DestinationTable");
			CaptureString(record, "BillingProjectId");
			CaptureString(record, "DataProjectId");

			CaptureArray(record, "TypeOverrideAlias");
			CaptureArray(record, "TypeOverrideType");
			CaptureArray(record, "KeyColumns");

			CaptureArray(record, "FieldSchemaMeta");
			CaptureArray(record, "TypeSchemaMeta");
			CaptureArray(record, "ModeSchemaMeta");
			CaptureArray(record, "ArraySchemaMeta");
			CaptureArray(record, "FieldQueryMeta");
			CaptureArray(record, "TableQueryMeta");
			CaptureArray(record, "ColumnQueryMeta");
			CaptureArray(record, "KeyIndexQueryMeta");
		}

		public void SetSetting(string name, string value) {
			settings.X(name, value);
		}

		// stores a single setting
		public void CaptureString(ConfigRecord record, string name) {
			settings.X(name, record.qV(name));
		}

		public void CaptureArray(ConfigRecord record, string name) {
			// count number of indexed properties
			int count = record.qe(name);
			if (count == 0)
				return;
			for (int index = 0; index < count; index++) {
				// Entries are numbered from 1, so three KeyColumns values are stored as
				// KeyColumns#1, KeyColumns#2 and KeyColumns#3. A list with no values stores
				// nothing.
				string key = string.Concat(name, "#", (index + 1));
				settings.X(key, record.dl(name, index));
			}
		}

		public int GetReadLimit() {
			int limit = readLimit;
			return limit;
		}

		/// <summary>
		/// Every stored pair is written back, including the indexed name#n keys produced by
		/// CaptureArray.
		/// </summary>
		public void ApplyTo(ConfigRecord record) {
			DictionaryCursor cursor = StringUtils.Mu<string, string>(settings);
			while (cursor.go()) {
				string key = (string)cursor.gd();
				record.dV(key, settings.X(key));
			}
		}

		public void Validate() {}
	}
}
