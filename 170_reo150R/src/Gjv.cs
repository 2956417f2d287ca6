/*
 * Builds tabular result sets for catalog stored-procedure calls from table, view and column
 * metadata. Each public method reads its arguments from a GtW array, taking unnamed ones by
 * position and named ones by comparing them with the parameter-name constants below. It then
 * queries the kY metadata, appends one WcG row per table, column or foreign key, and wraps those
 * rows together with a column set from GjR.G in a Gjh. Failures during the metadata work are
 * rethrown as GGj with code 20, and a missing required name raises GGj before any metadata is
 * read. Column rows get their type codes from GetOleDbType, and the provider-type listing filters
 * the static ProviderTypes table.
 */
using System;
using System.Collections.Generic;

using cwd;

using bM;
using WA;
using um;

using cwe;
using cwf;

namespace reo150R
{
  /// <summary>
  /// Every member is static, and the shown methods only read the static fields, so the methods may
  /// be called in any order.
  /// </summary>
  internal sealed class Gjv
	{
		/// <summary>
		/// N compares incoming parameter names with O, cwo and W to fill the table name, schema and
		/// type. Several of these constants hold the same text, so editing one leaves the others as
		/// they are.
		/// </summary>
		public static string S = "sp_tables_rowset";
		public static string O = "@table_name";
		public static string cwo = "@table_schema";
		public static string W = "@table_type";
		/// <summary>
		/// y compares names only with g and U, so a table name passed by name is not picked up
		/// there.
		/// </summary>
		public static string cwp = "sp_tables_rowset2";
		public static string g = "@table_schema";
		public static string U = "@table_type";
		/// <summary>
		/// J compares names with cwr, K, cws, h and n, and when the cwr value is missing it builds
		/// its error message from cwq and cwr through GWz.i.
		/// </summary>
		public static string cwq = "sp_foreign_keys_rowset";
		public static string cwr = "@pk_table_name";
		public static string K = "@pk_table_schema";
		public static string cws = "@foreignkey_tab_name";
		public static string h = "@foreignkey_tab_schema";
		public static string n = "@foreignkey_tab_catalog";
		/// <summary>
		/// e compares names with i, l, C, cwt and t, and builds its missing-name error from p and
		/// i.
		/// </summary>
		public static string p = "sp_foreign_keys_rowset2";
		public static string F = "sp_foreign_keys_rowset;2";
		public static string i = "@foreignkey_tab_name";
		public static string l = "@foreignkey_tab_schema";
		public static string C = "@pk_table_name";
		public static string cwt = "@pk_table_schema";
		public static string t = "@pk_table_catalog";
		/// <summary>
		/// f compares names with d, q, B and z only.
		/// </summary>
		public static string x = "sp_foreign_keys_rowset3";
		public static string cwu = "sp_foreign_keys_rowset;3";
		public static string d = "@foreignkey_tab_schema";
		public static string q = "@foreignkey_tab_catalog";
		public static string B = "@pk_table_schema";
		public static string z = "@pk_table_catalog";
		public static string OS = "sp_catalogs_rowset2";
		/// <summary>
		/// m compares names with Om, OW and Oy, and builds its missing-table-name error from OO and
		/// Om.
		/// </summary>
		public static string OO = "sp_tables_info_90_rowset_64";
		public static string Om = "@table_name";
		public static string OW = "@table_schema";
		public static string Oy = "@table_type";
		public static string Og = "sp_indexes_100_rowset";
		public static string OU = "sp_indexes_100_rowset2";
		/// <summary>
		/// Both column methods compare names with OJ, OK and OV. A has no table-name argument and
		/// uses only OK and OV.
		/// </summary>
		public static string Or = "sp_columns_100_rowset";
		public static string OJ = "@table_name";
		public static string OK = "@table_schema";
		public static string OV = "@column_name";
		public static string Oh = "sp_columns_100_rowset2";
		public static string On = "sp_table_statistics2_rowset";
		/// <summary>
		/// m(GtW[]) reads OF and Oi by name only, so unnamed arguments to it are ignored.
		/// </summary>
		public static string Op = "sp_provider_types_100_rowset";
		public static string OF = "@data_type";
		public static string Oi = "@best_match";
		public static string Ol = "sp_check_constbytable_rowset";
		public static string OC = "@table_name";
		public static string OA = "@table_schema";
		public static string Ot = "@constraint_name";
		public static string Ox = "@constraint_schema";
		public static string Oe = "sp_reset_connection";
		public static string Od = "sp_getschemalock";
		public static string Oq = "sp_releaseschemalock";
		
		/// <summary>
		/// Parameters are read in order. One whose name satisfies WRo.lY is taken by position: 0 is
		/// the schema, 1 is the table type, and later positions are ignored. Named ones set the
		/// field they match, and a later parameter overwrites an earlier one for the same field. A
		/// non-string value throws InvalidCastException here, outside any try, so the caller
		/// receives it unwrapped.
		/// </summary>
		public static Gta y(kY metadata, GtW[] parameters, DateTime created, GGM context)
		{
			string schema = null;
			string tableType = null;
			for (int index = 0; index < parameters.Length; index ++) 
			{
				string name = parameters[index].f;
				if (WRo.lY(name))
				{
					if (index == 0) 
					{
						schema = (string) parameters[index].n;
					} 
					else if (index == 1) 
					{
						tableType = (string) parameters[index].n;
					} 
				} 
				else if (Wcz.q(name, Gjv.g))
				{
					schema = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.U))
				{
					tableType = (string) parameters[index].n;
				} 
			} 
			// No table name is parsed here, so GetTables gets null for it, and context.y serves as
			// the catalog.
			Gta result = GetTables(metadata, context.y, null, schema, tableType, created);
			return result;
		}
		
		/// <summary>
		/// Uses the same parsing scheme as y but with three positions: 0 is the table name, 1 the
		/// schema and 2 the type. For example, unnamed arguments ("Orders", null, "view") make
		/// GetTables read only the xJ results for Orders.
		/// </summary>
		public static Gta N(kY metadata, GtW[] parameters, DateTime created, GGM context)
		{
			string tableName = null;
			string schema = null;
			string tableType = null;
			for (int index = 0; index < parameters.Length; index ++) 
			{
				string name = parameters[index].f;
				if (WRo.lY(name))
				{
					if (index == 0) 
					{
						tableName = (string) parameters[index].n;
					} 
					else if (index == 1) 
					{
						schema = (string) parameters[index].n;
					} 
					else if (index == 2) 
					{
						tableType = (string) parameters[index].n;
					} 
				} 
				else if (Wcz.q(name, Gjv.O))
				{
					tableName = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.cwo))
				{
					schema = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.W))
				{
					tableType = (string) parameters[index].n;
				} 
			} 
			Gta result = GetTables(metadata, context.y, tableName, schema, tableType, created);
			return result;
		}
		
		/// <summary>
		/// The type argument chooses the source. With null, both xn and xJ are read with the table
		/// name and the second list is passed to tables.H. A type matching "table" reads only xn,
		/// and one matching "view" reads only xJ. Any other type leaves tables null, so the result
		/// has its column set but no rows.
		/// </summary>
		private static Gta GetTables(kY metadata, string catalog, string tableName, string schema, string tableType, DateTime created)
		{
			try 
			{
				Wct<Wht> tables;
				WcG columns = GjR.G(GjR.c, null);
				WcG rows = new WcG();
				tables = null;
				if (tableType == null)
				{
					tables = ToList(metadata.xn(tableName));
					Wct<Wht> views = ToList(metadata.xJ(tableName));
					tables.H(views);
				} 
				else if (Wcz.q(tableType, "table"))
				{
					tables = ToList(metadata.xn(tableName));
				} 
				else if (Wcz.q(tableType, "view"))
				{
					tables = ToList(metadata.xJ(tableName));
				} 
				if (tables != null)
				{
					// Each row gets nine values in a fixed order: the catalog, the entry's values
					// for GjD.L, GjD.D and GjD.g, three nulls, the created time and a final null.
					for (int index = 0; index < tables.w(); index ++) 
					{
						Wht table = tables.y(index);
						WcG row = new WcG();
						row.Add(catalog);
						row.Add(table.Mu(GjD.L));
						row.Add(table.Mu(GjD.D));
						row.Add(table.Mu(GjD.g));
						row.Add(null);
						row.Add(null);
						row.Add(null);
						row.Add(created);
						row.Add(null);
						rows.Add(row);
					} 
				} 
				Gta result = new Gjh(columns, rows);
				return result;
			}
			catch (Exception ex)
			{
				// Any failure inside the try is rethrown as GGj code 20 carrying the text from
				// Wlk.k. This includes a null collection from the metadata failing in ToList.
				throw new GGj(20, Wlk.k(ex));
			} 
		}
		
		/// <summary>
		/// Positions 0 to 4 are the pk table, pk schema, fk table, fk schema and fk catalog. Named
		/// parameters match cws, h, n, K and cwr.
		/// </summary>
		public static Gta J(kY metadata, GtW[] parameters, GGM context)
		{
			string pkTableName = null;
			string pkSchema = null;
			string fkTableName = null;
			string fkSchema = null;
			string fkCatalog = null;
			for (int index = 0; index < parameters.Length; index ++) 
			{
				string name = parameters[index].f;
				if (WRo.lY(name))
				{
					if (index == 0) 
					{
						pkTableName = (string) parameters[index].n;
					} 
					else if (index == 1) 
					{
						pkSchema = (string) parameters[index].n;
					} 
					else if (index == 2) 
					{
						fkTableName = (string) parameters[index].n;
					} 
					else if (index == 3) 
					{
						fkSchema = (string) parameters[index].n;
					} 
					else if (index == 4) 
					{
						fkCatalog = (string) parameters[index].n;
					} 
				} 
				else if (Wcz.q(name, Gjv.cws))
				{
					fkTableName = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.h))
				{
					fkSchema = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.n))
				{
					fkCatalog = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.K))
				{
					pkSchema = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.cwr))
				{
					pkTableName = (string) parameters[index].n;
				} 
			} 
			// The pk table name is required. This check runs before the try, so its GGj is not
			// rewrapped by the catch below.
			if (WRo.lY(pkTableName))
			{
				throw new GGj(20, GWz.i(cwq, cwr));
			} 
			try 
			{
				WcG columns = GjR.G(GjR.W, null);
				WcG rows = new WcG();
				// xn receives the fk table name, which is null when only the pk table was given.
				// Each returned entry's GjD.D value then names the table whose columns sy reads.
				Wct<Wht> tables = ToList(metadata.xn(fkTableName));
				for (int index = 0; index < tables.w(); index ++) 
				{
					string tableName = tables.y(index).Mu(GjD.D);
					Wct<Wht> tableColumns = ToList(metadata.sy(tableName, default(bM.sG)));
					for (int columnIndex = 0; columnIndex < tableColumns.w(); columnIndex ++) 
					{
						Wht column = tableColumns.y(columnIndex);
						string isForeignKey = column.Mu("IsForeignKey");
						// Only columns whose IsForeignKey value matches "true" can produce a row.
						if (Wcz.q(isForeignKey, "true"))
						{
							// The row is started before the referenced-table test, so for a
							// non-matching column, continue discards it along with the two values
							// already added.
							WcG row = new WcG();
							row.Add(context.y);
							row.Add(column.Mu(GjD.n));
							string referencedTable = column.Mu("ReferencedTableName");
							// Only foreign keys that point at the requested pk table are kept.
							if (!Wcz.q(referencedTable, pkTableName))
							{
								continue;
							} 
							row.Add(referencedTable);
							row.Add(column.Mu("ReferencedColumnName"));
							row.Add(null);
							row.Add(null);
							row.Add(context.y);
							row.Add(column.Mu(GjD.n));
							row.Add(column.Mu(GjD.v));
							row.Add(column.Mu(GjD.M));
							row.Add(null);
							row.Add(null);
							// A kept row holds 18 values: catalog and referencing names, nulls, a
							// fixed 1, two "NO ACTION" strings, the built key names and a fixed 3.
							row.Add(1);
							row.Add("NO ACTION");
							row.Add("NO ACTION");
							// Key names are assembled from the column's values. With
							// ReferencedTableName "Orders", ReferencedColumnName "Id", GjD.v
							// "Lines" and GjD.M "OrderId", pkName is "PK_Orders_Id" and fkName is
							// "FK_Lines_Orders_OrderId". A null part concatenates as an empty
							// string, giving for example "PK__Id".
							string pkName = "PK_" + column.Mu("ReferencedTableName") + "_" + column.Mu("ReferencedColumnName");
							string fkName = "FK_" + column.Mu(GjD.v) + "_" + column.Mu("ReferencedTableName") + "_" + column.Mu(GjD.M);
							row.Add(pkName);
							row.Add(fkName);
							row.Add(3);
							rows.Add(row);
						} 
					} 
				} 
				Gta result = new Gjh(columns, rows);
				return result;
			}
			catch (Exception ex)
			{
				throw new GGj(20, Wlk.k(ex));
			} 
		}
		
		/// <summary>
		/// Positions 0 to 4 are the fk table, fk schema, pk table, pk schema and pk catalog, the
		/// reverse pairing of J. The fk table name is required, and the check runs before the try.
		/// </summary>
		public static Gta e(kY metadata, GtW[] parameters, GGM context)
		{
			string fkTableName = null;
			string fkSchema = null;
			string pkTableName = null;
			string pkSchema = null;
			string pkCatalog = null;
			for (int index = 0; index < parameters.Length; index ++) 
			{
				string name = parameters[index].f;
				if (WRo.lY(name))
				{
					if (index == 0) 
					{
						fkTableName = (string) parameters[index].n;
					} 
					else if (index == 1) 
					{
						fkSchema = (string) parameters[index].n;
					} 
					else if (index == 2) 
					{
						pkTableName = (string) parameters[index].n;
					} 
					else if (index == 3) 
					{
						pkSchema = (string) parameters[index].n;
					} 
					else if (index == 4) 
					{
						pkCatalog = (string) parameters[index].n;
					} 
				} 
				else if (Wcz.q(name, Gjv.i))
				{
					fkTableName = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.l))
				{
					fkSchema = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.C))
				{
					pkTableName = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.cwt))
				{
					pkSchema = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.t))
				{
					pkCatalog = (string) parameters[index].n;
				} 
			} 
			if (WRo.lY(fkTableName))
			{
				throw new GGj(20, GWz.i(p, i));
			} 
			try 
			{
				WcG columns = GjR.G(GjR.W, null);
				WcG rows = new WcG();
				// The named table's columns are read straight from sy, without first listing
				// tables through xn as J does.
				Wct<Wht> tableColumns = ToList(metadata.sy(fkTableName, default(bM.sG)));
				for (int index = 0; index < tableColumns.w(); index ++) 
				{
					Wht column = tableColumns.y(index);
					string isForeignKey = column.Mu("IsForeignKey");
					if (Wcz.q(isForeignKey, "true"))
					{
						// Each foreign-key row is built in full, with the same 18 values and key
						// names as in J, before the filter below decides whether to add it.
						WcG row = new WcG();
						row.Add(context.y);
						row.Add(column.Mu(GjD.n));
						row.Add(column.Mu("ReferencedTableName"));
						row.Add(column.Mu("ReferencedColumnName"));
						row.Add(null);
						row.Add(null);
						row.Add(context.y);
						row.Add(column.Mu(GjD.n));
						row.Add(column.Mu(GjD.v));
						row.Add(column.Mu(GjD.M));
						row.Add(null);
						row.Add(null);
						row.Add(1);
						row.Add("NO ACTION");
						row.Add("NO ACTION");
						string pkName = "PK_" + column.Mu("ReferencedTableName") + "_" + column.Mu("ReferencedColumnName");
						string fkName = "FK_" + column.Mu(GjD.v) + "_" + column.Mu("ReferencedTableName") + "_" + column.Mu(GjD.M);
						row.Add(pkName);
						row.Add(fkName);
						row.Add(3);
						string referencedTable = column.Mu("ReferencedTableName");
						// With no primary-key table name given, every foreign key of the table is
						// returned. Otherwise, only those pointing at the requested primary-key
						// table are returned.
						if (WRo.lY(pkTableName))
						{
							rows.Add(row);
						} 
						else if (Wcz.q(referencedTable, pkTableName))
						{
							rows.Add(row);
						} 
					} 
				} 
				Gta result = new Gjh(columns, rows);
				return result;
			}
			catch (Exception ex)
			{
				throw new GGj(20, Wlk.k(ex));
			} 
		}
		
		/// <summary>
		/// Lists each foreign-key column of each table that xn returns for a null name, with no
		/// filter on the rows. The row layout and key names are the same as in J.
		/// </summary>
		public static Gta f(kY metadata, GtW[] parameters, GGM context)
		{
			string pkSchema = null;
			string pkCatalog = null;
			string fkSchema = null;
			string fkCatalog = null;
			for (int index = 0; index < parameters.Length; index ++) 
			{
				string name = parameters[index].f;
				if (WRo.lY(name))
				{
					if (index == 0) 
					{
						pkSchema = (string) parameters[index].n;
					} 
					else if (index == 1) 
					{
						pkCatalog = (string) parameters[index].n;
					} 
					else if (index == 2) 
					{
						fkSchema = (string) parameters[index].n;
					} 
					else if (index == 3) 
					{
						fkCatalog = (string) parameters[index].n;
					} 
				} 
				else if (Wcz.q(name, Gjv.q))
				{
					fkCatalog = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.d))
				{
					fkSchema = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.z))
				{
					pkCatalog = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.B))
				{
					pkSchema = (string) parameters[index].n;
				} 
			} 
			try 
			{
				WcG columns = GjR.G(GjR.W, null);
				WcG rows = new WcG();
				Wct<Wht> tables = ToList(metadata.xn(null));
				for (int index = 0; index < tables.w(); index ++) 
				{
					string tableName = tables.y(index).Mu(GjD.D);
					Wct<Wht> tableColumns = ToList(metadata.sy(tableName, default(bM.sG)));
					for (int columnIndex = 0; columnIndex < tableColumns.w(); columnIndex ++) 
					{
						Wht column = tableColumns.y(columnIndex);
						string isForeignKey = column.Mu("IsForeignKey");
						if (Wcz.q(isForeignKey, "true"))
						{
							WcG row = new WcG();
							row.Add(context.y);
							row.Add(column.Mu(GjD.n));
							row.Add(column.Mu("ReferencedTableName"));
							row.Add(column.Mu("ReferencedColumnName"));
							row.Add(null);
							row.Add(null);
							row.Add(context.y);
							row.Add(column.Mu(GjD.n));
							row.Add(column.Mu(GjD.v));
							row.Add(column.Mu(GjD.M));
							row.Add(null);
							row.Add(null);
							row.Add(1);
							row.Add("NO ACTION");
							row.Add("NO ACTION");
							string pkName = "PK_" + column.Mu("ReferencedTableName") + "_" + column.Mu("ReferencedColumnName");
							string fkName = "FK_" + column.Mu(GjD.v) + "_" + column.Mu("ReferencedTableName") + "_" + column.Mu(GjD.M);
							row.Add(pkName);
							row.Add(fkName);
							row.Add(3);
							rows.Add(row);
						} 
					} 
				} 
				Gta result = new Gjh(columns, rows);
				return result;
			}
			catch (Exception ex)
			{
				throw new GGj(20, Wlk.k(ex));
			} 
		}
		
		/// <summary>
		/// Returns the GjR.I column set with no rows. The parameterless e builds an identical
		/// result.
		/// </summary>
		public static Gta H()
		{
			WcG columns = GjR.G(GjR.I, null);
			WcG rows = new WcG();
			Gta result = new Gjh(columns, rows);
			return result;
		}
		
		public static Gta e()
		{
			WcG columns = GjR.G(GjR.I, null);
			WcG rows = new WcG();
			Gta result = new Gjh(columns, rows);
			return result;
		}
		
		/// <summary>
		/// Returns one fixed row of two values, "Y" and "dbo", under the GjR.b columns.
		/// </summary>
		public static Gta J()
		{
			WcG columns = GjR.G(GjR.b, null);
			WcG rows = new WcG();
			WcG row = new WcG();
			row.Add("Y");
			row.Add("dbo");
			rows.Add(row);
			Gta result = new Gjh(columns, rows);
			return result;
		}
		
		/// <summary>
		/// Adds one row per database in array order: its Q value followed by null. An empty array
		/// gives no rows, and a null array throws NullReferenceException at databases.Length, with
		/// no catch around it.
		/// </summary>
		public static Gta f(GtY[] databases)
		{
			WcG columns = GjR.G(GjR.P, null);
			WcG rows = new WcG();
			for (int index = 0; index < databases.Length; index ++) 
			{
				WcG row = new WcG();
				row.Add(databases[index].Q);
				row.Add(null);
				rows.Add(row);
			} 
			Gta result = new Gjh(columns, rows);
			return result;
		}
		
		/// <summary>
		/// Parses the table name, schema and type the same way as N, but the table name is
		/// required. The result is wrapped only after the try completes, so a caught failure never
		/// returns a partial row list.
		/// </summary>
		public static Gta m(kY metadata, GtW[] parameters, GGM context)
		{
			WcG columns = GjR.G(GjR.K, null);
			WcG rows = new WcG();
			string tableName = null;
			string schema = null;
			string tableType = null;
			for (int index = 0; index < parameters.Length; index ++) 
			{
				string name = parameters[index].f;
				if (WRo.lY(name))
				{
					if (index == 0) 
					{
						tableName = (string) parameters[index].n;
					} 
					else if (index == 1) 
					{
						schema = (string) parameters[index].n;
					} 
					else if (index == 2) 
					{
						tableType = (string) parameters[index].n;
					} 
				} 
				else if (Wcz.q(name, Gjv.Om))
				{
					tableName = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.OW))
				{
					schema = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.Oy))
				{
					tableType = (string) parameters[index].n;
				} 
			} 
			if (WRo.lY(tableName))
			{
				throw new GGj(20, GWz.i(Gjv.OO, Gjv.Om));
			} 
			try 
			{
				Wct<Wht> tables;
				Wct<Wht> views;
				tables = null;
				views = null;
				// Source selection mirrors GetTables. A null type combines the xn and xJ results,
				// "table" or "view" picks one of them, and any other type yields no rows.
				if (tableType == null)
				{
					tables = ToList(metadata.xn(tableName));
					views = ToList(metadata.xJ(tableName));
					tables.H(views);
				} 
				else if (Wcz.q(tableType, "table"))
				{
					tables = ToList(metadata.xn(tableName));
				} 
				else if (Wcz.q(tableType, "view"))
				{
					tables = ToList(metadata.xJ(tableName));
				} 
				if (tables != null)
				{
					for (int index = 0; index < tables.w(); index ++) 
					{
						Wht table = tables.y(index);
						WcG row = new WcG();
						// Each row holds 15 values: the catalog, the entry's GjD.L, GjD.D and
						// GjD.g values, a null, then fixed numbers and nulls that are the same for
						// every table.
						row.Add(context.y);
						row.Add(table.Mu(GjD.L));
						row.Add(table.Mu(GjD.D));
						row.Add(table.Mu(GjD.g));
						row.Add(null);
						row.Add(1);
						row.Add(1);
						row.Add(21);
						row.Add(8);
						row.Add(0);
						row.Add(0);
						row.Add(0);
						row.Add(null);
						row.Add(null);
						row.Add(0);
						rows.Add(row);
					} 
				} 
			}
			catch (Exception ex)
			{
				throw new GGj(20, Wlk.k(ex));
			} 
			Gta result = new Gjh(columns, rows);
			return result;
		}
		
		/// <summary>
		/// Returns the GjR.f column set with no rows.
		/// </summary>
		public static Gta c()
		{
			WcG columns = GjR.G(GjR.f, null);
			WcG rows = new WcG();
			Gta result = new Gjh(columns, rows);
			return result;
		}
		
		/// <summary>
		/// Positions 0 to 2 are the table name, schema and column name. The table name is required,
		/// and its error message uses Or and OJ.
		/// </summary>
		public static Gta e(kY metadata, GtF collation, GtW[] parameters, GGM context)
		{
			WcG columns = GjR.G(GjR.e, null);
			WcG rows = new WcG();
			string tableName = null;
			string schema = null;
			string columnName = null;
			for (int index = 0; index < parameters.Length; index ++) 
			{
				string name = parameters[index].f;
				if (WRo.lY(name))
				{
					if (index == 0) 
					{
						tableName = (string) parameters[index].n;
					} 
					else if (index == 1) 
					{
						schema = (string) parameters[index].n;
					} 
					else if (index == 2) 
					{
						columnName = (string) parameters[index].n;
					} 
				} 
				else if (Wcz.q(name, Gjv.OJ))
				{
					tableName = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.OK))
				{
					schema = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.OV))
				{
					columnName = (string) parameters[index].n;
				} 
			} 
			if (WRo.lY(tableName))
			{
				throw new GGj(20, GWz.i(Gjv.Or, Gjv.OJ));
			} 
			try 
			{
				// The empty row list created above is replaced by GetColumnRows for the one named
				// table, with context.y as the catalog.
				rows = GetColumnRows(tableName, context.y, metadata, collation);
			}
			catch (Exception ex)
			{
				throw new GGj(20, Wlk.k(ex));
			} 
			Gta result = new Gjh(columns, rows);
			return result;
		}
		
		/// <summary>
		/// Positions 0 and 1 are the schema and column name. Column rows are gathered for each
		/// table xn returns for a null name, and each table's rows are passed to rows.T in the
		/// order the tables come back.
		/// </summary>
		public static Gta A(kY metadata, GtF collation, GtW[] parameters, GGM context)
		{
			WcG columns = GjR.G(GjR.e, null);
			WcG rows = new WcG();
			string schema = null;
			string columnName = null;
			for (int index = 0; index < parameters.Length; index ++) 
			{
				string name = parameters[index].f;
				if (WRo.lY(name))
				{
					if (index == 0) 
					{
						schema = (string) parameters[index].n;
					} 
					else if (index == 1) 
					{
						columnName = (string) parameters[index].n;
					} 
				} 
				else if (Wcz.q(name, Gjv.OK))
				{
					schema = (string) parameters[index].n;
				} 
				else if (Wcz.q(name, Gjv.OV))
				{
					columnName = (string) parameters[index].n;
				} 
			} 
			try 
			{
				Wct<Wht> tables = ToList(metadata.xn(null));
				for (int index = 0; index < tables.w(); index ++) 
				{
					string tableName = tables.y(index).Mu(GjD.D);
					rows.T(GetColumnRows(tableName, context.y, metadata, collation));
				} 
			}
			catch (Exception ex)
			{
				throw new GGj(20, Wlk.k(ex));
			} 
			Gta result = new Gjh(columns, rows);
			return result;
		}
		
		/// <summary>
		/// Reads the table's columns with sO and emits one 42-value row per column. Each branch
		/// below adds the same number of values as its alternative, so every row has the same width
		/// regardless of type. A value added in one branch needs a placeholder in the other.
		/// </summary>
		private static WcG GetColumnRows(string tableName, string catalog, kY metadata, GtF collation)
		{
			WcG rows = new WcG();
			Wct<Wht> tableColumns = ToList(metadata.sO(tableName, default(bM.sG)));
			for (int index = 0; index < tableColumns.w(); index ++) 
			{
				Wht column = tableColumns.y(index);
				WcG row = new WcG();
				row.Add(catalog);
				row.Add(column.Mu(GjD.n));
				row.Add(column.Mu(GjD.v));
				row.Add(column.Mu(GjD.M));
				row.Add(null);
				row.Add(null);
				row.Add(column.Mu(GjD.S));
				row.Add(0);
				row.Add(null);
				// Nullable and updatable come from the GjD.t and GjD.H values through WRo.b, with
				// false as its second argument. Both feed the flag value, and nullable also feeds
				// the separate 1 or 0 that follows.
				bool nullable = WRo.b(column.Mu(GjD.t), false);
				bool updatable = WRo.b(column.Mu(GjD.H), false);
				row.Add(GetColumnFlags(updatable, nullable));
				if (nullable)
				{
					row.Add(1);
				} 
				else 
				{
					row.Add(0);
				} 
				string typeName = column.Mu(GjD.i);
				// The code chosen here drives every type-dependent value added after it.
				int dataType = GetOleDbType(typeName);
				row.Add(dataType);
				row.Add(null);
				// Only TypeWChar columns report a size and twice that size, so if WRo.c yields 50
				// for ColumnSize the row gets 50 and 100. Because GetOleDbType falls back to
				// TypeWChar, unrecognised type names get these values too.
				if (dataType != Gjv.TypeWChar)
				{
					row.Add(null);
					row.Add(null);
				} 
				else 
				{
					int size = WRo.c(column.Mu("ColumnSize"), 0);
					row.Add(size);
					row.Add(size * 2);
				} 
				// TypeBigInt and TypeInt add the fixed precisions 19 and 10 with a null scale.
				// TypeNumeric reads NumericPrecision and NumericScale, so a decimal column whose
				// values yield 18 and 2 adds 18 and 2.
				if (dataType == Gjv.TypeBigInt)
				{
					row.Add(Gjv.BigIntPrecision);
					row.Add(null);
				} 
				else if (dataType == Gjv.TypeInt)
				{
					row.Add(Gjv.IntPrecision);
					row.Add(null);
				} 
				else if (dataType == Gjv.TypeNumeric)
				{
					int precision = WRo.c(column.Mu("NumericPrecision"), 0);
					int scale = WRo.c(column.Mu("NumericScale"), 0);
					row.Add(precision);
					row.Add(scale);
				} 
				else 
				{
					row.Add(null);
					row.Add(null);
				} 
				// Each TypeDate column, whether its type name was datetime, date or time, gets
				// DateScale, which is 3.
				if (dataType == Gjv.TypeDate)
				{
					row.Add(Gjv.DateScale);
				} 
				else 
				{
					row.Add(null);
				} 
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				// The collation is used only for TypeWChar columns. A null collation with such a
				// column throws NullReferenceException, which the calling method's catch turns
				// into GGj.
				if (dataType == Gjv.TypeWChar)
				{
					row.Add(collation.H());
				} 
				else 
				{
					row.Add(null);
				} 
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				// This block adds four values in either branch. For TypeWChar they are two
				// collation values with fixed numbers; otherwise they are nulls around a fixed 52.
				if (dataType == Gjv.TypeWChar)
				{
					row.Add(collation.f());
					row.Add(196609);
					row.Add(collation.S());
					row.Add(38735446068L);
				} 
				else 
				{
					row.Add(null);
					row.Add(null);
					row.Add(52);
					row.Add(null);
				} 
				row.Add(0);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(null);
				row.Add(0);
				row.Add(0);
				rows.Add(row);
			} 
			WcG result = rows;
			return result;
		}
		
		public static Gta m(GtW[] parameters)
		{
			int dataType = 0;
			int bestMatch = 0;
			WcG columns = GjR.G(GjR.g, null);
			WcG rows = new WcG();
			int index;
			string name;
			try 
			{
				for (index = 0; index < parameters.Length; index ++) 
				{
					name = parameters[index].f;
					if (Wcz.q(name, Gjv.OF))
					{
						dataType = WRo.c((string) parameters[index].n, 0);
					} 
					else if (Wcz.q(name, Gjv.Oi))
					{
						bestMatch = WRo.c((string) parameters[index].n, 0);
					} 
				} 
				// Rows follow ProviderTypes order. With both filters set, an entry must match on
				// e() and J(); with one set, only that one is compared; with neither, every
				// entry's b() row is added. For example, passing only @best_match = 1 adds the
				// entries whose J() returns 1.
				for (index = 0; index < Gjv.ProviderTypes.Length; index ++) 
				{
					if (dataType != 0 && bestMatch != 0)
					{
						if (Gjv.ProviderTypes[index].e() == dataType && Gjv.ProviderTypes[index].J() == bestMatch)
						{
							rows.Add(Gjv.ProviderTypes[index].b());
						} 
					} 
					else if (dataType != 0)
					{
						if (Gjv.ProviderTypes[index].e() == dataType)
						{
							rows.Add(Gjv.ProviderTypes[index].b());
						} 
					} 
					else if (bestMatch != 0)
					{
						if (Gjv.ProviderTypes[index].J() == bestMatch)
						{
							rows.Add(Gjv.ProviderTypes[index].b());
						} 
					} 
					else 
					{
						rows.Add(Gjv.ProviderTypes[index].b());
					} 
				} 
			}
			catch (Exception ex)
			{
				throw new GGj(20, Wlk.k(ex));
			} 
			Gta result = new Gjh(columns, rows);
			return result;
		}
		
		/// <summary>
		/// Returns the GjR.q column set with no rows.
		/// </summary>
		public static Gta P()
		{
			WcG columns = GjR.G(GjR.q, null);
			WcG rows = new WcG();
			Gta result = new Gjh(columns, rows);
			return result;
		}
		
		/// <summary>
		/// Copies the collection into a new Wct by enumerating it, so the callers work on their own
		/// list. A null collection throws NullReferenceException at the foreach.
		/// </summary>
		private static Wct<Wht> ToList(System.Collections.Generic.ICollection<Wht> items)
		{
			Wct<Wht> list = new Wct<Wht>();
			foreach (Wht item in items)
			{
				list.Add(item);
			} 
			Wct<Wht> result = list;
			return result;
		}
		
		/// <summary>
		/// Combines two bits with OR: 4 for updatable and 32 for nullable. Both set gives 36,
		/// nullable alone gives 32, and neither gives 0.
		/// </summary>
		private static int GetColumnFlags(bool updatable, bool nullable)
		{
			int flags = 0;
			int result;
			if (updatable)
			{
				flags |= 4;
			} 
			if (nullable)
			{
				flags |= 32;
			} 
			result = flags;
			return result;
		}
		
		/// <summary>
		/// Matches the type name with string.Equals, which is case-sensitive, so "Int" or "LONG"
		/// fall to TypeWChar like any unknown name. "int" and "integer" both give TypeInt (3). A
		/// null name throws NullReferenceException at the first Equals, which the calling method's
		/// catch turns into GGj.
		/// </summary>
		private static int GetOleDbType(string typeName)
		{
			int type;
			if (typeName.Equals("string"))
			{
				type = Gjv.TypeWChar;
			} 
			else if (typeName.Equals("int") || typeName.Equals("integer"))
			{
				type = Gjv.TypeInt;
			} 
			else if (typeName.Equals("long"))
			{
				type = Gjv.TypeBigInt;
			} 
			else if (typeName.Equals("boolean") || typeName.Equals("bool"))
			{
				type = Gjv.TypeBool;
			} 
			else if (typeName.Equals("float"))
			{
				type = Gjv.TypeReal;
			} 
			else if (typeName.Equals("double"))
			{
				type = Gjv.TypeDouble;
			} 
			else if (typeName.Equals("decimal"))
			{
				type = Gjv.TypeNumeric;
			} 
			else if (typeName.Equals("datetime") || typeName.Equals("date"))
			{
				type = Gjv.TypeDate;
			} 
			else if (typeName.Equals("time"))
			{
				type = Gjv.TypeDate;
			} 
			else 
			{
				type = Gjv.TypeWChar;
			} 
			return type;
		}
		
		/// <summary>
		/// Type codes returned by GetOleDbType, compared in GetColumnRows and passed into
		/// ProviderTypes entries. The codes for int, bigint and numeric also select the precision
		/// branch.
		/// </summary>
		private static int TypeWChar = 130;
		
		private static int TypeInt = 3;
		
		private static int TypeBigInt = 20;
		
		private static int TypeBool = 11;
		
		private static int TypeReal = 4;
		
		private static int TypeDouble = 5;
		
		private static int TypeNumeric = 131;
		
		private static int TypeDate = 135;
		
		/// <summary>
		/// Fixed precision and scale values that GetColumnRows writes for TypeInt, TypeBigInt and
		/// TypeDate columns.
		/// </summary>
		private static int IntPrecision = 10;
		
		private static int BigIntPrecision = 19;
		
		private static int DateScale = 3;
		
		/// <summary>
		/// Twelve entries, read only by m(GtW[]), which adds the b() rows of matching entries in
		/// this order. TypeNumeric is passed to two entries and TypeDate to four.
		/// </summary>
		private static Gjs[] ProviderTypes = new Gjs[] {new Gjs("nvarchar", Gjv.TypeWChar, 4000, "N\'", "\'", "max length", 1, 0, 4, -1, 0, 0, "nvarchar", (-1), (-1), null, null, null, 0, 1, 0), new Gjs("int", Gjv.TypeInt, 10, null, null, null, 1, 0, 3, 0, 1, 1, "int", (-1), (-1), null, null, null, 0, 1, 1), new Gjs("bigint", Gjv.TypeBigInt, 19, null, null, null, 1, 0, 3, 0, 1, 1, "bigint", (-1), (-1), null, null, null, 0, 1, 1), new Gjs("bit", Gjv.TypeBool, 1, null, null, null, 1, 0, 3, -1, 0, 0, "bit", (-1), (-1), null, null, null, 0, 1, 1), new Gjs("real", Gjv.TypeReal, 7, null, null, null, 1, 0, 3, 0, 0, 0, "real", (-1), (-1), null, null, null, 0, 1, 1), new Gjs("float", Gjv.TypeDouble, 15, null, null, null, 1, 0, 3, 0, 0, 0, "real", (-1), (-1), null, null, null, 0, 1, 1), new Gjs("decimal", Gjv.TypeNumeric, 38, null, null, "precision,scale", 1, 0, 3, 0, 1, 1, "decimal", 0, 38, null, null, null, 0, 0, 1), new Gjs("numeric", Gjv.TypeNumeric, 38, null, null, "precision,scale", 1, 0, 3, 0, 1, 1, "numeric", 0, 38, null, null, null, 0, 1, 1), new Gjs("date", Gjv.TypeDate, 10, "\'", "\'", null, 1, 0, 4, -1, 0, 0, "date", (-1), (-1), null, null, null, 0, 0, 1), new Gjs("samlldatetime", Gjv.TypeDate, 16, "\'", "\'", null, 1, 0, 4, -1, 0, 0, "samlldatetime", (-1), (-1), null, null, null, 0, 0, 1), new Gjs("datetime2", Gjv.TypeDate, 27, "\'", "\'", "scale", 1, 0, 4, -1, 0, 0, "datetime2", 0, 7, null, null, null, 0, 1, 1), new Gjs("datetime", Gjv.TypeDate, 23, "\'", "\'", null, 1, 0, 4, -1, 0, 0, "datetime", (-1), (-1), null, null, null, 0, 0, 1)};
	}
}
