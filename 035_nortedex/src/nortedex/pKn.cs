/*
 * Adapts an ADO.NET IDataReader to pKT. A null reader counts as closed and empty, so ss gives
 * false, sV 0 and the column methods null. VA turns CLOB text into UTF-8 bytes, and VI maps SQL
 * NULL to an empty string.
 */
using System;
using System.Data;
using System.Text;
using MelmeTro;
namespace nortedex {
	internal sealed class pKn : pKT {
		private IDataReader reader = null;
		public pKn(IDataReader reader) {
			this.reader = reader;
		}
		public override bool ss() {
			bool value;
			if (reader == null) {
				value = false;
			} else {
				value = reader.Read();
			}
			return value;
		}
		public override bool sU() {
			bool value;
			if (reader == null) {
				value = true;
			} else {
				value = reader.IsClosed;
			}
			return value;
		}
		/// <summary>
		/// After this the field is null, so every later call takes the empty branch: ss false, sU
		/// true, sV 0.
		/// </summary>
		public override void sY() {
			if (reader != null) {
				reader.Close();
			}
			reader = null;
		}
		public override int sV() {
			int value;
			if (reader == null) {
				value = 0;
			} else {
				value = reader.FieldCount;
			}
			return value;
		}
		public override string VG(int columnIndex) {
			string value;
			if (reader == null) {
				value = null;
			} else {
				value = reader.GetName(columnIndex);
			}
			return value;
		}
		public override object VA(int columnIndex) {
			string dataType;
			object value;
			if (reader == null) {
				value = null;
			} else {
				dataType = reader.GetDataTypeName(columnIndex);
				// The type name must be exactly CLOB, case included; then "hé" comes back as 3
				// bytes, while other types return the provider value as is.
				if (dataType.Equals(@"CLOB")) {
					string blob = reader.GetValue(columnIndex) as string;
					if (blob != null)
					{
						value = Encoding.UTF8.GetBytes(blob);
					} else {
						value = null;
					}
				} else {
					value = reader.GetValue(columnIndex);
				}
			}
			return value;
		}
		public override string VI(int columnIndex) {
			string value;
			if (reader == null) {
				value = null;
			} else {
				// SQL NULL reads as an empty string here, while VA returns the DBNull.Value that
				// GetValue gives.
				if (reader.IsDBNull(columnIndex))
				{
					value = string.Empty;
				} else {
					value = reader.GetString(columnIndex);
				}
			}
			return value;
		}
		public override string VH(int columnIndex) {
			string value;
			if (reader == null) {
				value = null;
			} else {
				value = reader.GetDataTypeName(columnIndex);
			}
			return value;
		}
	}
}
