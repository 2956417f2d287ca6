/*
 * Builds and reads schema metadata rows for tables, procedures and columns, and parses
 * column-selection rules. The column builder g, reached through the S and s overloads, derives
 * nullability, size, precision and scale from string inputs and writes them under the names listed
 * in L. H splits a ';'-separated rule spec into vX entries, which E and R then filter. The reader
 * and DataTable converters turn result rows into keyed rows, and m picks a vG value from which
 * .rsd files exist on disk or in resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Net.Sockets;
using System.Reflection.Emit;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Authentication;
using System.Security.Principal;
using System.ServiceProcess;
using System.Web;
using System.Windows.Forms;
using rjo150g;
using System.Collections;
using System.Data.Common;
namespace rjo150g
{
	internal class vk
	{
		/// <summary>
		/// Column schema key names; each entry pairs by index with bbx, so L[2] "ColumnOrdinal"
		/// goes with bbx[2] int.
		/// </summary>
		public static string[] L;

		/// <summary>
		/// .NET types for the keys in L, index for index; both arrays must keep the same length
		/// (30) and order.
		/// </summary>
		public static Type[] bbx;

		/// <summary>
		/// Entry separator for H's rule spec, set to ';'.
		/// </summary>
		public static char[] bby;

		static vk()
		{
			L = null;
			bbx = null;
			char[] separators = new char[1]
			{
				';'
			};
			bby = separators;
			L = new string[30]
			{
				"Id",
				"ColumnName",
				"ColumnOrdinal",
				"Ordinal",
				"TableName",
				"BaseServerName",
				"BaseSchemaName",
				"BaseCatalogName",
				"BaseTableName",
				"BaseColumnName",
				"IsDBGenerated",
				"ColumnSize",
				"IsLong",
				"IsKey",
				"IsRowVersion",
				"SystemDataType",
				"DataType",
				"IsNullable",
				"IsExpression",
				"IsHidden",
				"IsReadOnly",
				"Description",
				"IsAutoIncrement",
				"IsUnique",
				"NonVersionedProviderType",
				"AllowDBNull",
				"ProviderType",
				"NumericScale",
				"NumericPrecision",
				"ORDINAL_POSITION"
			};
			bbx = new Type[30]
			{
				typeof(string),
				typeof(string),
				typeof(int),
				typeof(int),
				typeof(string),
				typeof(string),
				typeof(string),
				typeof(string),
				typeof(string),
				typeof(string),
				typeof(bool),
				typeof(int),
				typeof(bool),
				typeof(bool),
				typeof(bool),
				typeof(Type),
				typeof(Type),
				typeof(bool),
				typeof(bool),
				typeof(bool),
				typeof(bool),
				typeof(string),
				typeof(bool),
				typeof(bool),
				typeof(int),
				typeof(bool),
				typeof(int),
				typeof(int),
				typeof(int),
				typeof(int)
			};
		}

		/// <summary>
		/// Builds a table-level row whose Id is the table name; Table gives "TABLE", View gives
		/// "VIEW", and any other kind falls through to "STORED_PROCEDURE".
		/// </summary>
		public static Xaa w(string catalog, string schema, string table, Tk kind, string properties)
		{
			Xaa row = vC.d();
			row.Wk("Id", table);
			row.Wk("TableName", table);
			row.Wk("CatalogName", catalog);
			row.Wk("SchemaName", schema);
			if (kind == Tk.Table)
			{
				row.Wk("Type", "TABLE");
			}
			else if (kind == Tk.View)
			{
				row.Wk("Type", "VIEW");
			}
			else
			{
				row.Wk("Type", "STORED_PROCEDURE");
			}
			row.Wk("Properties", properties);
			return row;
		}

		/// <summary>
		/// Builds a procedure row whose Id is the procedure name.
		/// </summary>
		public static Xaa f(string catalog, string schema, string procedure)
		{
			Xaa row = vC.d();
			row.Wk("Id", procedure);
			row.Wk("ProcedureName", procedure);
			row.Wk("CatalogName", catalog);
			row.Wk("SchemaName", schema);
			return row;
		}

		/// <summary>
		/// Shorthand for g with length "2000", no nullable text (so nullability comes from key and
		/// read-only), empty description, properties and scale, not generated, no IsOwnedByDB
		/// entry, and not hidden.
		/// </summary>
		public static Xaa S(string catalog, string schema, string table, string column, int ordinal, string dataType, bool isKey, bool isReadOnly)
		{
			return g(catalog, schema, table, column, "2000", ordinal, dataType, isKey, isReadOnly, null, "", "", "", false, null, false);
		}

		/// <summary>
		/// Same as S but passes a description through to g.
		/// </summary>
		public static Xaa s(string catalog, string schema, string table, string column, int ordinal, string dataType, bool isKey, bool isReadOnly, string description)
		{
			return g(catalog, schema, table, column, "2000", ordinal, dataType, isKey, isReadOnly, null, description, "", "", false, null, false);
		}

		public static Xaa s(string catalog, string schema, string table, string column, string length, int ordinal, string dataType, bool isKey, bool isReadOnly, string nullable, string description, string properties, string scale)
		{
			return g(catalog, schema, table, column, length, ordinal, dataType, isKey, isReadOnly, nullable, description, properties, scale, false, null, false);
		}

		/// <summary>
		/// Writes one column's schema row; the sizing values below are derived first, and then the
		/// final switch on the DbType chooses which of them are written.
		/// </summary>
		public static Xaa g(string catalog, string schema, string table, string column, string length, int ordinal, string dataType, bool isKey, bool isReadOnly, string nullable, string description, string properties, string scale, bool isGenerated, string ownedByDb, bool isHidden)
		{
			XHC data = new XHC();
			Xae entry = new Xae(data);
			entry.U(true);
			Xaa row = entry;
			// A null or empty length falls back to 2000, the same value used when conversion fails
			// below.
			if (length == null || length.Length <= 0)
			{
				length = "2000";
			}
			int size;
			try
			{
				size = lv.U(length);
			}
			catch (Exception)
			{
				size = lv.U("2000");
			}
			// Precision is size clamped to 1..38: length "50" gives 38, "10" gives 10 and "0"
			// gives 1.
			int precision = Math.Max(1, Math.Min(size, 38));
			int numericScale = 6;
			if (scale != null && scale.Length > 0)
			{
				numericScale = lv.U(scale);
			}
			// Scale defaults to 6 and never exceeds precision, so length "4" with no scale gives
			// scale 4.
			numericScale = Math.Min(precision, numericScale);
			// String key columns are capped by the MaxPrimaryKeyColumnSize setting, or by 255 when
			// that setting is zero or below; the default 2000 becomes 255.
			if (isKey && Xor.AE("string", dataType))
			{
				int maxKeySize = XWi.l.q("MaxPrimaryKeyColumnSize");
				size = ((maxKeySize <= 0) ? Math.Min(255, size) : Math.Min(maxKeySize, size));
			}
			// Explicit nullable text wins; otherwise only columns that are neither key nor
			// read-only count as nullable.
			bool isNullable = nullable != null ? XvZ.a(nullable) : !isKey && !isReadOnly;
			row.Wk("IsKey", Xor.Xf(isKey));
			row.Wk("IsReadOnly", Xor.Xf(isReadOnly));
			row.Wk("IsHidden", Xor.Xf(isHidden));
			if (ownedByDb != null)
			{
				row.Wk("IsOwnedByDB", ownedByDb);
			}
			System.Data.DbType dbType = lv.I(lv.P(dataType));
			string nullableText = (isNullable ? "true" : "false");
			// Id combines table and column, so table Orders and column Id give "[Orders][Id]".
			row.Wk("Id", string.Format("[{0}][{1}]", table, column));
			row.Wk("ColumnName", column);
			row.Wk("ColumnOrdinal", string.Concat(ordinal));
			row.Wk("Ordinal", string.Concat(ordinal));
			row.Wk("TableName", table);
			row.Wk("BaseServerName", "");
			row.Wk("BaseSchemaName", schema);
			row.Wk("BaseCatalogName", catalog);
			row.Wk("BaseTableName", table);
			row.Wk("BaseColumnName", column);
			row.Wk("IsLong", "false");
			row.Wk("IsRowVersion", "false");
			row.Wk("SystemDataType", dataType);
			row.Wk("DataType", dataType);
			row.Wk("IsNullable", nullableText);
			row.Wk("IsDBGenerated", string.Concat(isGenerated));
			row.Wk("IsExpression", "false");
			row.Wk("Description", description);
			row.Wk("IsAutoIncrement", "false");
			row.Wk("IsUnique", Xor.Xf(isKey));
			row.Wk("NonVersionedProviderType", string.Concat((int)lv.I(lv.P(dataType))));
			row.Wk("AllowDBNull", nullableText);
			row.Wk("ProviderType", string.Concat((int)lv.I(lv.P(dataType))));
			row.Wk("Properties", properties);
			// ColumnOrdinal and Ordinal keep the 0-based ordinal while ORDINAL_POSITION is
			// 1-based: ordinal 0 gives "1".
			row.Wk("ORDINAL_POSITION", string.Concat(ordinal + 1));
			// Int32, Int64, Double and Decimal get fixed sizes 4, 8, 8 and 17 with the derived
			// precision and scale; every other type keeps the derived size and writes 255 for
			// precision and scale.
			switch (dbType)
			{
			case DbType.Int32:
				row.Wk("ColumnSize", "4");
				row.Wk("NumericPrecision", string.Concat(precision));
				row.Wk("NumericScale", string.Concat(numericScale));
				break;
			case DbType.Int64:
			case DbType.Double:
				row.Wk("ColumnSize", "8");
				row.Wk("NumericPrecision", string.Concat(precision));
				row.Wk("NumericScale", string.Concat(numericScale));
				break;
			case DbType.Decimal:
				row.Wk("ColumnSize", "17");
				row.Wk("NumericPrecision", string.Concat(precision));
				row.Wk("NumericScale", string.Concat(numericScale));
				break;
			default:
				row.Wk("ColumnSize", string.Concat(size));
				row.Wk("NumericPrecision", string.Concat(255));
				row.Wk("NumericScale", string.Concat(255));
				break;
			}
			return row;
		}

		/// <summary>
		/// The suffix tests lower-case both sides, so "Orders#CACHE" counts as a cache name.
		/// </summary>
		public static bool v(string name)
		{
			return name.ToLower().EndsWith("#Cache".ToLower());
		}

		public static bool j(string name)
		{
			return name.ToLower().EndsWith("#Temp".ToLower());
		}

		public static bool d(string name)
		{
			return name.ToLower().EndsWith("#Deleted".ToLower());
		}

		/// <summary>
		/// Checks the #Cache, #Deleted and #Temp suffixes in that order and passes the length
		/// without the suffix to Xry.P: "Orders#Cache" gives 12 - 6 = 6.
		/// </summary>
		public static string b(string name)
		{
			if (v(name))
			{
				return Xry.P(name, 0, name.Length - "#Cache".Length);
			}
			if (d(name))
			{
				return Xry.P(name, 0, name.Length - "#Deleted".Length);
			}
			if (j(name))
			{
				return Xry.P(name, 0, name.Length - "#Temp".Length);
			}
			// With no recognised suffix, a non-empty TableNameDelimiter setting cuts the name at
			// its first occurrence; an empty setting returns the name unchanged.
			string delimiter = XWi.l.C("TableNameDelimiter", "");
			if (!delimiter.Equals(""))
			{
				int index = name.IndexOf(delimiter);
				if (index > -1)
				{
					return Xry.P(name, 0, index);
				}
			}
			return name;
		}

		/// <summary>
		/// Keeps the rules from spec whose target matches name under Xor.AE, plus any rule
		/// targeting "*".
		/// </summary>
		public static XmT<vX> E(string spec, string name)
		{
			XmT<vX> rules = H(spec);
			XmT<vX> matches = new XmT<vX>();
			Xmv<vX> enumerator = rules.g();
			try
			{
				while (enumerator.MoveNext())
				{
					vX current = enumerator.get_Current();
					if (Xor.AE(name, current.F) || current.F.Equals("*"))
					{
						matches.Add(current);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return matches;
		}

		public static XmT<vX> H(string spec)
		{
			XmT<vX> rules = new XmT<vX>();
			if (Xor.Xk(spec))
			{
				return rules;
			}
			string[] entries = Xor.n(spec, true, new string(bby));
			for (int i = 0; i < entries.Length; i++)
			{
				string entry = entries[i];
				string[] pair = Xry.g(entry, "=");
				// A "*" target appends one wildcard rule and returns at once, so entries after it
				// are not parsed while rules already added are kept.
				if (pair[0].Equals("*"))
				{
					vX all = new vX();
					all.V = "*";
					all.l = vy.P;
					all.F = "*";
					rules.Add(all);
					return rules;
				}
				string[] values = Xor.Ap(pair[1], ',');
				foreach (string value in values)
				{
					vy kind;
					if (value.Equals("*"))
					{
						kind = vy.P;
					}
					else if (value.Contains("-"))
					{
						kind = vy.S;
					}
					else
					{
						kind = vy.I;
					}
					vX rule = new vX();
					// Hyphens are removed from the stored value; the hyphen only selects kind S.
					rule.V = ((value.IndexOf('-') > -1) ? value.Replace("-", "") : value);
					rule.l = kind;
					rule.F = pair[0];
					rules.Add(rule);
				}
			}
			return rules;
		}

		/// <summary>
		/// A query with n set passes straight away; otherwise each b() from query.K goes into a
		/// fresh Xmn, and the result is whether Xmn.d() equals query.X().C().
		/// </summary>
		public static bool g(vF query)
		{
			Xmn seen = new Xmn();
			if (query.n)
			{
				return true;
			}
			Xmv<vo> enumerator = query.K.g();
			try
			{
				while (enumerator.MoveNext())
				{
					vo current = enumerator.get_Current();
					seen.g(current.b(), 0);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return seen.d() == query.X().C();
		}

		/// <summary>
		/// Returns true at the first "*" column, but throws a 400 error if bcq has more than one
		/// entry at that point.
		/// </summary>
		public static bool q(py query)
		{
			Xmv<iH> enumerator = query.bcq.g();
			try
			{
				while (enumerator.MoveNext())
				{
					iH current = enumerator.get_Current();
					if (current.c.Equals("*"))
					{
						if (query.bcq.C() > 1)
						{
							throw lT.b(400, "'*' must be the only column in the query when used.");
						}
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// Takes column names from the first row only and builds read-only, non-key string columns
		/// with ordinals 0, 1, 2 and so on; an empty list yields no columns.
		/// </summary>
		public static XmT<Xaa> O(string catalog, string schema, XmT<Xaa> rows, iX table)
		{
			XmT<Xaa> columns = new XmT<Xaa>();
			if (rows.C() < 1)
			{
				return columns;
			}
			string[] names = rows.d(0).Qo();
			int ordinal = 0;
			foreach (string name in names)
			{
				columns.Add(S(catalog, schema, table.e, name, ordinal++, "string", false, true));
			}
			return columns;
		}

		/// <summary>
		/// Order of checks: a #Deleted table gives vG.C; a table-specific "&lt;table&gt;.rsd" on
		/// disk or in resources gives vG.q; sys_tablecolumns.rsd gives vG.R; sys_data.rsd gives
		/// vG.C; otherwise vG.q.
		/// </summary>
		public static vG m(string directory, ly resources, string table)
		{
			if (table != null && table.Length > 0 && d(table))
			{
				return vG.C;
			}
			string columnsFile = "sys_tablecolumns.rsd";
			string columnsPath = Xor.v(directory, columnsFile);
			if (table != null && table.Length > 0)
			{
				string tableFile = table + ".rsd";
				string tablePath = "";
				// A failure while building the path leaves tablePath empty, so only resources are
				// checked for the table file.
				try
				{
					tablePath = Xor.v(directory, tableFile);
				}
				catch (Exception)
				{
				}
				if ((tablePath.Length > 0 && new XmH(tablePath).v()) || resources.E(tableFile))
				{
					return vG.q;
				}
			}
			// When Xor.Xk holds for the directory, the disk check for the columns file is skipped
			// and only resources are consulted.
			if (Xor.Xk(directory))
			{
				if (resources.E(columnsFile))
				{
					return vG.R;
				}
				if (U(directory, resources))
				{
					return vG.C;
				}
				return vG.q;
			}
			if (new XmH(columnsPath).v() || resources.E(columnsFile))
			{
				return vG.R;
			}
			if (U(directory, resources))
			{
				return vG.C;
			}
			return vG.q;
		}

		/// <summary>
		/// Looks for sys_data.rsd on disk only when Xor.Xk does not hold for the directory, then
		/// falls back to resources.
		/// </summary>
		public static bool U(string directory, ly resources)
		{
			string dataFile = "sys_data.rsd";
			string dataPath = Xor.v(directory, dataFile);
			if (!Xor.Xk(directory) && new XmH(dataPath).v())
			{
				return true;
			}
			return resources.E(dataFile);
		}

		internal static string y(Xaa column)
		{
			return column.Qh("TableName");
		}

		internal static string ve(Xaa column)
		{
			return column.Qh("Id");
		}

		/// <summary>
		/// Prefers the COLUMN_NAME key and falls back to ColumnName when it is null.
		/// </summary>
		internal static string vv(Xaa column)
		{
			string name = column.Qh("COLUMN_NAME");
			if (name == null)
			{
				name = column.Qh("ColumnName");
			}
			return name;
		}

		internal static int vj(Xaa column)
		{
			return Xor.XN(column.Qh("Ordinal"));
		}

		internal static bool vF(Xaa column)
		{
			object value = lv.y(column.Qh("IsNullable"), typeof(bool), "");
			return Xor.Ak(Xor.Xt(value), false);
		}

		internal static int vd(Xaa column)
		{
			return Xor.XN(column.Qh("ColumnSize"));
		}

		internal static string vW(Xaa column)
		{
			return column.Qh("SystemDataType");
		}

		internal static Type vb(Xaa column)
		{
			object value = lv.y(column.Qh("SystemDataType"), typeof(Type), "");
			return (Type)value;
		}

		internal static bool vL(Xaa column)
		{
			object value = lv.y(column.Qh("IS_GENERATEDCOLUMN"), typeof(bool), "");
			return Xor.Ak(Xor.Xt(value), false);
		}

		internal static bool vH(Xaa column)
		{
			return Xor.Ak(column.Qh("IsKey"), false);
		}

		/// <summary>
		/// Without an explicit IsOwnedByDB entry, a column counts as owned by the database only
		/// when it is both key and read-only.
		/// </summary>
		internal static bool vS(Xaa column)
		{
			if (column.Qh("IsOwnedByDB") == null)
			{
				return vH(column) && vr(column);
			}
			return Xor.Ak(column.Qh("IsOwnedByDB"), false);
		}

		internal static string vg(Xaa column)
		{
			return column.Qh("BaseServerName");
		}

		internal static string vA(Xaa column)
		{
			return column.Qh("BaseSchemaName");
		}

		internal static string vu(Xaa column)
		{
			return column.Qh("BaseCatalogName");
		}

		internal static string vq(Xaa column)
		{
			return column.Qh("BaseTableName");
		}

		internal static string vt(Xaa column)
		{
			return column.Qh("BaseColumnName");
		}

		internal static string vx(Xaa column)
		{
			return column.Qh("Description");
		}

		internal static bool vN(Xaa column)
		{
			object value = lv.y(column.Qh("IsExpression"), typeof(bool), "");
			return Xor.Ak(Xor.Xt(value), false);
		}

		internal static bool vr(Xaa column)
		{
			object value = lv.y(column.Qh("IsReadOnly"), typeof(bool), "");
			return Xor.Ak(Xor.Xt(value), false);
		}

		internal static bool vi(Xaa column)
		{
			object value = lv.y(column.Qh("IsUnique"), typeof(bool), "");
			return Xor.Ak(Xor.Xt(value), false);
		}

		/// <summary>
		/// True when a rule's value matches the attribute's "info:name" and the rule is of kind S,
		/// the hyphen-prefixed form from H.
		/// </summary>
		public static bool R(XmT<vX> rules, Xaa attribute)
		{
			string name = attribute.Qh("info:name");
			Xmv<vX> enumerator = rules.g();
			try
			{
				while (enumerator.MoveNext())
				{
					vX current = enumerator.get_Current();
					if (Xor.AE(current.V, name) && current.l == vy.S && current.l != vy.P)
					{
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// Scale is 6 for SystemDataType "decimal" or "double" and 0 for anything else; the
		/// comparison is case-sensitive.
		/// </summary>
		internal static int vp(Xaa column)
		{
			if (vW(column).Equals("decimal") || vW(column).Equals("double"))
			{
				return 6;
			}
			return 0;
		}

		/// <summary>
		/// Every element is cast to Xae, so any other Xaa implementation throws
		/// InvalidCastException here.
		/// </summary>
		internal static XmT<Xaa> bbz(ICollection<Xaa> columns)
		{
			XmT<Xaa> copies = new XmT<Xaa>();
			foreach (Xaa column in columns)
			{
				Xaa copy = new Xae(XHC.y(((Xae)column).b(), false), true);
				copies.Add(copy);
			}
			return copies;
		}

		/// <summary>
		/// Reads all rows from the reader and always closes it afterwards, ignoring any exception
		/// from Close.
		/// </summary>
		public static XmT<Xaa> j(IDataReader reader, Te catalog)
		{
			try
			{
				XmT<Xaa> rows = new XmT<Xaa>();
				DataTable schemaTable = reader.GetSchemaTable();
				string[] names = new string[reader.FieldCount];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = reader.GetName(i);
				}
				// With UseInternalName on, each reader column is renamed to its catalog
				// InternalColumnName, looked up through its base table name in lower case.
				if (XWi.l.C("UseInternalName"))
				{
					XmQ<string, XmQ<string, string>> internalNames = new XmQ<string, XmQ<string, string>>();
					for (int column = 0; column < names.Length; column++)
					{
						// Assumes the schema table has one row per field, in field order, so row i
						// describes column i.
						string tableName = schemaTable.Rows[column]["BaseTableName"] as string;
						if (Xor.Xk(tableName) || Xor.Xk(names[column]))
						{
							continue;
						}
						tableName = tableName.ToLower();
						// Each base table's catalog columns are fetched once and cached, even when
						// they have no internal names.
						if (!internalNames.ContainsKey(tableName))
						{
							XmT<Xaa> tableColumns = catalog.Lc(tableName, WZ.jr.U);
							XmQ<string, string> columnNames = new XmQ<string, string>();
							Xmv<Xaa> enumerator = tableColumns.g();
							try
							{
								while (enumerator.MoveNext())
								{
									Xaa current = enumerator.get_Current();
									string columnName = vv(current);
									string internalName = current.Qh("InternalColumnName");
									if (!Xor.Xk(columnName) && !Xor.Xk(internalName))
									{
										columnNames.d(columnName, internalName);
									}
								}
							}
							finally
							{
								if (enumerator != null)
								{
									((IDisposable)enumerator).Dispose();
								}
							}
							internalNames.d(tableName, columnNames);
						}
						if (internalNames.ContainsKey(tableName) && internalNames.I(tableName).ContainsKey(names[column]))
						{
							names[column] = internalNames.I(tableName).I(names[column]);
						}
					}
				}
				while (reader.Read())
				{
					XHC data = new XHC();
					Xae entry = new Xae(data);
					entry.U(true);
					Xaa row = entry;
					for (int k = 0; k < names.Length; k++)
					{
						string name = names[k];
						object value = reader.GetValue(k);
						// Null and DBNull values are stored as empty strings, so a missing value
						// cannot be told apart from an empty one.
						if (value == null || value == DBNull.Value)
						{
							value = "";
						}
						string key = Xor.Xv(name);
						row.Wk(key, Xor.Xt(value));
					}
					rows.Add(row);
				}
				return rows;
			}
			finally
			{
				try
				{
					reader.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Converts a DataTable row by row with the same key and value handling as the reader
		/// version.
		/// </summary>
		public static XmT<Xaa> vM(DataTable table)
		{
			XmT<Xaa> rows = new XmT<Xaa>();
			foreach (DataRow dataRow in table.Rows)
			{
				XHC data = new XHC();
				Xae entry = new Xae(data);
				entry.U(true);
				Xaa row = entry;
				for (int i = 0; i < table.Columns.Count; i++)
				{
					string columnName = table.Columns[i].ColumnName;
					object value = dataRow[i];
					if (value == null || value == DBNull.Value)
					{
						value = "";
					}
					string key = Xor.Xv(columnName);
					row.Wk(key, Xor.Xt(value));
				}
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>
		/// Returns normally when the column is known, and throws QueryException otherwise; a null
		/// or empty column skips the check.
		/// </summary>
		public static void f(string column, XmT<Xaa> columns, XmT<Xaa> allowed, string table)
		{
			if (column == null || column.Length <= 0)
			{
				return;
			}
			column = StripQualifier(column);
			Xmv<Xaa> enumerator = columns.g();
			try
			{
				while (enumerator.MoveNext())
				{
					Xaa current = enumerator.get_Current();
					if (Xor.AE(column, vv(current)))
					{
						return;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			enumerator = allowed.g();
			try
			{
				while (enumerator.MoveNext())
				{
					Xaa current = enumerator.get_Current();
					string name = vv(current);
					if (name == null)
					{
						continue;
					}
					// Allowed entries may be "*" (any column), "Prefix*" (case-insensitive prefix,
					// so "Cust*" admits "customerId"), or an exact match under Xor.AE.
					if ("*".Equals(name))
					{
						return;
					}
					if (name.EndsWith("*"))
					{
						string prefix = name.ToLower().Substring(0, name.Length - 1).ToLower();
						if (column.ToLower().StartsWith(prefix))
						{
							return;
						}
					}
					if (Xor.AE(column, name))
					{
						return;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			throw WX.c("QueryException", "Unrecognized column [{0}] in query for table [{1}].", new object[] { column, table });
		}

		/// <summary>
		/// The last '#' takes precedence over any '.': for "t.Col#x" Xry.P receives 0 and 5, while
		/// "dbo.Col" sends index 4 to Xry.a.
		/// </summary>
		private static string StripQualifier(string name)
		{
			int index = name.LastIndexOf('#');
			if (index > -1)
			{
				return Xry.P(name, 0, index);
			}
			index = name.LastIndexOf('.');
			if (index > -1)
			{
				return Xry.a(name, index + 1);
			}
			return name;
		}
	}

	/// <summary>
	/// One parsed rule from H: F is the target before '=', V the value without hyphens, and l its
	/// kind.
	/// </summary>
	internal class vX
	{
		public string V;
		public vy l;
		public string F;
	}
}
