/*
 * Forward-only data reader over an IRowSet that caches column metadata for the current result.
 * LoadResultState reads the result's columns into a type array and a lowercased name-to-ordinal
 * table, and it updates the affected-record count. NextResult calls it whenever the row set
 * reports another result. Read, GetValue and the typed getters then pull values from the row set,
 * and GetValue converts some columns by their type code. A null row set is what marks the reader
 * closed.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace QueryEngine {
	internal abstract class CachingDataReader : DbDataReader {
		/// <summary>
		/// Source of rows and column metadata; null once the reader is closed, which IsClosed, Read
		/// and EnsureReadable rely on.
		/// </summary>
		private IRowSet rowSet;
		private bool endOfData;
		private int recordsAffected;
		/// <summary>
		/// Set when the last loaded result reported a negative column count; the next
		/// LoadResultState then zeroes recordsAffected before accumulating.
		/// </summary>
		private bool countUnknown;
		private bool hasRow;
		/// <summary>
		/// Set together with hasRow by LoadResultState, so the first Read after loading returns
		/// true without calling IsAtEnd again.
		/// </summary>
		private bool rowPending;
		
		private String tableName;
		private int[] columnTypes;
		/// <summary>
		/// Maps lowercased column names to ordinals; null when the current result has no column
		/// list.
		/// </summary>
		private Hashtable ordinals;

		private DatabaseConnection session;

		internal EventHandler closed;
		private EventHandler resultLoaded;

		public override void Close() {
			// The handler is cleared after it is raised, so a second Close does not raise it
			// again.
			EventHandler handler = this.closed;
			if (handler != null) {
				handler(this, EventArgs.Empty);
				this.closed = null;
			}
			if (session != null) {
				session.r();
			}
			if (this.rowSet != null) {
				this.rowSet.Reset();
				this.rowSet = null;
			}
		}

		public override bool NextResult() {
			if (IsClosed) {
				throw BingErrorMessages.CreateDbException(500, "Invalid attempt to call NextResult when reader is closed.", new object[0]);
			}
			// Only row sets that implement IHasMore can have further results; any other row set
			// ends after its first result.
			if (this.rowSet is IHasMore) {
				IHasMore pQ = this.rowSet as IHasMore;
				if (pQ.HasMore()) {
					LoadResultState();
					return true;
				}
			}
			return false;
		}

		public override bool Read() {
			if (this.rowSet == null) {
				throw BingErrorMessages.CreateDbException(300, null, null);
			}
			//特殊情况
			if (this.rowSet is MultipleResultSetStatement && (this.rowSet as MultipleResultSetStatement).GetResultSet() is RowCursor) {
				// When the row set wraps a RowCursor result, each Read first moves on through
				// NextResult, which reloads the column state before the read.
				this.NextResult();
			}
			if (this.endOfData)
				return false;
			if (this.hasRow && this.rowPending) {
				this.rowPending = false;
				this.endOfData = false;
			}
			else {
				this.endOfData = !this.rowSet.IsAtEnd();
			}
			return !this.endOfData;
		}


		public override IEnumerator GetEnumerator() {
			return new DbEnumerator(this);
		}

		public override string GetName(int i) {
			// Names come from the row set's ColumnInfo list; a row set with no column list yields
			// an empty name for any index.
			return (this.rowSet.GetColumns() != null) ? this.rowSet.GetColumns()[i].r() : string.Empty;
		}


		public override int GetOrdinal(string name) {
			// The lookup ignores case because LoadResultState stores names lowercased. With no
			// column table the result is -1, while an unknown name throws.
			string key = name.ToLower();
			if (this.ordinals == null) {
				return -1;
			}
			if (this.ordinals.ContainsKey(key)) {
				return (int)this.ordinals[key];
			}
			throw ErrorFactory.w("DataException", "The column [{0}] does not exist", new object[] { name });
		}

		public override DataTable GetSchemaTable() {
			try {
				return SchemaHelper2.BuildSchemaTable(this.rowSet.GetColumns(), this.tableName);
			} catch (Exception exception) {
				// Any failure while building the schema is rethrown as a database exception that
				// carries the original message.
				throw BingErrorMessages.CreateDbException(400, exception.Message, null);
			}
		}



		public override object GetValue(int i) {
			// Throws when the reader is closed or past the last row.
			this.EnsureReadable();
			object value = this.rowSet.GetValue(i);
			if (value == null) {
				return DBNull.Value;
			}
			// Type codes 5 and 6 are converted to DateTime and 17 to TimeSpan; any other value is
			// returned as stored.
			int type = this.columnTypes[i];
			switch (type) {
				case 5:
				case 6:
					value = SchemaHelper2.ToDateTime(value);
					break;
				case 17:
					value = SchemaHelper2.ToTimeSpan(value);
					break;
			}
			return value;
		}


		public override int GetValues(object[] values) {
			if (values == null) {
				throw new ArgumentNullException(ErrorFactory.G("DataReader values are null.", new object[0]));
			}
			this.EnsureReadable();
			// Copies only as many values as both the array and the row hold: a 3-slot array over 5
			// columns fills 3 slots and returns 3.
			int num = Math.Min(values.Length, this.FieldCount);
			for (int i = 0; i < num; i++) {
				values[i] = this.GetValue(i);
			}
			return num;
		}


		public override bool IsDBNull(int i) {
			// Goes through GetValue, so it also throws when no row is current.
			return this.GetValue(i) is DBNull;
		}

		public override Type GetFieldType(int ordinal) {
			return SchemaHelper2.MapToClrType(this.columnTypes[ordinal]);
		}

		public override string GetDataTypeName(int i) {
			Type fieldType = this.GetFieldType(i);
			if (fieldType != null) {
				// Returns the CLR type's assembly-qualified name rather than a database type name,
				// and null when MapToClrType gives no type.
				return fieldType.AssemblyQualifiedName;
			}
			return null;
		}



		public override bool GetBoolean(int i) {
			bool result;
			// Typed getters skip EnsureReadable and pass a per-getter code to the row set. A null
			// value throws instead of returning a default, and the cast requires the boxed value
			// to be exactly the target type.
			object value = this.rowSet.GetValueAt(i, 3);
			if (value == null) {
				this.ThrowNullValue();
			}
			result = (bool)value;
			return result;
		}

		public override byte GetByte(int i) {
			byte result;
			object value = this.rowSet.GetValueAt(i, 2);
			if (value == null) {
				this.ThrowNullValue();
			}
			result = (byte)value;
			return result;
		}

		public override char GetChar(int i) {
			object value = this.rowSet.GetValueAt(i, 2);
			if (value == null) {
				this.ThrowNullValue();
			}
			return (char)value;
		}


		public override DateTime GetDateTime(int i) {
			DateTime result;
			object value = this.rowSet.GetValueAt(i, 6);
			if (value == null) {
				this.ThrowNullValue();
			}
			// Unlike the other typed getters, this value is converted rather than unboxed.
			result = SchemaHelper2.ToDateTime(value);
			return result;
		}
		public override decimal GetDecimal(int i) {
			decimal result;
			object value = this.rowSet.GetValueAt(i, 7);
			if (value == null) {
				this.ThrowNullValue();
			}
			result = (decimal)value;
			return result;
		}

		public override double GetDouble(int i) {
			double result;
			object value = this.rowSet.GetValueAt(i, 8);
			if (value == null) {
				this.ThrowNullValue();
			}
			result = (double)value;
			return result;
		}

		public override float GetFloat(int i) {
			float result;
			object value = this.rowSet.GetValueAt(i, 15);
			if (value == null) {
				this.ThrowNullValue();
			}
			result = (float)value;
			return result;
		}


		public override Guid GetGuid(int i) {
			object value = this.rowSet.GetValueAt(i, 16);
			if (value == null) {
				this.ThrowNullValue();
			}
			Guid result;
			try {
				// The value must be a string in Guid format; a non-string or unparsable value is
				// reported the same way as a null value.
				string text = (string)value;
				result = new Guid(text);
			} catch (Exception) {
				this.ThrowNullValue();
				result = Guid.Empty;
			}
			return result;
		}
		public override short GetInt16(int i) {
			short result;
			object value = this.rowSet.GetValueAt(i, 10);
			if (value == null) {
				this.ThrowNullValue();
			}
			result = (short)value;
			return result;
		}
		public override int GetInt32(int i) {
			int result;
			object value = this.rowSet.GetValueAt(i, 11);
			if (value == null) {
				this.ThrowNullValue();
			}
			result = (int)value;
			return result;
		}
		public override long GetInt64(int i) {
			long result;
			object value = this.rowSet.GetValueAt(i, 12);
			if (value == null) {
				this.ThrowNullValue();
			}
			result = (long)value;
			return result;
		}

		public override string GetString(int i) {
			object value = this.rowSet.GetValueAt(i, 16);
			if (value == null) {
				this.ThrowNullValue();
			}
			return (string)value;
		}



		public override long GetBytes(int i, long dataIndex, byte[] buffer, int bufferOffset, int length) {
			byte[] array = (byte[])this.rowSet.GetValueAt(i, 1);
			if (array == null) {
				this.ThrowNullValue();
			}
			long result;
			// With a null buffer only the total byte length is returned and nothing is copied.
			if (buffer == null) {
				result = (long)array.Length;
			}
			else {
				if (bufferOffset >= buffer.Length || bufferOffset < 0) {
					throw new IndexOutOfRangeException("bufferOffset");
				}
				// The target range must fit in the buffer: offset 0 with length 11 on a 10-byte
				// buffer throws.
				if (buffer.Length < bufferOffset + length) {
					throw new IndexOutOfRangeException("bufferOffset");
				}
				// A dataIndex equal to the length is allowed only for an empty array.
				if (dataIndex < 0L || (dataIndex >= (long)array.Length && array.Length > 0)) {
					throw new IndexOutOfRangeException("dataOffset");
				}
				// Copies are clipped to the bytes left: reading a 10-byte value from index 8 with
				// length 5 copies 2 bytes and returns 2.
				if ((long)array.Length < dataIndex + (long)length) {
					length = (int)((long)array.Length - dataIndex);
				}
				Buffer.BlockCopy(array, (int)dataIndex, buffer, bufferOffset, length);
				result = (long)length;
			}
			return result;
		}

		public override long GetChars(int ordinal, long dataIndex, char[] buffer, int bufferIndex, int length) {
			string @string = this.GetString(ordinal);
			if (buffer == null) {
				return @string == null ? 0L : (long)@string.Length;
			}
			if (string.IsNullOrEmpty(@string)) {
				return 0L;
			}
			int length2 = @string.Length;
			// Copies the smallest of three amounts: the characters left after dataIndex, the room
			// after bufferIndex, and length. For example, a 10-character string read from index 4
			// into a 20-slot buffer at 0 with length 8 copies 6.
			int num = Math.Min(length2 - (int)dataIndex, buffer.Length - bufferIndex);
			num = Math.Min(num, length);
			for (int i = 0; i < num; i++) {
				buffer[i + bufferIndex] = @string[i + (int)dataIndex];
			}
			return (long)num;
		}



		private void EnsureReadable() {
			if (this.rowSet == null) {
				throw BingErrorMessages.CreateDbException(300, null, null);
			}
			if (this.endOfData) {
				throw BingErrorMessages.CreateDbException(302, null, null);
			}
		}
		public override bool IsClosed {
			get { return this.rowSet == null; }
		}

		private void ThrowNullValue() {
			throw BingErrorMessages.CreateDbException(401, null, null);
		}
		/// <summary>
		/// Called by NextResult for each further result; with no row set it only clears hasRow.
		/// </summary>
		internal void LoadResultState() {
			if (this.rowSet == null) {
				this.hasRow = false;
				return;
			}
			if (this.rowSet.IsAtEnd()) {
				this.hasRow = true;
				this.rowPending = true;
			}
			else {
				this.hasRow = false;
			}
			// recordsAffected follows the column count. A negative count replaces it only while it
			// is not positive, and a non-negative count is added, so counts 3 then 2 give 5.
			if (this.countUnknown) {
				this.recordsAffected = 0;
			}
			int num = 0;
			if (this.rowSet != null) {
				num = this.rowSet.GetColumnCount();
			}
			this.countUnknown = (num < 0);
			if (this.countUnknown && this.recordsAffected <= 0) {
				this.recordsAffected = num;
			}
			else if (!this.countUnknown) {
				this.recordsAffected += num;
			}
			this.endOfData = false;
			ColumnInfo[] array = this.rowSet.GetColumns();
			if (array == null) {
				this.columnTypes = null;
				this.ordinals = null;
			}
			else {
				this.columnTypes = new int[array.Length];
				this.ordinals = new Hashtable();
				for (int i = 0; i < array.Length; i++) {
					this.columnTypes[i] = array[i].o();
					string text = array[i].r().ToLower();
					// Duplicate names keep their first ordinal, so GetOrdinal returns the leftmost
					// matching column.
					if (!this.ordinals.ContainsKey(text)) {
						this.ordinals.Add(text, i);
					}
				}
			}
			// Raised after the new column state is in place, so handlers see the loaded result.
			if (this.resultLoaded != null) {
				this.resultLoaded(this, new EventArgs());
			}
		}


	}
}
