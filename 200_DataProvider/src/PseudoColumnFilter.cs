/*
 * Parses a pseudo-column option into table/column entries and tests names against them. When vO
 * accepts the option value, columns stays null and Matches is always false.
 */
using System;

namespace DataProvider {
	internal class PseudoColumnFilter {
		private RecordList2<PseudoColumn> columns;
		private PseudoColumnFilter() {
		}
		public static PseudoColumnFilter Parse(string value) {
			PseudoColumnFilter result = new PseudoColumnFilter();
			result.columns = ParseColumns(value);
			return result;
		}
		private static RecordList2<PseudoColumn> ParseColumns(string value) {
			RecordList2<PseudoColumn> result;
			if (StringUtil.vO(value)) {
				result = null;
			} else {
				RecordList2<PseudoColumn> parsed = null;
				string[] pairs = StringUtil.ti(value, true, ";");
				for (int i = 0; i < pairs.Length; ++i) {
					string[] parts = StringUtil.ti(pairs[i], false, "=");
					// Each piece ti gives for ';' must give exactly two parts for '='; anything
					// else aborts the whole parse with a ConnectionStringException-tagged error
					// naming the full value.
					if (parts.Length != 2) {
						throw ErrorFactory5.d("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", value);
					}
					string table = parts[0];
					// '*' as the table or the column becomes null, which Matches treats as a
					// wildcard.
					if (table.Equals("*")) {
						table = null;
					}
					string[] names = StringUtil.Ui(parts[1], ',');
					for (int j = 0; j < names.Length; ++j) {
						string name = names[j];
						if (name.Equals("*")) {
							name = null;
						}
						PseudoColumn column = new PseudoColumn();
						column.O = table;
						column.I = name;
						if (parsed == null) {
							parsed = new RecordList2<PseudoColumn>();
						}
						parsed.Add(column);
					}
				}
				result = parsed;
			}
			return result;
		}
		public bool Matches(string table, string columnName) {
			bool result = false;
			if (columns != null) {
				for (int i = 0; i < columns.Length(); i++) {
					PseudoColumn column = columns.GetAt(i);
					// A null table argument skips the table test, so an entry (Orders, null) makes
					// Matches(null, x) true for any x; a null entry column accepts every column
					// name.
					if (table != null) {
						if (column.O != null && !StringUtil.tA(table, column.O)) {
							continue;
						}
					}
					if (column.I != null && !StringUtil.tA(columnName, column.I)) {
						continue;
					}
					result = true;
					break;
				}
			}
			return result;
		}
	}
}
