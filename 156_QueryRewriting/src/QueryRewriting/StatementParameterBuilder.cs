/*
 * Extracts column-to-value pairs from a parsed data-changing statement into a ValueMap.
 * BuildParameters resets the map and alias counter, applies the Select rule and turns the
 * statement kind into a numeric command type. ConvertQuery then checks updated columns and
 * collects values from the column list (Th) and from the condition (Tf). Each pair goes through
 * the per-column ConstructCondition, which formats bound, literal or list values using column
 * metadata. PutValue then picks the key and merges repeats. Table metadata for lookups is loaded
 * lazily into tablecolumns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

using QueryRewriting;

namespace QueryRewriting
{
	internal class StatementParameterBuilder
	{
		/// <summary>
		/// BuildParameters replaces this with a new map on each call, so a map returned earlier is
		/// not changed by later calls.
		/// </summary>
		private ValueMap fields = new ValueMap();

		private int mapCount;                                    // Number used to create map# aliases
		private ICommandText columnAquery;                       // Query columns are evaluated against
		/// <summary>
		/// Filled lazily by Columns and not reset by BuildParameters, so later calls on the same
		/// builder reuse the first statement's column lists.
		/// </summary>
		private PropertyDictionary<string, ColumnList2> tablecolumns;   // Columns in columnquery
		/// <summary>
		/// When true, the per-column ConstructCondition skips any column whose metadata gives empty
		/// "info:value" text.
		/// </summary>
		private bool onlyInfoValues = false;
		private Connection driver;

		public StatementParameterBuilder(Connection drv)
		{
			driver = drv;
		}

		public void SetIncludeInfoValues(bool include)
		{
			onlyInfoValues = include;
		}

		public ValueMap BuildParameters(ConnectionSource query, BindParameterList cal)
		{
			columnAquery = query.q();
			mapCount = 1;
			fields = new ValueMap();
			int commandtype = 0;

			// An empty map is returned without further checks when query.W() is 4 or the command
			// text's J() is true.
			if (query.W() == 4 || columnAquery.J())
				return fields;

			if (columnAquery.Y() == ChangeOperation.Select)
			{
				// A Select passes only when ColumnMapRewriter.ML accepts it and
				// StrictStatementType is off; that option defaults to on, so Select normally
				// throws.
				if (!(ColumnMapRewriter.ML(driver, query) && !SapCommandRegistry.ConfigurationOptions.k(OptionKey.StrictStatementType, true)))
					throw
						SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidStatement,
						     "Invalid statement for the command type specified.");
			}

			// Update gives 2, Delete and DeleteAll give 1, Insert gives 3 and Upsert gives 4. Any
			// other kind stays 0, which makes ConvertQuery skip the column list.
			if (columnAquery.Y() == ChangeOperation.Update)
				commandtype = 2;
			else if (columnAquery.Y() == ChangeOperation.Delete
					 || columnAquery.Y() == ChangeOperation.DeleteAll)
				commandtype = 1;
			else if (columnAquery.Y() == ChangeOperation.Insert)
				commandtype = 3;
			else if (columnAquery.Y() == ChangeOperation.Upsert)
				commandtype = 4;

			if (columnAquery.c() != null)
				ConvertQuery(fields, columnAquery.c(), cal, commandtype);
			return fields;
		}

		private void ConvertQuery(ValueMap fields, QueryNode tableupdateclause,
							 BindParameterList cal, int commandtype)
		{
			// Each of the three node shapes with a source clause returns before anything is
			// collected.
			bool isInsert = (tableupdateclause is UpdateQuery
							 && ((UpdateQuery) tableupdateclause).t() != null);
			bool isInsertXml = (tableupdateclause is UpdateStatement
								&& ((UpdateStatement) tableupdateclause).GetSourceSelect() != null);
			bool isInsertJson = (tableupdateclause is SimpleSelect
								 && ((SimpleSelect) tableupdateclause).c() != null);

			if ((isInsert || isInsertXml || isInsertJson))
				return; //for the insert statements, there are no values
			if (tableupdateclause.Th() != null && commandtype != 0) {
				ColumnList2 tableColumns = null;

				ListEnumerator<Expression2> enu = tableupdateclause.Th().c();
				try {
					while (enu.MoveNext()) {
						Expression2 col = enu.Current;
						// For updates, unless RawColumnNames is set, the table's columns are
						// loaded once at the first column, and every column must pass
						// CheckReadOnly. One failing column throws and aborts the whole build.
						if (commandtype == 2) {
							if (!SapCommandRegistry.ConfigurationOptions.k(OptionKey.RawColumnNames, false)) {
								if (tableColumns == null) {
									SelectQuery maintable = tableupdateclause.Tv();
									tableColumns =
										driver.CreateRecordSet(maintable.GetCatalog(),
										       maintable.GetSchema(),
										       maintable.GetName(), false, true);
								}
								CheckReadOnly(driver, col, tableColumns);
							}
						}
						// Column-list entries pass no value, so the per-column method falls back
						// to col.TM(). getkeysonly is true, so a repeated column gathers its
						// values into a list.
						if (((col is ColumnReference)))
							ConstructCondition(fields, (ColumnReference) (col), null, cal, true);
					}
				} finally {
					// The enumerator is disposed even when CheckReadOnly throws mid-loop.
					if (enu != null) ((IDisposable) enu).Dispose();
				}
			}
			if (tableupdateclause.Tf() != null) {
				// With EnableLooseCriteriaEvaluation, every comparison under AND or OR nodes is
				// collected. Otherwise only AND-joined equalities count, and any other logical
				// node empties the map.
				if (driver.GetSettingBool("EnableLooseCriteriaEvaluation", false))
					ConstructCondition(fields, (Expression) tableupdateclause.Tf(),
					                   cal);
				else
					CheckConditionValidity(fields,
					                       tableupdateclause.Tf(), cal);
			}
		}

		/// <summary>
		/// Unwraps WrapperNode, collects any binary comparison whose left side is a column whatever
		/// its operator, and descends into both sides of a logical node whatever its kind. Values
		/// are stored with getkeysonly false, so a repeated column is not merged into a list.
		/// </summary>
		private void ConstructCondition(ValueMap fields, Expression cond, BindParameterList cal)
		{
			if ((cond is WrapperNode))
				ConstructCondition(fields, ((WrapperNode) (cond)).E(),
								   cal);
			else if ((cond is BinaryExpression))
			{
				if (((BinaryExpression) (cond)).U() is ColumnReference)
					ConstructCondition(fields,
									   (ColumnReference) (((BinaryExpression) (cond)).U()),
									   ((BinaryExpression) (cond)).N(), cal, false);
			}
			else if ((cond is LogicalCondition))
			{
				ConstructCondition(fields, ((LogicalCondition) (cond)).GetLeft(), cal);
				ConstructCondition(fields, ((LogicalCondition) (cond)).GetRight(), cal);
			}
		}

		/// <summary>
		/// For "a = 1 AND (b = 2 OR c = 3)", a is stored first. The OR node then clears the whole
		/// map, including values from the column list, and false stops the walk, so the result is
		/// empty. In "a &gt; 1 AND b = 2" only b is kept. A WrapperNode is not unwrapped here, so
		/// its contents contribute nothing.
		/// </summary>
		private bool CheckConditionValidity(ValueMap fields, Expression cond, BindParameterList cal)
		{
			if ((cond is BinaryExpression))
			{
				BinaryExpression exp = (BinaryExpression) (cond);
				if (exp.G() == ConditionOperator.Equal && exp.U() is ColumnReference)
					ConstructCondition(fields,
									   (ColumnReference) (((BinaryExpression) (cond)).U()),
									   ((BinaryExpression) (cond)).N(), cal, false);
			}
			else if ((cond is LogicalCondition))
			{
				LogicalCondition exp = (LogicalCondition) (cond);
				if (exp.GetKind() != LogicalOperator.And) {
					fields.Clear();
					return false;
				}

				if (!CheckConditionValidity(fields, exp.GetLeft(), cal)) {
					return false;
				}
				if (!CheckConditionValidity(fields, exp.GetRight(), cal)) {
					return false;
				}
			}
			return true;
		}

		private void ConstructCondition(ValueMap fields, ColumnReference col,
									 Expression val, BindParameterList cal,
									 bool getkeysonly)
		{
			// The statement's table name, lower-cased, is the default key for column metadata and
			// the table used for internal-name lookup.
			string tablename = columnAquery.c().W().ToLower();
			string fieldname = col.F();
			string field;

			if (val == null)
				val = col.TM();

			field = fieldname; // Map alias for table name qualified fieldname

			// With InternalColumnNames, the storage name becomes the column's "internalcolumnname"
			// extra info, looked up by the '#'-stripped name in a record set loaded on each call.
			// A missing or empty value falls back to the column name.
			if (SapCommandRegistry.ConfigurationOptions.D(OptionKey.InternalColumnNames))
			{
				var colalias = driver.CreateRecordSet(null, null, tablename, false, true);
				var fn = FieldName(fieldname);
				if (colalias.Y(fn))
					field = colalias.GetExtraInfoByName(fn, "internalcolumnname");

				if (field == null || field.Length == 0)
					field = fieldname;
			}

			ValueConverter2 custom = driver.CreateBulkCommand();
			ValueConverter2 builtin = driver.CreateCommand();
			ValueConverter2 datetime = driver.CreateDefaultCommand();

			ColumnList2 colinfo = null;
			// Metadata comes from the column's own qualifier, lower-cased, or else from the
			// statement's table. When neither has the column, a default ColumnInfo2 carrying just
			// the name is used.
			if (col.TB() != null)
				colinfo = Columns().Y(col.TB().t().ToLower());
			else
				colinfo = Columns().Y(tablename);
			ColumnInfo2 colmeta = new ColumnInfo2(col.F(), 16, 2000);
			if (colinfo != null && colinfo.Y(col.F()))
				colmeta = colinfo.ColumnByName(col.F());

			if (onlyInfoValues && StringUtil2.CZ(colmeta.ResolveText("info:value")))
				return;

			// A bound parameter is skipped when it is not found, when its value is null, or when
			// the map already has a key equal to the raw field name.
			if (ColumnBinding.c(val))
			{
				BindParameter root =
					MethodCall(cal, ((VariableExpression) (val)).GetName());
				if (root != null && root.GetValue() != null && !fields.ContainsKey(fieldname)) {
					object value = root.GetValue();

					string s;
					if (value is string)
					{
						// For the listed type codes, strings are first parsed by builtin.Format
						// with the column's U(), then turned to text by custom.ToText. Other
						// strings are kept verbatim, and non-string values go straight through
						// custom.ToText.
						if (colmeta.m() == 7 || colmeta.m() == 8 || colmeta.m() == 15 || colmeta.m() == 6 || colmeta.m()==5)
							s = custom.ToText(builtin.Format((string) value, colmeta.m(), colmeta.U()));
						else
							s = (string) value;
					}
					else
						s = custom.ToText(root.GetValue());
					if ((s != null))
						PutValue(fields, field, s, getkeysonly);
				}
			}
			else if ((val is ArgumentHolder)) {
				// Builds a parenthesised, comma-separated list. A numeric literal 1 and a string
				// literal x give "(1,'x')". Only String and Text kinds are quoted, and an empty
				// list still stores "()".
				TextBuilder sb = new TextBuilder();
				Expression[] vals = ((ArgumentHolder) (val)).X();
				for (int i = 0; i < vals.Length; i++) {
					Expression item = vals[i];
					if (sb.D() > 0)
						sb.Md(",");
					ValueKind type = ValueKind.Unknown;
					string s = "";
					if (ColumnBinding.c(item)) {
						BindParameter root =
							MethodCall(cal, ((VariableExpression) (item)).GetName());
						if (root != null && root.GetValue() != null && !fields.ContainsKey(fieldname)) {
							// A bound item's kind comes from the column type through
							// ColumnMapRewriter.Bd, not from the value, and that kind decides
							// quoting below.
							type = ColumnMapRewriter.Bd(colmeta.m());
							object value = root.GetValue();
							if (value is string)
							{
								if (colmeta.m() == 7 || colmeta.m() == 8 || colmeta.m() == 15 || colmeta.m() == 6 || colmeta.m()==5)
									s = custom.ToText(builtin.Format((string) value, colmeta.m(), colmeta.U()));
								else
									s = (string) value;
							}
							else
								s = custom.ToText((value));
						}
					}
					else
					{
						SqlValue arg = item.Ta();
						type = arg.c();
						string ss = arg.c("");
						// Date literals are reformatted by the datetime converter for the column's
						// type; other literals keep the text from arg.c("").
						if (ValueKind.Date == type) {
							s = custom.ToText(datetime.Format(ss, colmeta.m(), colmeta.U()));
						} else {
							s = ss;
						}
					}
					if (type == ValueKind.String || type == ValueKind.Text) {
						sb.Md("'").Md(s).Md("'");
					} else {
						sb.Md(s);
					}
				}
				PutValue(fields, field, "(" + sb.ToString() + ")", getkeysonly);
			}
			else if ((val is VariableExpression)) {
				SqlValue lit = val == null ? null : val.Ta();
				// A Null-kind literal stores nothing, so the column is left out of the map.
				if (lit != null && (ValueKind.Null != lit.c())) {
					string s;
					if (colmeta.m() == 7 || colmeta.m() == 8 || colmeta.m()==15) {
						if (ValueKind.Date == lit.c()) {
							s = custom.ToText(datetime.Format(lit.c(null),
									colmeta.m(), colmeta.U()));
						} else {
							s = custom.ToText(builtin.Format(lit.c(null),
									colmeta.m(), colmeta.U()));
						}
					} else if (colmeta.m() == 6 || colmeta.m()==5) {
						string temp = lit.c(null);
						object converted;
						try {
							converted = builtin.Format(temp,
									colmeta.m(), colmeta.U());
						} catch (LogException) {
							if (driver.GetBoolOptionOr(OptionKey.IgnoreConversionErrors, false)) {
								converted = temp;
							} else {
								throw;
							}
						}
						s = custom.ToText(converted);
					} else {
						s = lit.c(null);
					}
					if (s != null)
						PutValue(fields, field, s, getkeysonly);
				}
			}
		}

		private PropertyDictionary<string, ColumnList2> Columns()
		{
			// Loads once per builder. If GetResultSets throws, the empty dictionary stays cached,
			// so every lookup misses and default metadata is used.
			if (tablecolumns == null)
			{
				tablecolumns = new PropertyDictionary<string, ColumnList2>();
				if (columnAquery.c() != null) {
					try {
						tablecolumns =
							driver.GetResultSets(columnAquery.c());
					}
					catch (Exception) {
					}
				}
			}
			return tablecolumns;
		}

		private static void CheckReadOnly(Connection driver, Expression2 col,
							  ColumnList2 columns)
		{
			// A column missing from the table throws first. A computed column throws next, unless
			// the connection setting "allowreadonlycolumnsinupdate" is true.
			if (!columns.Y(col.F()))
			{
				throw
					SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidStatement, "The column [{0}] does not exist",
						 new object[] {col.F()});
			}
			else if (!driver.GetSettingBool("allowreadonlycolumnsinupdate", false) && columns.IsComputedByName(col.F()))
				throw
					SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidStatement,
						"Column [{0}] could not be updated. This column is read-only.",
						new object[] {col.F()});
		}

		private static BindParameter MethodCall(BindParameterList cal, string funcname)
		{
			BindParameter root = ColumnMapRewriter.U(cal, funcname);
			return root;
		}

		//Suppress schemaname, collationname, domainname in field name

		private static string FieldName(string colname)
		{
			string fname;
			// A name with '#' is cut through StringHelper.Y from the start to the first '#'. When
			// that gives an empty result, StringUtil2.Uf with "#" and "_" is applied to the whole
			// name instead.
			if (colname.IndexOf('#') >= 0)
			{
				fname = StringHelper.Y(colname, 0, colname.IndexOf('#'));

				if (StringUtil2.CZ(fname))
					fname = StringUtil2.Uf(colname, "#", "_");
				return fname;
			}
			return colname;
		}

		private void PutValue(ValueMap fields, string field, string s,
							  bool getkeysonly)
		{
			var o = FieldName(field);
			// RawColumnNames keeps the full field name as the key; otherwise the '#'-stripped name
			// is used.
			string t = SapCommandRegistry.ConfigurationOptions.D(OptionKey.RawColumnNames) ? field : o;

			if ((SapCommandRegistry.ConfigurationOptions.D(OptionKey.MappedColumnNames)))
			{
				// With MappedColumnNames, the first stored column "Name" records "map:mappedname1"
				// as "Name" and stores its value under "mappedname1". Because the counter advances
				// on every call, repeated columns get separate keys.
				fields.b("map:mappedname" + mapCount, t);
				t = "mappedname" + (mapCount++);
			}

			// When getkeysonly is true and the key exists, a single string is replaced by a
			// ResultList holding the old value and then the new one, and later values are
			// appended. Without getkeysonly the new value is stored under the key through
			// fields.b.
			if (fields.ContainsKey(t) && getkeysonly)
			{
				object curval = fields.S(t);
				if ((curval is ResultList<string>))
				{
					((ResultList<string>) curval).Add(s);
				}
				else
				{
					fields.Remove(t);
					string firstval = (string) curval;

					ResultList<string> nl = new ResultList<string>();
					nl.Add(firstval);
					nl.Add(s);
					fields.b(t, nl);
				}
			}
			else
				fields.b(t, s);

		}

	} // class
} // namespace
