/*
 * Serves the sys_options system table, listing each SettingKey that has a current value as a
 * Name/Value row. BuildOptionRows gathers every row first. BuildRows then filters them through
 * FilterRows only when the having condition is a single comparison leaf, and otherwise returns all
 * rows.
 */
using System;

namespace QueryEngine {
	internal sealed class SysOptionsTable : SystemTableBase {
		public static readonly int NameColumn = 0;
		public static readonly int ValueColumn = 1;

		public SysOptionsTable() : base("sys_options") {
		}

		public override void InitializeColumns() {
			ColumnOffset = 2;
			ColumnSpecs = new ColumnDefinition[0];
			Columns = new ColumnMetadata[ColumnOffset + ColumnSpecs.Length];
			Columns [NameColumn] = CreateSizedColumn(NameColumn, "Name", 255);
			Columns [ValueColumn] = CreateSizedColumn(ValueColumn, "Value", 2000);
			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values) {
			TypedList<ColumnSpec2> rows = BuildOptionRows();
			Expression condition = source.GetHavingCondition();
			if (condition is LeafExpression) {
				LeafExpression leaf = ((LeafExpression)condition);
				// Filtering needs a leaf on a ResultColumn with both an operator and an operand.
				// The operand is evaluated to a string, and any failure during filtering is
				// wrapped in a SinkException.
				if (leaf.L() is ResultColumn && leaf.n() != null && leaf.M() != null) {
					try {
						return FilterRows(leaf.v(), leaf.n(), leaf.M().EvaluateNull().i(null), rows);
					} catch (Exception ex) {
						throw new SinkException("", ExceptionFormatter.R(ex), ex);
					}
				}
			}

			return rows;
		}

		/// <summary>
		/// Keeps rows whose column value matches. LIKE uses WildcardMatcher with the pattern after
		/// StringUtil.cq, and = compares through StringUtil2.k. Any other operator matches nothing
		/// and gives an empty list, and rows with a null value in the column are always dropped.
		/// </summary>
		private static TypedList<ColumnSpec2> FilterRows(string columnName, string op, string pattern, TypedList<ColumnSpec2> rows) {
			TypedList<ColumnSpec2> result = new TypedList<ColumnSpec2>();
			var enumerator = rows.CreateEnumerator();
			try {
				while (enumerator.MoveNext()) {
					ColumnSpec2 row = enumerator.Current;
					string value = row.GetString(columnName);
					if (value != null) {
						bool matches = false;
						if (StringUtil2.k(op, "LIKE")) {
							matches = WildcardMatcher.IsMatch(value, StringUtil.cq(pattern));
						} else if (op.Equals("=")) {
							matches = StringUtil2.k(value, pattern);
						}

						if (matches) {
							result.Add(row);
						}
					}
				}
			} finally {
				if (enumerator != null) {
					enumerator.Dispose();
				}
			}

			return result;
		}

		private ColumnSpec2 CreateRow(string name, string value) {
			CellBatch cells = new CellBatch(Columns.Length);
			cells.u(Columns.Length);
			cells.p(NameColumn, name);
			cells.p(ValueColumn, value);
			ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, Lookup, cells, null)), true);
			return row;
		}

		private TypedList<ColumnSpec2> BuildOptionRows() {
			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();
			Array keys = Enum.GetValues(typeof(SettingKey));
			if (keys != null) {
				for (int index = 0; index < keys.Length; index++) {
					SettingKey key = ((SettingKey)keys.GetValue(index));
					// Null settings, and values of types other than string, bool, int or string[],
					// produce no row.
					object setting = FeatureSwitches.Current2.k(key);
					if (setting != null) {
						if ((setting is string) || (setting is bool) || (setting is int)) {
							rows.Add(CreateRow(Enum.GetName(typeof(SettingKey), key), setting.ToString()));
						} else if (setting is string [])  {
							// Array values are joined with commas and no spaces, so {"a","b"}
							// becomes a,b; bools render as True or False.
							TextBuilder builder = new TextBuilder();
							string[] items = ((string [])setting);
							for (int position = 0; position < items.Length; position++) {
								if (position != 0) {
									builder.NV(",");
								}

								builder.NV(items [position]);
							}

							rows.Add(CreateRow(Enum.GetName(typeof(SettingKey), key), builder.ToString()));
						}
					}
				}
			}

			return rows;
		}
	}
}
