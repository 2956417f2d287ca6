namespace QueryEngine {

	/// <summary>
	/// Decodes wal2json output.
	/// </summary>
	internal class Wal2JsonDecoder : ChangeDecoder {
		/// <summary>
		/// WAL data
		/// </summary>
		private		TypedList<ColumnSpec2> rows = null;
		
		/// <summary>
		/// Operation type (output)
		/// </summary>
		private		int operation;

		/// <summary>
		/// Loads next data set
		/// </summary>
		/// <param name="b">Raw data</param>
		public	override void SetRawText(string b) {
			this.rawText = b;
		}

		/// <summary>
		/// Decodes data and returns the operation type
		/// </summary>
		/// <returns>Operation type, 0 = insert, 1 = update, 2 = delete, 3 = none</returns>
		public	override int ReadOperation() {
			// The whole JSON record is parsed. The first row with a change_kind decides the
			// operation. If no row has one, the result is 3, which the reader always skips.
			JsonRequest jsr = new JsonRequest(new ClientFactory().CreateClient());
			jsr.Parse(this.rawText, "/json");
			this.rows = jsr.GetRows();
			
			int i;
			for(i = 0; i < this.rows.CountItems(); i++) {
				string s = this.rows.GetAt(i).GetString("change_kind");
				if(StringUtil.IsNullOrEmpty(s) == false) {
					if(StringUtil.EqualsIgnoreCase(s, "insert")) this.operation = 0;
					else if(StringUtil.EqualsIgnoreCase(s, "update")) this.operation = 1;
					else if(StringUtil.EqualsIgnoreCase(s, "delete")) this.operation = 2;
					else throw new System.Exception("Unknown operation type, data: " + this.rawText);
					return this.operation;
				}
			}

			return 3;
		}

		/// <summary>
		/// Returns the column names and values
		/// </summary>
		/// <param name="b">Result</param>
		public	override void ParseColumns(SynchronizedTable<string, string> b) {
			if(this.rows == null || this.rows.CountItems() == 0) return;

			// All rows are merged into one table, so a later row overwrites an earlier column with
			// the same name.
			for(int k = 0, xl; k < this.rows.CountItems(); k++) {
				ColumnSpec2 Fb = this.rows.GetAt(k);
				// For a delete, only the old key columns are read.
				if(this.operation != 2) {
					int n1 = Fb.GetArrayLength("change_columnnames");
					int n2 = Fb.GetArrayLength("change_columnvalues");
					// Names and values are paired by index, so counts that differ throw.
					if(n1 != n2) throw new System.Exception("Failed to parse wal2json result, data" + this.rawText); 
					for(xl = 0; xl < n1; xl++) {
						string s1 = Fb.GetArrayItem("change_columnnames", xl);
						string s2 = Fb.GetArrayItem("change_columnvalues", xl);
						// Null values are dropped for inserts and updates.
						if(s2 != null) b.Swap(s1, s2);
					}
				}
				else {
					int n1 = Fb.GetArrayLength("change_oldkeys_keynames");
					int n2 = Fb.GetArrayLength("change_oldkeys_keyvalues");
					if(n1 != n2) throw new System.Exception("Failed to parse wal2json result, data" + this.rawText); 
					for(xl = 0; xl < n1; xl++) {
						string s1 = Fb.GetArrayItem("change_oldkeys_keynames", xl);
						string s2 = Fb.GetArrayItem("change_oldkeys_keyvalues", xl);
						b.Swap(s1, s2);
					}
				}
			}
		}

		/// <summary>
		/// Returns the timestamp of the commit
		/// </summary>
		/// <returns>Commit time</returns>
		public	string GetTimestamp() {
			string ret = "";
			// The timestamp of the last row is used. With no rows the result is an empty string.
			// ReadOperation must have set rows first.
			for(int i = 0; i < this.rows.CountItems(); i++) {
				ColumnSpec2 Fb = this.rows.GetAt(i);
				ret = Fb.GetString("timestamp");
			}
			return ret;
		}
	}
}
