namespace QueryEngine {

	/// <summary>
	/// This is a structural virtual Table (column definition and operation type, column name and value pairs).
	/// </summary>
	internal	class LogicalChangeReader : DbConnection2 {
		/// <summary>
		/// Cursor position
		/// </summary>
		private		int rowCount;

		/// <summary>
		/// Table definition
		/// </summary>
		private		ExtendedDescriptor[] columnDefinitions;

		/// <summary>
		/// R/o cursor
		/// </summary>
		private		ConnectionHandle handle = null;

		/// <summary>
		/// WAL client
		/// </summary>
		private		DbConnection2 client = null;

		/// <summary>
		/// The WAL read type object
		/// </summary>
		private		ChangeDecoder decoder = null;
 		
		/// <summary>
		/// Transaction ID
		/// </summary>
		private		string transactionId = null;

		/// <summary>
		/// <c>true</c> if the current row is a delete
		/// </summary>
		private		bool isDelete = false;

		/// <summary>
		/// Column names and values of the current row
		/// </summary>
		private		SynchronizedTable<string, string> values = null;

		/// <summary>
		/// LSN
		/// </summary>
		private		string lsn = null;

		/// <summary>
		/// Commit time
		/// </summary>
		private		string commitTime = null;

		/// <summary>
		/// <c>true</c> if the _cdatasync_deleted is required
		/// </summary>
		private		bool includeDeleted = false;
		
		/// <summary>
		/// Index of the identifier column
		/// </summary>
		private		int xidIndex = -1;

		/// <summary>
		/// Index of the data column
		/// </summary>
		private		int dataIndex = -1; 

		/// <summary>
		/// <c>true</c> if the client already holds a row that Advance has not handed out yet
		/// </summary>
		private		bool pendingRow = false;
		
		/// <summary>
		/// Data converter
		/// </summary>
		private		ValueConverter3 converter = new ValueConverter3();

		/// <summary>
		/// Creates a new instance of the <see cref="LogicalChangeReader"/> class
		/// </summary>
		/// <param name="tableColumns">Columns in the read table</param>
		/// <param name="queryColumns">Columns requested by the query</param>
		/// <param name="handle">R/o cursor</param>
		/// <param name="client">WAL client</param>
		/// <param name="decoder">WAL decoder</param>
		public	LogicalChangeReader(ColumnMetadata[] tableColumns, ColumnMetadata[] queryColumns, ConnectionHandle handle, DbConnection2 client, ChangeDecoder decoder) {
			// Check whether _cdatasync_deleted is requested
			foreach(ColumnMetadata column in queryColumns)
				if (column.IsHidden() == true) {
					this.includeDeleted = true;
					break;
				}

			// The output is the table columns, then xid, then _cdatasync_deleted when a hidden
			// column was requested. ConvertValue finds these extra columns by their position from
			// the end.
			int cc = this.includeDeleted ? tableColumns.Length + 2 : tableColumns.Length + 1;
			ExtendedDescriptor[] descriptors = new ExtendedDescriptor[cc];
			
			// The extra columns get ordinals after the largest table ordinal. For example,
			// ordinals 1..5 give xid 6 and the delete flag 7. tableColumns must not be empty.
			int k = tableColumns[0].GetOrdinal();
			for(int xl = 0; xl < tableColumns.Length; xl++) {
				descriptors[xl] = new ExtendedDescriptor(tableColumns[xl].GetOrdinal(), tableColumns[xl].GetName(), tableColumns[xl].GetQualifier(), tableColumns[xl].GetSchemaName(), tableColumns[xl].GetSchemaName(), tableColumns[xl].GetDisplayName(), tableColumns[xl].GetDisplayName(), tableColumns[xl].GetPrecision(), tableColumns[xl].GetScale(), tableColumns[xl].GetMaxLength(), tableColumns[xl].GetFieldSize(), tableColumns[xl].GetStoreIndex(),
					false, false, false, true, false, false, false, tableColumns[xl].GetStoreTypeName(), tableColumns[xl].GetCollationName(), NameValueHelper.ToPairList(tableColumns[xl]));
				k = (tableColumns[xl].GetOrdinal() > k) ? tableColumns[xl].GetOrdinal() : k;
			}
			// GetValue passes the precision as the type code, so 16 reads xid as text, and 3 below
			// reads the delete flag as a boolean.
			descriptors[tableColumns.Length] = new ExtendedDescriptor(k + 1, tableColumns[0].GetName(), tableColumns[0].GetQualifier(), tableColumns[0].GetSchemaName(), tableColumns[0].GetSchemaName(), "xid", "xid", 16, 0, 10, 0, 0, 
				false, false, false, true, false, false, false, "", null, null);
			if (this.includeDeleted == true) {
				descriptors[tableColumns.Length + 1] = new ExtendedDescriptor(k + 2, tableColumns[0].GetName(), tableColumns[0].GetQualifier(), tableColumns[0].GetSchemaName(), tableColumns[0].GetSchemaName(), "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 5, 0, 0, 
					false, false, false, true, false, false, false, "", null, null);
			}
			this.columnDefinitions = descriptors;

			this.handle = handle;
			this.client = client;
			this.decoder = decoder;
		}

		/// <summary>
		/// Checks whether a next result page exists
		/// </summary>
		/// <returns>Always <c>false</c></returns>
		public	bool AtEnd() {
			bool ret = false;
			return ret;
		}

		/// <summary>
		/// Advances the cursor to the next row
		/// </summary>
		/// <returns>Success</returns>
		public	bool Advance() {
			bool b;
			while (true) {
			if (this.client == null) b = false;
			else if (this.pendingRow == true || this.client.Advance() == true) {
				this.pendingRow = false;
				// The xid and data column indexes are looked up once, on the first row read.
				if (this.xidIndex < 0 || this.dataIndex < 0) {
					ColumnCollection2 h0 = new ColumnCollection2(this.client.GetColumns());
					this.xidIndex = h0.IndexOfColumn("xid", null);
					this.dataIndex = h0.IndexOfColumn("data", null);
				}
				this.transactionId = (string) this.client.GetValue(this.xidIndex);
				string c = (string) this.client.GetValue(this.dataIndex);
				this.decoder.SetRawText(c);
				int y = this.decoder.ReadOperation();
				// Without the delete column, only inserts and updates are returned. Type 3 is
				// always skipped. Skipped rows are passed over in a loop, so a long run of them
				// does not deepen the stack.
				if(this.includeDeleted == false && y != 0 && y != 1) continue;
				else if(y == 3) continue;
				else {
					this.isDelete = y == 2;
					// One table is reused for all rows and cleared before each row.
					if(this.values == null) this.values = new SynchronizedTable<string, string>();
					else this.values.Clear();
					this.decoder.ParseColumns(this.values);
					// A change with no decoded columns is skipped.
					if(this.values.GetCount() == 0) continue;
					else {
						// rowCount counts only the rows handed out.
						this.rowCount++;
						b = true;
					}
				}
			}
			else b = false;
			return b;
			}
		}

		/// <summary>
		/// Always returns <c>false</c>
		/// </summary>
		/// <param name="nRow">Index</param>
		/// <returns>Always <c>false</c></returns>
		public	bool IsColumnNullable(int nRow) {
			bool ret = false;
			return ret;
		}

		/// <summary>
		/// Closes the recordset
		/// </summary>
		public	void Dispose() {
			// Errors from the client are swallowed so that the handle is still closed.
			if(this.client != null) {
				try {
					this.client.Dispose();
				}
				catch(System.Exception) {
				}
			}
			if(this.handle != null) {
				try {
					this.handle.Close();
				}
				catch(System.Exception) {
				}
			}
		}

		/// <summary>
		/// Returns the definition of the result tables
		/// </summary>
		/// <returns>Column definition</returns>
		public	ColumnMetadata[] GetColumns() {
			ColumnMetadata[] ret = this.columnDefinitions;
			return ret;
		}

		/// <summary>
		/// Returns a value for a column and use the default data type
		/// </summary>
		/// <param name="nCol">Column</param>
		/// <returns>Value</returns>
		public	object GetValue(int nCol) {
			object ret = this.ConvertValue(nCol, this.columnDefinitions[nCol].GetPrecision());
			return ret;
		}

		/// <summary>
		/// Reads a column value
		/// </summary>
		/// <param name="nCol">Column</param>
		/// <param name="nType">Data type</param>
		/// <returns>Column value</returns>
		public	object ConvertValue(int nCol, int nType) {
			object ret;
			// Virtual columns
			if(this.includeDeleted == true) {
				// The extra columns are matched by their position from the end, before any name
				// lookup.
				if(nCol == this.columnDefinitions.Length - 1) return this.isDelete;
				else if(nCol == this.columnDefinitions.Length - 2) return this.transactionId;
			}
			else {
				if(nCol == this.columnDefinitions.Length - 1) return this.transactionId;
			}
			
			// Values are looked up by display name. An absent column or a null value gives null.
			object o = this.values.GetItem(this.columnDefinitions[nCol].GetDisplayName());
			if(o == null) ret = null;
			else {
				switch(nType) {
				case 10:
					ret = (short) this.converter.ToInt32(o, (short) 0);
					break;
				case 11:
					ret = this.converter.ToInt32(o, 0);
					break;
				case 12:
					ret = this.converter.ToInt64(o, 0L);
					break;
				case 7:
				case 21:
					// Text around the number is stripped before the decimal conversion. For
					// example "$1,234.50" becomes "1,234.50".
					if(o is string) o = this.ExtractNumber((string) o);
					ret = this.converter.ToDecimal(o, new decimal(0));
					break;
				case 15:
					ret = this.converter.ToSingle(o, 0f);
					break;
				case 8:
					ret = this.converter.ToDouble(o, 0d);
					break;
				case 16:
					ret = this.converter.ToText(o, null);
					break;
				case 17:
					ret = this.converter.ToObjectValue(o, null);
					break;
				case 5:
				case 6:
					ret = this.converter.ToDateTimeValue(o, null);
					break;
				case 3:
					ret = this.converter.ToBoolean(o, false);
					break;
				default:
					ret = o;
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns the column count
		/// </summary>
		/// <returns>Column count</returns>
		public	int GetColumnCount() {
			int ret;
			if(this.columnDefinitions != null) ret = this.columnDefinitions.Length;
			else ret = 0;
			return ret;
		}

		/// <summary>
		/// Returns the position of the cursor
		/// </summary>
		/// <returns>Cursor position</returns>
		public	int GetRowCount() {
			int ret = this.rowCount;
			return ret;
		}

		/// <summary>
		/// Not used
		/// </summary>
		/// <param name="iFilter">Context</param>
		public	void SetContext(IStateSink iFilter) {
		}

		/// <summary>
		/// Returns the commit time
		/// </summary>
		/// <returns>Commit time</returns>
		public	object GetCommitTime() {
			object ret = this.converter.ToDateTimeValue(this.commitTime, null);
			return ret;
		}
		
		/// <summary>
		/// Reads the commit information of the current transaction
		/// </summary>
		public	void ReadTransactionInfo() {
			// Where the commit time comes from depends on the decoder type.
			if(this.decoder is Wal2JsonDecoder) this.commitTime = ((Wal2JsonDecoder) this.decoder).GetTimestamp();

			if(this.decoder is TestDecodingDecoder) {
				// For test_decoding, the commit arrives as the next stream row. That row is
				// consumed and parsed here only when its xid matches the current transaction;
				// otherwise it is kept for the next Advance.
				this.commitTime = null;
				if(this.client.Advance() == true) {
					this.lsn = (string) this.client.GetValue(this.xidIndex);
					if(StringUtil.EqualsIgnoreCase(this.lsn, this.transactionId)) {
						string dataRow = (string) this.client.GetValue(this.dataIndex);
						this.ParseCommitTime(dataRow);
					}
					else this.pendingRow = true;
				}
			}
		}

		/// <summary>
		/// Decodes the commit timestamp
		/// </summary>
		/// <param name="model">raw timestamp data</param>
		private void ParseCommitTime(string model) {
			// Decode the raw data: e.g . COMMIT 39639 (at 2016-04-27 23:57:40.456036+02)
			string remainder = "COMMIT ";
			// Reading starts after "COMMIT ". The text inside the parentheses after the first
			// space is collected. "COMMIT 39639 (at 2016-04-27 23:57:40.456036+02)" gives
			// "2016-04-27 23:57:40.456036+02". A space added past the end stores the result once
			// ")" has been seen.
			bool skip1 = false, skip2 = false, found = false;
			TextBuilder sb = new TextBuilder();
			
			try {
				for(int i = remainder.Length; i < (model.Length + 1); i++) {
					char ch = (i < model.Length) ? model[i] : ' ';

					if (ch == '(') {
						if (!skip1 && !skip2) skip1 = !skip1;
					} else if (ch == ')') {
						skip2 = !skip2;
						skip1 = !skip1;
						found = !found;
					} else if (ch == ' ' && found) {
						this.commitTime = sb.ToString();
					} else {
						if (skip1) {
							if (skip2) {
								sb.Append(ch);
							}
							if (ch == ' ' && !skip2) {
								skip2 = !skip2;
							}
						}
					}
				}
			} catch (System.Exception ex) {
				throw new SinkException("[TestDecoding]", "Failed to parse change time, raw value: " + model, ex);
			}
		}

		/// <summary>
		/// Removes leading and trailing characters that are not part of a number
		/// </summary>
		/// <param name="model">Model</param>
		/// <returns>Result</returns>
		private string ExtractNumber(string model) {
			// The scan runs forward to the first digit, sign, '.' or ','. The backward scan stops
			// at index 1, so index 0 is never tested there.
			int i = 0;
			bool m = true;
			while(m && i < model.Length) {
				char ch = model[i];
				switch(ch) {
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
				case '.':
				case ',':
				case '-':
				case '+':
					m = false;
					break;
				default:
					i++;
					break;
				}
			}
			int start = i;
			
			i = model.Length - 1;
			m = true;
			while(m && i > 0) {
				char ch = model[i];
				switch(ch) {
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
				case '.':
				case ',':
				case '-':
				case '+':
					m = false;
					break;
				default:
					i--;
					break;
				}
			}
			int end = i + 1;
				
			string ret = StringUtil2.Substring(model, start, end);
			return ret;
		}
	}
}
