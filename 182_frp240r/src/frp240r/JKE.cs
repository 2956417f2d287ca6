/*
 * Answers transaction, metadata, statement and connection calls for the SX base by running named
 * script files such as sys_transaction.rsd, sys_tables.rsd or sys_indexes.rsd through w, passing
 * inputs in an OHF filled with TG. When the script is absent, most calls pass through to base.l,
 * and some metadata calls merge both sources. The MetadataSources setting "User" turns off the
 * script path for tables, columns, indexes and procedures. Column lookups (C) and connection
 * opening (Gm) can also write per-table schema files, with the generatingSchemas flag keeping
 * these passes from nesting. rm sends CREATE, DROP and ALTER TABLE to sys_tables.rsd, and all
 * other statements to sys_data.rsd or sys_call.rsd.
 */
using System;
using System.Collections.Generic;

namespace frp240r
{
	/// <summary>
	/// Every override here builds its inputs first, then calls w, and falls back to base.l only
	/// where the code checks that it is non-null. With neither a script nor base.l, calls return a
	/// default or do nothing.
	/// </summary>
	internal class JKE : SX
	{
		/// <summary>
		/// Built the first time W runs, through EnsureColumnKeys, and shared by all instances. W
		/// passes it to JKA to pick which row attributes go into each column's metadata list.
		/// </summary>
		private static string[] columnKeys = null;
		/// <summary>
		/// True only while C or Gm is running a schema-file pass. It is reset in a finally block.
		/// While it is set, a nested C or Gm skips generation, so writing a file cannot start
		/// another pass.
		/// </summary>
		private bool generatingSchemas = false;
		/// <summary>
		/// -1 means the value has not been worked out yet. rm computes it from the interface of the
		/// first data script it handles, then reuses it for every later statement on this instance,
		/// whatever script that statement names.
		/// </summary>
		private int supportedMethods = -1;
		public JKE(qO owner, cb settings) : base(owner, settings)
		{
		}
		/// <summary>
		/// Adds ".rsd" to the name and looks the file up through x().B. It returns null when the
		/// lookup finds nothing; otherwise it joins info.k with the file name. Example:
		/// "sys_tables" becomes the path built from "sys_tables.rsd".
		/// </summary>
		private string GetScriptPath(string name)
		{
			string fileName = name + ".rsd";
			Fz info = x().B(fileName);
			string path = (null == info) ? null : cJ.Du(info.k, fileName);
			return path;
		}
		/// <summary>
		/// When sys_transaction exists, its first row's "autocommit" value decides the answer,
		/// defaulting to true. If the script returns no rows, the result is true and base.l is not
		/// asked. Without the script, base.l answers; with neither, the result is true.
		/// </summary>
		public override bool GT()
		{
			string script = GetScriptPath("sys_transaction");
			if (!cJ.vm(script))
			{
				OHF inputs = new OHF();
				inputs.TG("Verb", "GETAUTOCOMMIT");
				// This call shape is shared by the transaction methods below: no command or
				// statement, the script path, the inputs, and a final (zG)1. Only the Verb input
				// changes.
				JMJ<OuE> rows = w(null, null, null, 0, script, inputs, 0, (zG)1);
				if (rows != null && rows.Ty() > 0)
				{
					return cJ.DN(rows.XC(0).Nr("autocommit"), true);
				}
			}
			else
			{
				if (base.l != null)
				{
					return base.l.GT();
				}
			}
			return true;
		}
		/// <summary>
		/// Sends the flag to the script as the text "true" or "false". base.l is used only when
		/// there is no sys_transaction script, so the two are never both updated.
		/// </summary>
		public override void li(bool autoCommit)
		{
			string script = GetScriptPath("sys_transaction");
			if (!cJ.vm(script))
			{
				OHF inputs = new OHF();
				inputs.TG("Verb", "SETAUTOCOMMIT");
				inputs.TG("AutoCommit", autoCommit ? "true" : "false");
				w(null, null, null, 0, script, inputs, 0, (zG)1);
				return;
			}
			if (base.l != null)
			{
				base.l.li(autoCommit);
			}
		}
		/// <summary>
		/// Like Gw and GN below, this sends a single Verb to sys_transaction and returns. It
		/// forwards to base.l only without the script, and does nothing when both are missing.
		/// </summary>
		public override void GS()
		{
			string script = GetScriptPath("sys_transaction");
			if (!cJ.vm(script))
			{
				OHF inputs = new OHF();
				inputs.TG("Verb", "BEGIN");
				w(null, null, null, 0, script, inputs, 0, (zG)1);
				return;
			}
			if (base.l != null)
			{
				base.l.GS();
			}
		}
		public override void Gw()
		{
			string script = GetScriptPath("sys_transaction");
			if (!cJ.vm(script))
			{
				OHF inputs = new OHF();
				inputs.TG("Verb", "COMMIT");
				w(null, null, null, 0, script, inputs, 0, (zG)1);
				return;
			}
			if (base.l != null)
			{
				base.l.Gw();
			}
		}
		public override void GN()
		{
			string script = GetScriptPath("sys_transaction");
			if (!cJ.vm(script))
			{
				OHF inputs = new OHF();
				inputs.TG("Verb", "ROLLBACK");
				w(null, null, null, 0, script, inputs, 0, (zG)1);
				return;
			}
			if (base.l != null)
			{
				base.l.GN();
			}
		}
		/// <summary>
		/// Has no script path at all. The level comes only from base.l, and -1 means there is
		/// nothing to ask.
		/// </summary>
		public override int GX()
		{
			int result;
			if (base.l != null)
			{
				result = base.l.GX();
			}
			else
			{
				result = -1;
			}
			return result;
		}
		/// <summary>
		/// Converts the numeric level into the name the script expects: 256 to READ UNCOMMITTED,
		/// 4096 to READ COMMITTED, -1 or 65536 to REPEATABLE READ, and 1048576 to SERIALIZABLE. Any
		/// other number throws before the script runs. On the base.l path the level is passed on
		/// unchecked.
		/// </summary>
		public override void ly(int level)
		{
			string script = GetScriptPath("sys_transaction");
			if (!cJ.vm(script))
			{
				OHF inputs = new OHF();
				inputs.TG("Verb", "SETISOLATIONLEVEL");
				switch (level)
				{
				case 256:
					inputs.TG("IsolationLevel", "READ UNCOMMITTED");
					break;
				case 4096:
					inputs.TG("IsolationLevel", "READ COMMITTED");
					break;
				case -1:
				case 65536:
					inputs.TG("IsolationLevel", "REPEATABLE READ");
					break;
				case 1048576:
					inputs.TG("IsolationLevel", "SERIALIZABLE");
					break;
				default:
					throw new HE("ConnectionException", SK.x("Feature is not supported.", new object[0]));
				}
				w(null, null, null, 0, script, inputs, 0, (zG)1);
				return;
			}
			if (base.l != null)
			{
				base.l.ly(level);
			}
		}
		/// <summary>
		/// Deliberately does nothing: it has no script and does not forward to base.l.
		/// </summary>
		public override void Go()
		{
		}
		/// <summary>
		/// The list starts with base.l's catalogs, and the script rows are appended after them.
		/// Unlike most methods here, a missing sys_catalogs.rsd throws even when base.l already
		/// returned catalogs.
		/// </summary>
		public override TJS[] Gb()
		{
			JMJ<TJS> catalogs = new JMJ<TJS>();
			if (base.l != null)
			{
				TJS[] baseCatalogs = base.l.Gb();
				if (baseCatalogs != null)
				{
					TJS[] array = baseCatalogs;
					for (int i = 0; i < array.Length; i++)
					{
						TJS item = array[i];
						catalogs.Add(item);
					}
				}
			}
			string script = GetScriptPath("sys_catalogs");
			if (!cJ.vm(script))
			{
				JMJ<OuE> rows = w(null, null, null, 0, script, null, 0, (zG)4);
				if (rows != null)
				{
					JKA properties = new JKA(null);
					using (OHz<OuE> enumerator = rows.B())
					{
						while (enumerator.MoveNext())
						{
							OuE row = enumerator.get_Current();
							string catalogName = row.Nr("BaseCatalogName");
							// JKA built with null keys turns the whole row into the catalog's
							// metadata list.
							JMJ<string> metadataSources = (JMJ<string>)properties.n(row);
							catalogs.Add(new TJS(catalogName, metadataSources));
						}
					}
				}
			}
			else
			{
				throw SK.f("ConnectionException", "Invalid object name '{0}'.", new object[]
				{
					"sys_catalogs.rsd"
				});
			}
			return catalogs.t(typeof(TJS));
		}
		/// <summary>
		/// Same merge order as Gb: base.l schemas first, then script rows. A null catalog means no
		/// CatalogName filter is sent. A missing sys_schemas.rsd throws.
		/// </summary>
		public override TOK[] lJ(string catalog)
		{
			JMJ<TOK> schemas = new JMJ<TOK>();
			if (base.l != null)
			{
				TOK[] baseSchemas = base.l.lJ(catalog);
				if (baseSchemas != null)
				{
					TOK[] array = baseSchemas;
					for (int i = 0; i < array.Length; i++)
					{
						TOK item = array[i];
						schemas.Add(item);
					}
				}
			}
			string script = GetScriptPath("sys_schemas");
			if (!cJ.vm(script))
			{
				OHF inputs = new OHF();
				if (catalog != null)
				{
					inputs.TG("CatalogName", catalog);
				}
				JMJ<OuE> rows = w(null, null, null, 0, script, inputs, 0, (zG)4);
				if (rows != null)
				{
					using (OHz<OuE> enumerator = rows.B())
					{
						while (enumerator.MoveNext())
						{
							OuE row = enumerator.get_Current();
							// Unlike Gb, the metadata here comes from GetPropertyPairs, so it
							// holds alternating attribute names and values.
							JMJ<string> metadataSources = GetPropertyPairs(row);
							schemas.Add(new TOK(row.Nr("BaseCatalogName"), row.Nr("BaseSchemaName"), metadataSources));
						}
					}
				}
			}
			else
			{
				throw SK.f("ConnectionException", "Invalid object name '{0}'.", new object[]
				{
					"sys_schemas.rsd"
				});
			}
			return schemas.t(typeof(TOK));
		}
		/// <summary>
		/// The script is skipped when MetadataSources is "User". GetTablesFromScript also returns
		/// null when there is no sys_tables script. Only a null result falls back to base.l or to
		/// an empty array; an empty array from the script is returned as it is.
		/// </summary>
		public override TOX[] b(string catalog, string schema, string table, string[] tableTypes)
		{
			string sources = base.R.Fy("MetadataSources");
			TOX[] tables = cJ.DE(sources, "User") ? null : this.GetTablesFromScript(catalog, schema, table, tableTypes);
			TOX[] result;
			if (tables != null)
			{
				result = tables;
			}
			else
			{
				if (base.l != null)
				{
					result = base.l.b(catalog, schema, table, tableTypes);
				}
				else
				{
					result = new TOX[0];
				}
			}
			return result;
		}
		/// <summary>
		/// Script columns win, and base.l is asked only when they are null. The column argument
		/// reaches only base.l, because the script is filtered by catalog, schema and table. The
		/// returned array is never null.
		/// </summary>
		public override TJz[] C(string catalog, string schema, string table, string column)
		{
			string sources = base.R.Fy("MetadataSources");
			TJz[] columns = cJ.DE(sources, "User") ? null : this.GetColumnsFromScript(catalog, schema, table);
			if (null == columns && base.l != null)
			{
				columns = base.l.C(catalog, schema, table, column);
			}
			if (!this.generatingSchemas)
			{
				bool locked = false;
				try
				{
					this.generatingSchemas = true;
					string generateSchemaFiles = base.R.Fy("GenerateSchemaFiles");
					bool ignoreGenerate = base.R.lG("_ignore_generateschemafiles", false);
					// Generation runs only when GenerateSchemaFiles matches "OnUse" and the hidden
					// "_ignore_generateschemafiles" option is not set.
					if (cJ.Dj("OnUse", generateSchemaFiles) && !ignoreGenerate)
					{
						// locked records whether t().c() was called, so the finally block calls
						// t().P() only in that case. Setting the flag inside the try makes sure it
						// is cleared even if generation throws.
						if (t().B() != null)
						{
							t().c();
							locked = true;
						}
						string lastCatalog = null;
						string lastSchema = null;
						string lastTable = null;
						if (columns != null)
						{
							TJz[] array = columns;
							for (int i = 0; i < array.Length; i++)
							{
								TJz current = array[i];
								// A file is written each time the table, schema or catalog differs
								// from the previous column only, not from every table seen so far.
								// Columns ordered A, A, B, A would write A, B and then A again.
								if (!cJ.DE(lastTable, current.Y()) || !cJ.DE(lastSchema, current.k()) || !cJ.DE(lastCatalog, current.P()))
								{
									this.GenerateSchemaFile(current.P(), current.k(), current.Y());
									lastCatalog = current.P();
									lastSchema = current.k();
									lastTable = current.Y();
								}
							}
						}
					}
				}
				finally
				{
					if (locked)
					{
						t().P();
					}
					this.generatingSchemas = false;
				}
			}
			TJz[] result;
			if (columns != null)
			{
				result = columns;
			}
			else
			{
				result = new TJz[0];
			}
			return result;
		}
		/// <summary>
		/// Unlike most lookups here, this returns null rather than an empty array when base.l is
		/// missing; m below does the same.
		/// </summary>
		public override TOY[] ri(string catalog, string schema, string table)
		{
			TOY[] result;
			if (base.l != null)
			{
				result = base.l.ri(catalog, schema, table);
			}
			else
			{
				result = null;
			}
			return result;
		}
		public override TTq[] m(string catalog, string schema, string table, int scope)
		{
			TTq[] keys = null;
			if (base.l != null)
			{
				keys = base.l.m(catalog, schema, table, scope);
			}
			TTq[] result = keys;
			return result;
		}
		/// <summary>
		/// Each filter is sent only when it is non-null. A missing script, or MetadataSources set
		/// to "User", throws Jub instead of asking base.l.
		/// </summary>
		public override TTl[] ry(string catalog, string schema, string table)
		{
			JMJ<TTl> indexes = new JMJ<TTl>();
			string sources = base.R.Fy("MetadataSources");
			string script = cJ.DE(sources, "User") ? null : this.GetScriptPath("sys_indexes");
			if (!cJ.vm(script))
			{
				JMJ<OuE> rows = null;
				OHF inputs = new OHF();
				if (catalog != null)
				{
					inputs.TG("CatalogName", catalog);
				}
				if (schema != null)
				{
					inputs.TG("SchemaName", schema);
				}
				if (table != null)
				{
					inputs.TG("TableName", table);
				}
				try
				{
					rows = this.w(null, null, null, 0, script, inputs, 0, (zG)1);
				}
				catch (HE ex)
				{
					bool caseSensitive = base.R.lQ((TTr)27, false);
					if (caseSensitive && cJ.DE("404", ex.h()))
					{
						throw SK.f(ex.h(), ex.a() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[]
						{
							frp240r.N.r
						});
					}
					throw;
				}
				// Catalog and schema default to R.FK() and R.Fr() for each row. A row's
				// BaseCatalogName replaces the catalog when either option 158 or 159 is set.
				// BaseSchemaName replaces the schema only under option 159.
				bool includeSchema = base.R.OT((TTr)159);
				bool includeCatalog = base.R.OT((TTr)158);
				TNV<string, int> positions = new TNV<string, int>();
				int position = 0;
				using (OHz<OuE> enumerator = rows.B())
				{
					while (enumerator.MoveNext())
					{
						OuE row = enumerator.get_Current();
						string catalogName = base.R.FK();
						string schemaName = base.R.Fr();
						if (includeSchema || includeCatalog)
						{
							if (row.Nr("BaseCatalogName") != null)
							{
								catalogName = row.Nr("BaseCatalogName");
							}
							if (includeSchema && row.Nr("BaseSchemaName") != null)
							{
								schemaName = row.Nr("BaseSchemaName");
							}
						}
						// This overwrites the table parameter, so a row without TableName takes
						// the name from the last row that had one.
						if (row.Nr("TableName") != null)
						{
							table = row.Nr("TableName");
						}
						string columnName = row.Nr("ColumnName");
						string indexName = row.Nr("IndexName");
						// IndexType defaults to 3 when missing or unreadable. A key column is
						// always reported as unique.
						int indexType = cJ.Dm(row.Nr("IndexType"), 3);
						bool isKey = cJ.DN(row.Nr("IsKey"), false);
						bool isUnique = isKey || cJ.DN(row.Nr("IsUnique"), false);
						// Without an IndexName, a name is built from catalog, schema and table
						// plus "PRIMARYKEY" for key rows or the column name otherwise. Key columns
						// therefore share one index, and each other column gets its own.
						if (cJ.vm(indexName))
						{
							indexName = lz.O(catalogName, schemaName, table, isKey ? "PRIMARYKEY" : columnName);
						}
						// positions holds the last ordinal given for each index name. Three rows
						// of index "ix" get 0, 1 and 2, and the first row of any new name starts
						// again at 0.
						if (positions.ContainsKey(indexName))
						{
							position = positions.t(indexName) + 1;
						}
						else
						{
							position = 0;
						}
						string sortOrder = row.Nr("IndexSortOrder");
						if (sortOrder == null)
						{
							sortOrder = "A";
						}
						positions.u(indexName, position);
						indexes.Add(new TTl(base.a(catalogName), this.t(schemaName), table, indexName, columnName, isUnique, isKey, indexType, sortOrder, position, null));
					}
				}
				return indexes.t(typeof(TTl));
			}
			throw new Jub("Get_indexes is not supported.");
		}
		/// <summary>
		/// Matching script rows come first and base.l's procedures are appended. A missing script
		/// does not throw here; the result then holds only base.l's entries.
		/// </summary>
		public override TOc[] rX(string catalog, string schema, string procedure)
		{
			JMJ<TOc> procedures = new JMJ<TOc>();
			string sources = base.R.Fy("MetadataSources");
			string script = cJ.DE(sources, "User") ? null : this.GetScriptPath("sys_sps");
			if (!cJ.vm(script))
			{
				JMJ<OuE> rows = null;
				OHF inputs = new OHF();
				if (catalog != null)
				{
					inputs.TG("CatalogName", catalog);
				}
				if (schema != null)
				{
					inputs.TG("SchemaName", schema);
				}
				if (procedure != null)
				{
					inputs.TG("ProcedureName", procedure);
				}
				try
				{
					rows = this.w(null, null, null, 0, script, inputs, 0, (zG)1);
				}
				catch (HE ex)
				{
					bool caseSensitive = base.R.lQ((TTr)27, false);
					if (caseSensitive && cJ.DE("404", ex.h()))
					{
						throw SK.f(ex.h(), ex.a() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[]
						{
							frp240r.N.r
						});
					}
					throw;
				}
				JKA properties = new JKA(null);
				using (OHz<OuE> enumerator = rows.B())
				{
					while (enumerator.MoveNext())
					{
						OuE row = enumerator.get_Current();
						string catalogName = row.Nr("BaseCatalogName");
						string schemaName = row.Nr("BaseSchemaName");
						string procedureName = row.Nr("ProcedureName");
						string procedureType = row.Nr("ProcedureType");
						if (cJ.vm(procedureType))
						{
							procedureType = "PROCEDURE";
						}
						string description = row.Nr("Description");
						// A null filter or a null row value counts as a match, so rows are dropped
						// only when both values are present and OKV.B rejects the pair.
						bool catalogMatches = catalog == null || catalogName == null || OKV.B(catalog, catalogName);
						bool schemaMatches = schema == null || schemaName == null || OKV.B(schema, schemaName);
						if (catalogMatches && schemaMatches)
						{
							JMJ<string> metadataSources = (JMJ<string>)properties.n(row);
							procedures.Add(new TOc(base.a(catalogName), this.t(schemaName), procedureName, procedureType, description, metadataSources));
						}
					}
				}
			}
			if (base.l != null)
			{
				TOc[] baseProcedures = base.l.rX(catalog, schema, procedure);
				if (baseProcedures != null)
				{
					TOc[] array = baseProcedures;
					for (int i = 0; i < array.Length; i++)
					{
						TOc item = array[i];
						procedures.Add(item);
					}
				}
			}
			return procedures.t(typeof(TOc));
		}
		/// <summary>
		/// With a script present, base.l is never asked, even when the script yields no parameters.
		/// </summary>
		public override TOr[] rT(string catalog, string schema, string procedure)
		{
			string sources = base.R.Fy("MetadataSources");
			string script = cJ.DE(sources, "User") ? null : this.GetScriptPath("sys_spparams");
			if (!cJ.vm(script))
			{
				OHF inputs = new OHF();
				OuE info = JKX.t();
				info.XA("description", "Stored procedure listing from sys script.");
				if (procedure != null)
				{
					inputs.TG("ProcedureName", procedure);
				}
				if (catalog != null)
				{
					inputs.TG("CatalogName", catalog);
				}
				if (schema != null)
				{
					inputs.TG("SchemaName", schema);
				}
				JMJ<OuE> rows = null;
				try
				{
					rows = this.w(null, null, null, 0, script, inputs, 0, (zG)1);
				}
				catch (HE ex)
				{
					bool caseSensitive = base.R.lQ((TTr)27, false);
					if (caseSensitive && cJ.DE("404", ex.h()))
					{
						throw SK.f(ex.h(), ex.a() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[]
						{
							frp240r.N.r
						});
					}
					throw;
				}
				int position = 0;
				JMJ<TOr> parameters = new JMJ<TOr>();
				JKA properties = new JKA(null);
				using (OHz<OuE> enumerator = rows.B())
				{
					while (enumerator.MoveNext())
					{
						OuE row = enumerator.get_Current();
						string catalogName = row.Nr("BaseCatalogName");
						string schemaName = row.Nr("BaseSchemaName");
						string procedureName = row.Nr("ProcedureName");
						// Rows without a ProcedureName are skipped and do not use up a position.
						if (!cJ.vm(procedureName))
						{
							string parameterName = row.Nr("ParameterName");
							string direction = row.Nr("Direction");
							string dataTypeName = row.Nr("DataTypeName");
							string columnSize = row.Nr("ColumnSize");
							if (cJ.vm(columnSize))
							{
								// A missing ColumnSize becomes "2000". IsNullable defaults to true
								// and IsRequired to false.
								columnSize = "2000";
							}
							string numericScale = row.Nr("NumericScale");
							string description = row.Nr("Description");
							bool nullable = cJ.DN(row.Nr("IsNullable"), true);
							bool isRequired = cJ.DN(row.Nr("IsRequired"), false);
							JMJ<string> metadataSources = (JMJ<string>)properties.n(row);
							// position grows across all procedures in the result, not per
							// procedure. Two procedures with two parameters each get 0, 1, 2 and
							// 3.
							parameters.Add(JuX.I(base.a(catalogName), this.t(schemaName), procedureName, parameterName, direction, nullable, isRequired, dataTypeName, columnSize, numericScale, description, position++, metadataSources));
						}
					}
				}
				return parameters.t(typeof(TOr));
			}
			if (base.l != null)
			{
				return base.l.rT(catalog, schema, procedure);
			}
			return new TOr[0];
		}
		/// <summary>
		/// Functions and their parameters (rC below) have no script path and come only from base.l,
		/// or an empty array.
		/// </summary>
		public override TOc[] rb(string catalog, string schema, string function)
		{
			TOc[] result;
			if (base.l != null)
			{
				result = base.l.rb(catalog, schema, function);
			}
			else
			{
				result = new TOc[0];
			}
			return result;
		}
		public override TOr[] rC(string catalog, string schema, string function)
		{
			TOr[] result;
			if (base.l != null)
			{
				result = base.l.rC(catalog, schema, function);
			}
			else
			{
				result = new TOr[0];
			}
			return result;
		}
		/// <summary>
		/// CREATE, DROP and ALTER are recognised by which parsed part is non-null. When a handler
		/// returns null because sys_tables is missing, control reaches the base.l fallback at the
		/// end. Any other statement runs through base.i with a data or call script.
		/// </summary>
		public override El rm(qq query, TOV parameters, int options)
		{
			El result = null;
			TOE statement = query.Qi();
			JzM parsed = statement.n();
			// lz.W is applied to the parsed statement before dispatch unless bJ.W reports the
			// options as set.
			if (!bJ.W(options))
			{
				lz.W(parsed, parameters, base.R.FT());
			}
			if (parsed.B() != null)
			{
				result = this.CreateTable(statement);
			}
			else
			{
				if (parsed.DD() != null)
				{
					result = this.DropTable(statement);
				}
				else
				{
					if (parsed.Dj() != null)
					{
						result = this.AlterTable(statement);
					}
					else
					{
						int kind = statement.P();
						// If Tdu.V accepts the name from SX.a, it is replaced with JuX.j's form
						// before being used as the Table input and in error messages.
						string table = SX.a(statement, kind);
						if (Tdu.V(table))
						{
							table = JuX.j(table);
						}
						// Only kind 1 without parsed.u() counts as a data statement and uses
						// sys_data.rsd; every other statement goes to sys_call.rsd. Both paths are
						// built under R.qd() directly, not through GetScriptPath.
						bool isData = kind == 1 && !parsed.u();
						string script;
						if (isData)
						{
							script = cJ.E(base.R.qd(), "sys_data.rsd");
						}
						else
						{
							script = cJ.E(base.R.qd(), "sys_call.rsd");
						}
						OHF inputs;
						// When lz.u accepts the statement, the script gets only the Table input
						// below.
						if (lz.u(base.R, statement))
						{
							inputs = new OHF();
						}
						else
						{
							// Call-style statements may take call details from a qN command whose
							// source is a JGY. The check throws only when V finds nothing and
							// option 185 is on; that option defaults to the
							// ValidateStoredProcedureParameters setting, itself false by default.
							if (statement.P() == 4 || parsed.u())
							{
								JKG callInfo = null;
								if (query is qN)
								{
									qN command = (qN)query;
									JPi source = command.u();
									if (source != null && source is JGY)
									{
										callInfo = ((JGY)source).R();
									}
								}
								int flags = FS.x | FS.P | FS.bmb;
								if (V(script, flags) == null && base.R.lQ((TTr)185, base.R.lG("ValidateStoredProcedureParameters", false)))
								{
									throw new HE("CoreException", cJ.WT("<{0}> is not a valid stored procedure.", table));
								}
								inputs = t(statement, parameters, callInfo);
							}
							else
							{
								// Data statements require the data script to be known to x().B.
								// Option 123 decides whether JTA builds the inputs from the
								// statement and parameters or they start empty.
								Fz scriptInfo = x().B(script);
								if (scriptInfo == null)
								{
									throw new HE("CoreException", cJ.WT("<{0}> is not a valid table.", table));
								}
								if (base.R.lQ((TTr)123, false))
								{
									inputs = new JTA(base.R).s(statement, parameters);
								}
								else
								{
									inputs = new OHF();
								}
								if (this.supportedMethods == -1)
								{
									FS metadataSources = x();
									Fz info = metadataSources.B(script);
									OYi sourceInterface = metadataSources.q(info);
									if (sourceInterface != null && sourceInterface.HN().B() != null)
									{
										OuE methods = JKX.t();
										methods.XA("rsb:methods", sourceInterface.HN().B().dbu);
										this.supportedMethods = this.I(methods);
										t(statement.n(), this.supportedMethods);
									}
								}
								else
								{
									t(statement.n(), this.supportedMethods);
								}
							}
						}
						// The Table input is added last, so it replaces any Table value the
						// builders above may have set.
						if (inputs != null)
						{
							inputs.TG("Table", table);
						}
						result = base.i(query, statement, parameters, options, script, inputs);
					}
				}
			}
			if (result == null)
			{
				if (base.l != null)
				{
					result = base.l.rm(query, parameters, options);
				}
			}
			return result;
		}
		/// <summary>
		/// base.l is tested first, but its result does not end the method. A tester type from
		/// option 167 takes priority, then sys_connect. With neither, error "600" is thrown even if
		/// base.l succeeded.
		/// </summary>
		public override void GC()
		{
			if (base.l != null)
			{
				base.l.GC();
			}
			System.Type type = (System.Type)base.R.FU((TTr)167);
			bi tester = (type == null) ? null : ((bi)cJ.Xl(type));
			if (tester != null)
			{
				OOJ connector = x().q((Sd)null, (zF)null);
				connector.ww(tester);
				return;
			}
			string script = GetScriptPath("sys_connect");
			if (!cJ.vm(script))
			{
				this.w(null, null, null, 0, script, null, 0, (zG)4);
				return;
			}
			throw SK.f("600", "This provider does not support testing connections.", new object[0]);
		}
		/// <summary>
		/// base.l is opened first. With option 171, sys_connect.rsd runs when the file is at the
		/// location or q().P knows the name. Then, under "OnStart", schema files are written for
		/// every table and view.
		/// </summary>
		public override void Gm()
		{
			if (base.l != null)
			{
				base.l.Gm();
			}
			if (base.R.OT((TTr)171))
			{
				string name = "sys_connect.rsd";
				if (cJ.z(cJ.E(base.R.qd(), name)) || q().P(name))
				{
					string script = cJ.E(base.R.qd(), name);
					this.w(null, null, null, 0, script, null, 0, (zG)4);
				}
			}
			if (!this.generatingSchemas)
			{
				bool locked = false;
				try
				{
					this.generatingSchemas = true;
					string generateSchemaFiles = base.R.Fy("GenerateSchemaFiles");
					bool ignoreGenerate = base.R.lG("_ignore_generateschemafiles", false);
					if (cJ.Dj("OnStart", generateSchemaFiles) && !ignoreGenerate)
					{
						if (t().B() != null)
						{
							t().c();
							locked = true;
						}
						this.GenerateSchemaFiles(null, null);
					}
				}
				finally
				{
					if (locked)
					{
						t().P();
					}
					this.generatingSchemas = false;
				}
			}
		}
		/// <summary>
		/// base.l is closed first, outside the try, so its errors still propagate. Any error from
		/// sys_disconnect is only logged through R.rF, so closing goes on.
		/// </summary>
		public override void GU()
		{
			if (base.l != null)
			{
				base.l.GU();
			}
			try
			{
				string script = GetScriptPath("sys_disconnect");
				if (!cJ.vm(script))
				{
					OHF inputs = new OHF();
					w(null, null, null, 0, script, inputs, 0, (zG)3);
				}
			}
			catch (Exception ex)
			{
				base.R.rF(0, KE.P, OMV.Np(ex), new object[0]);
			}
		}
		protected override El i(qq query, TOE statement, TOV parameters, int options, string script, OHF inputs)
		{
			El result = base.i(query, statement, parameters, options, script, inputs);
			return result;
		}
		/// <summary>
		/// Turns sys_tablecolumns rows into column descriptors. Visible columns are numbered 0, 1,
		/// 2 in row order. Hidden columns, kept only when includeHidden is true, get the ordinals
		/// that follow. Rows V1, H1, V2 give V1=0, V2=1, H1=2.
		/// </summary>
		public TJz[] W(string tableName, JMJ<OuE> rows, bool includeHidden)
		{
			JMJ<TJz> columns = new JMJ<TJz>();
			JMJ<TJz> hiddenColumns = new JMJ<TJz>();
			int position = 0;
			bool includeSchema = base.R.OT((TTr)159);
			bool includeCatalog = base.R.OT((TTr)158);
			bool normalize = base.R.lG("Normalizeschema", false);
			string catalog = base.R.FK();
			string schema = base.R.Fr();
			bool upperCase = base.R.xt();
			EnsureColumnKeys();
			JKA properties = new JKA(columnKeys);
			Wr typeMapper = base.R.Qw();
			for (int i = 0; i < rows.Ty(); i++)
			{
				OuE row = rows.XC(i);
				string typeName = row.Nr("DataTypeName");
				string dataType;
				// DataTypeName wins, and SystemDataType is used only when it is missing.
				if (cJ.vm(typeName))
				{
					dataType = row.Nr("SystemDataType");
				}
				else
				{
					dataType = typeName;
				}
				string references = row.Nr("References");
				bool hasReferences = !cJ.vm(references);
				bool isKey = cJ.DN(row.Nr("IsKey"), false);
				bool isReadOnly = cJ.DN(row.Nr("IsReadOnly"), false);
				bool isDBGenerated = cJ.DN(row.Nr("IsDBGenerated"), false);
				bool isAutoIncrement = cJ.DN(row.Nr("IsAutoIncrement"), false);
				// Scale is taken from the first attribute present among NumericScale,
				// decimal_digits and scale. Precision comes from NumericPrecision or precision.
				string scaleText = row.Nr("NumericScale");
				if (scaleText == null)
				{
					scaleText = row.Nr("NumericScale");
				}
				if (scaleText == null)
				{
					scaleText = row.Nr("decimal_digits");
				}
				if (scaleText == null)
				{
					scaleText = row.Nr("scale");
				}
				string precisionText = row.Nr("NumericPrecision");
				if (precisionText == null)
				{
					precisionText = row.Nr("precision");
				}
				string mappedType = this.f(dataType);
				string sizeText = row.Nr("ColumnSize");
				// "longvarchar" always uses bnk as its size. A missing or unparsable ColumnSize
				// becomes -1.
				int size = cJ.DE("longvarchar", dataType) ? bnk : ((sizeText == null) ? -1 : cJ.Dm(sizeText, -1));
				int typeCode;
				int columnSize;
				int numericPrecision;
				int numericScale;
				JbX descriptor;
				// When f has no mapping, the descriptor is built from the raw type and its size
				// comes from typeMapper.GS. Precision and scale become 0, and the column is then
				// reported as "string" with type code 16. Key or referencing columns pass true as
				// the last argument.
				if (mappedType == null)
				{
					typeCode = JuX.Y(dataType);
					try
					{
						descriptor = typeMapper.d(typeCode, size, precisionText, scaleText, isKey ? true : hasReferences);
					}
					catch (Exception innerException)
					{
						// Any mapping failure is wrapped in an HE with the "DataTypeDescriptor"
						// code, keeping the cause as the inner exception.
						throw new HE("DataTypeDescriptor", cJ.XX(innerException), innerException);
					}
					columnSize = typeMapper.GS(typeCode, descriptor.m, isKey ? true : hasReferences);
					numericPrecision = 0;
					numericScale = 0;
					mappedType = "string";
					typeCode = 16;
				}
				else
				{
					typeCode = JuX.Y(mappedType);
					try
					{
						descriptor = typeMapper.d(typeCode, size, precisionText, scaleText, isKey ? true : hasReferences);
					}
					catch (Exception innerException2)
					{
						throw new HE("DataTypeDescriptor", cJ.XX(innerException2), innerException2);
					}
					columnSize = descriptor.m;
					numericPrecision = descriptor.f;
					numericScale = descriptor.D;
				}
				string nullableText = row.Nr("IsNullable");
				if (nullableText == null)
				{
					nullableText = row.Nr("is_nullable");
				}
				// Missing IsNullable or is_nullable defaults to true only for non-key columns.
				// IsOwnedByDB defaults to true only for key columns that are also read-only.
				bool isNullable = cJ.DN(nullableText, !isKey);
				bool isOwnedByDB = cJ.DN(row.Nr("IsOwnedByDB"), isKey && isReadOnly);
				bool isHidden = cJ.DN(row.Nr("IsHidden"), false);
				// Under Normalizeschema, a row whose Normalized value is present and reads as
				// false is treated as hidden.
				if (!isHidden && normalize)
				{
					string normalized = row.Nr("Normalized");
					if (!cJ.vm(normalized) && !cJ.DN(normalized, true))
					{
						isHidden = true;
					}
				}
				if (!includeHidden && isHidden)
				{
					continue;
				}
				// catalog and schema are declared outside the loop, so a value read from one row
				// carries over to later rows that lack their own.
				if (includeSchema || includeCatalog)
				{
					if (row.Nr("BaseCatalogName") != null)
					{
						catalog = row.Nr("BaseCatalogName");
					}
					if (includeSchema && row.Nr("BaseSchemaName") != null)
					{
						schema = row.Nr("BaseSchemaName");
					}
				}
				string table = row.Nr("TableName");
				if (table == null)
				{
					table = tableName;
				}
				string columnName = row.Nr("ColumnName");
				if (upperCase)
				{
					if (catalog != null)
					{
						catalog = catalog.ToUpper();
					}
					if (schema != null)
					{
						schema = schema.ToUpper();
					}
					if (table != null)
					{
						table = table.ToUpper();
					}
					if (columnName != null)
					{
						columnName = columnName.ToUpper();
					}
				}
				int ordinal;
				if (!isHidden)
				{
					ordinal = position++;
				}
				else
				{
					ordinal = 0;
				}
				int typeId = JuX.W(mappedType);
				string description = row.Nr("Description");
				JMJ<string> metadataSources = (JMJ<string>)properties.n(row);
				TJz column;
				if (isHidden)
				{
					column = new TJz(0, catalog, schema, table, columnName, typeCode, typeId, columnSize, numericPrecision, numericScale, isDBGenerated, isOwnedByDB, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, (System.Collections.Generic.IList<string>)metadataSources);
					hiddenColumns.Add(column);
				}
				else
				{
					column = new TJz(ordinal, catalog, schema, table, columnName, typeCode, typeId, columnSize, numericPrecision, numericScale, isDBGenerated, isOwnedByDB, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, (System.Collections.Generic.IList<string>)metadataSources);
					columns.Add(column);
				}
			}
			// Hidden columns are rebuilt with TJz.O, each field copied but with the next free
			// ordinal, and appended after all visible columns.
			using (OHz<TJz> enumerator = hiddenColumns.B())
			{
				while (enumerator.MoveNext())
				{
					TJz current = enumerator.get_Current();
					TJz reordered = TJz.O(current, position++, current.P(), current.k(), current.Y(), current.mX(), current.R(), current.mT(), current.W(), current.n(), current.M(), current.B(), current.O(), current.a(), current.s(), current.q(), current.z(), current.Px(), current.PP(), current.Pk(), current.Pl(), current.PH());
					columns.Add(reordered);
				}
			}
			return columns.t(typeof(TJz));
		}
		/// <summary>
		/// Returns null only when there is no sys_tablecolumns script. Because rows starts empty,
		/// R.qn() alone decides whether the script runs. When it returns true, W gets no rows and
		/// yields an empty array, so C does not fall back to base.l.
		/// </summary>
		private TJz[] GetColumnsFromScript(string catalog, string schema, string table)
		{
			JMJ<OuE> rows = new JMJ<OuE>();
			string script = GetScriptPath("sys_tablecolumns");
			if (!cJ.vm(script))
			{
				OHF inputs = new OHF();
				if (table != null)
				{
					inputs.TG("TableName", table);
				}
				if (catalog != null)
				{
					inputs.TG("CatalogName", catalog);
				}
				if (schema != null)
				{
					inputs.TG("SchemaName", schema);
				}
				if (rows.Ty() == 0 && !base.R.qn())
				{
					try
					{
						rows = w(null, null, null, 0, script, inputs, 0, (zG)1);
					}
					catch (HE ex)
					{
						bool caseSensitive = base.R.lQ((TTr)27, false);
						if (caseSensitive && cJ.DE("404", ex.h()))
						{
							throw SK.f(ex.h(), ex.a() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[]
							{
								frp240r.N.r
							});
						}
						throw;
					}
				}
				// includeHidden is true here, so hidden columns reach C after the visible ones.
				return W(table, rows, true);
			}
			return null;
		}
		/// <summary>
		/// Returns null only when sys_tables is missing; otherwise it returns an array, possibly
		/// empty. rows starts null, so the script always runs. TableType is sent as a list.
		/// </summary>
		private TOX[] GetTablesFromScript(string catalog, string schema, string table, string[] tableTypes)
		{
			string script = GetScriptPath("sys_tables");
			if (!cJ.vm(script))
			{
				OHF inputs = new OHF();
				if (catalog != null)
				{
					inputs.TG("CatalogName", catalog);
				}
				if (schema != null)
				{
					inputs.TG("SchemaName", schema);
				}
				if (table != null)
				{
					inputs.TG("TableName", table);
				}
				if (tableTypes != null)
				{
					inputs.TG("TableType", new System.Collections.Generic.List<string>(tableTypes));
				}
				JMJ<OuE> rows = null;
				JMJ<TOX> tables = new JMJ<TOX>();
				if (rows == null || rows.Ty() < 1)
				{
					try
					{
						rows = w(null, null, null, 0, script, inputs, 0, (zG)1);
					}
					catch (HE ex)
					{
						bool caseSensitive = base.R.lQ((TTr)27, false);
						if (caseSensitive && cJ.DE("404", ex.h()))
						{
							throw SK.f(ex.h(), ex.a() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[]
							{
								frp240r.N.r
							});
						}
						throw;
					}
				}
				// Table names from option 116, lower-cased, form the set of tables whose
				// SupportGetDeleted is forced to false.
				OHF noDeletedTables = new OHF();
				string[] array = base.R.OE((TTr)116);
				for (int i = 0; i < array.Length; i++)
				{
					string current = array[i];
					noDeletedTables.TG(current.ToLower(), true);
				}
				JKA properties = new JKA(null);
				using (OHz<OuE> enumerator = rows.B())
				{
					while (enumerator.MoveNext())
					{
						OuE row = enumerator.get_Current();
						string tableType = row.Nr("TableType");
						// Without a tableTypes filter every row passes. With one, rows whose
						// TableType is empty or not matched by cJ.Dq are dropped.
						if (!(tableTypes != null) || (!cJ.vm(tableType) && cJ.Dq(tableTypes, tableType)))
						{
							string catalogName = row.Nr("BaseCatalogName");
							string schemaName = row.Nr("BaseSchemaName");
							string tableName = row.Nr("TableName");
							string description = row.Nr("Description");
							bool isHidden = cJ.DN(row.Nr("IsHidden"), false);
							bool catalogMatches = catalog == null || catalogName == null || OKV.B(catalog, catalogName);
							bool schemaMatches = schema == null || schemaName == null || OKV.B(schema, schemaName);
							if (catalogMatches && schemaMatches)
							{
								bool supportGetDeleted = cJ.DN(row.Nr("SupportGetDeleted"), true);
								if (supportGetDeleted)
								{
									string key = cJ.DI(tableName);
									if (noDeletedTables.ContainsKey(key))
									{
										supportGetDeleted = false;
									}
								}
								// The adjusted flag is written back into the row before JKA reads
								// it, so the metadata list shows the final value.
								row.XA("SupportGetDeleted", supportGetDeleted ? "true" : "false");
								JMJ<string> metadataSources = (JMJ<string>)properties.n(row);
								tables.Add(new TOX(base.a(catalogName), this.t(schemaName), tableName, tableType, null, description, isHidden, metadataSources));
							}
						}
					}
				}
				return tables.t(typeof(TOX));
			}
			return null;
		}
		/// <summary>
		/// Returns null when sys_tables is missing, letting rm fall back to base.l. R.Fo("create")
		/// skips the support and existence checks. Otherwise the script's info:methods must contain
		/// "post" in any case.
		/// </summary>
		private El CreateTable(TOE statement)
		{
			JzM parsed = statement.n();
			string script = GetScriptPath("sys_tables");
			El result;
			if (cJ.vm(script))
			{
				result = null;
			}
			else
			{
				JFb create = parsed.B();
				OHF inputs = new OHF();
				inputs.TG("table", create.k());
				inputs.TG("query", parsed.Y());
				AddColumnParameters(inputs, create.h(), false);
				bool handled = false;
				if (base.R.Fo("create"))
				{
					handled = true;
				}
				if (!handled)
				{
					OuE info = this.s(script, true).XC(0);
					string methods = info.Nr("info:methods");
					if (methods == null || !methods.ToLower().Contains("post"))
					{
						throw SK.f("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[0]);
					}
					JMH existing = base.R.c(null, null, create.k());
					// An existing table either gives an empty result when create.P() is true, or
					// throws.
					if (existing.a() > 0)
					{
						if (create.P())
						{
							result = new JHA(base.R, null).P(new TJz[0], new OHi<OHX>()).a();
							return result;
						}
						throw SK.f("ExecuteException", "The table [{0}] already exists.", new object[]
						{
							create.k()
						});
					}
				}
				// The command wraps a new TOE of kind 1. QX runs in a finally block so it is
				// released even when w throws. Success reports a count of 0.
				qN command = new qN(base.R, new TOE(parsed, 1, null, null));
				try
				{
					this.w(command, command.Qi(), null, 0, script, inputs, 1, (zG)2);
					result = new JHA(base.R, null).x(0).a();
				}
				finally
				{
					command.QX();
				}
			}
			return result;
		}
		/// <summary>
		/// Same flow as CreateTable, with "delete" required in info:methods. A missing table gives
		/// a -1 count when drop.mG() is true and throws otherwise. w is called with 3 instead of 1.
		/// </summary>
		private El DropTable(TOE statement)
		{
			JzM parsed = statement.n();
			string script = GetScriptPath("sys_tables");
			El result;
			if (cJ.vm(script))
			{
				result = null;
			}
			else
			{
				JSJ drop = parsed.DD();
				OHF inputs = new OHF();
				inputs.TG("table", drop.k());
				inputs.TG("query", parsed.Y());
				bool handled = false;
				if (base.R.Fo("drop"))
				{
					handled = true;
				}
				if (!handled)
				{
					OuE info = this.s(script, true).XC(0);
					string methods = info.Nr("info:methods");
					if (methods == null || !methods.ToLower().Contains("delete"))
					{
						throw SK.f("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[0]);
					}
					JzF target = drop.Cb();
					JMH existing = base.R.c(target.x(), target.P(), target.k());
					if (existing.a() <= 0)
					{
						if (drop.mG())
						{
							result = new JHA(base.R, null).x(-1).a();
							return result;
						}
						throw SK.f("ExecuteException", "The table [{0}] does not exist.", new object[]
						{
							drop.k()
						});
					}
				}
				qN command = new qN(base.R, new TOE(parsed, 1, null, null));
				try
				{
					this.w(command, command.Qi(), null, 0, script, inputs, 3, (zG)2);
					result = new JHA(base.R, null).x(0).a();
				}
				finally
				{
					command.QX();
				}
			}
			return result;
		}
		/// <summary>
		/// Unlike the other two handlers, the script check uses OHA on the path under R.qd() or
		/// q().P. The file name, not the full path, goes to s and w. "merge" must appear in
		/// info:methods, and w gets 2.
		/// </summary>
		private El AlterTable(TOE statement)
		{
			JzM parsed = statement.n();
			string fileName = "sys_tables.rsd";
			string script = cJ.E(base.R.qd(), fileName);
			El result;
			if (!new OHA(script).u() && !q().P(fileName))
			{
				result = null;
			}
			else
			{
				JbP alter = parsed.Dj();
				OHF inputs = new OHF();
				inputs.TG("table", alter.k());
				inputs.TG("query", parsed.Y());
				JGE change = alter.P();
				// Only the three Jbq values 0, 1 and 2 add an alteroption input. Any other value
				// sends none.
				switch (change.Y())
				{
				case (Jbq)0:
					inputs.TG("alteroption", "ADD COLUMN");
					break;
				case (Jbq)1:
					inputs.TG("alteroption", "ALTER COLUMN");
					break;
				case (Jbq)2:
					inputs.TG("alteroption", "DROP COLUMN");
					break;
				}
				AddColumnParameters(inputs, change.M(), change.Y() == (Jbq)2);
				bool handled = false;
				if (base.R.Fo("alter"))
				{
					handled = true;
				}
				if (!handled)
				{
					OuE info = this.s(fileName, true).XC(0);
					string methods = info.Nr("info:methods");
					if (methods == null || !methods.ToLower().Contains("merge"))
					{
						throw SK.f("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.", new object[0]);
					}
					JzF target = alter.Cb();
					JMH existing = base.R.c(target.x(), target.P(), target.k());
					if (existing.a() <= 0)
					{
						if (alter.x())
						{
							result = new JHA(base.R, null).P(new TJz[0], new OHi<OHX>()).a();
							return result;
						}
						throw SK.f("ExecuteException", "The table [{0}] does not exist.", new object[]
						{
							alter.k()
						});
					}
				}
				qN command = new qN(base.R, new TOE(parsed, 1, null, null));
				try
				{
					this.w(command, command.Qi(), null, 0, fileName, inputs, 2, (zG)2);
					result = new JHA(base.R, null).x(0).a();
				}
				finally
				{
					command.QX();
				}
			}
			return result;
		}
		/// <summary>
		/// Builds nine parallel lists, each holding one entry per definition in the same order, so
		/// index i in every list describes the same column. A null definitions adds no inputs.
		/// </summary>
		private static void AddColumnParameters(OHF inputs, JFY<JFK> definitions, bool dropping)
		{
			if (definitions != null)
			{
				JMJ<string> names = new JMJ<string>();
				JMJ<string> dataTypes = new JMJ<string>();
				JMJ<string> rsbDataTypes = new JMJ<string>();
				JMJ<string> keys = new JMJ<string>();
				JMJ<string> sizes = new JMJ<string>();
				JMJ<string> scales = new JMJ<string>();
				JMJ<string> nullables = new JMJ<string>();
				JMJ<string> defaults = new JMJ<string>();
				JMJ<string> autoIncrements = new JMJ<string>();
				using (JFV<JFK> enumerator = definitions.P())
				{
					while (enumerator.MoveNext())
					{
						JFK current = enumerator.get_Current();
						names.Add(current.t);
						dataTypes.Add(current.W);
						rsbDataTypes.Add(current.A);
						keys.Add(current.h ? "true" : "false");
						sizes.Add(current.V);
						scales.Add(current.U);
						nullables.Add(current.r ? "true" : "false");
						defaults.Add(current.L);
						autoIncrements.Add(current.cee);
					}
				}
				inputs.TG("columnname", names);
				inputs.TG("datatype", dataTypes);
				inputs.TG("rsbdatatype", rsbDataTypes);
				inputs.TG("iskey", keys);
				inputs.TG("columnsize", sizes);
				inputs.TG("scale", scales);
				inputs.TG("isnullable", nullables);
				inputs.TG("columndefault", defaults);
				inputs.TG("autoincrement", autoIncrements);
			}
		}
		/// <summary>
		/// Flattens the row into a name, value, name, value list of each attribute whose first
		/// value is non-null, for example ["IsKey","true","Description","id"].
		/// </summary>
		private static JMJ<string> GetPropertyPairs(OuE row)
		{
			string[] names = row.HH();
			JMJ<string> pairs = new JMJ<string>();
			string[] array = names;
			for (int i = 0; i < array.Length; i++)
			{
				string name = array[i];
				if (row.Xv(name, 0) != null)
				{
					pairs.Add(name);
					pairs.Add(row.Xv(name, 0));
				}
			}
			return pairs;
		}
		private static void EnsureColumnKeys()
		{
			if (columnKeys == null)
			{
				columnKeys = new string[]
				{
					"IsKey",
					"IsReadOnly",
					"IsDBGenerated",
					"IsAutoIncrement",
					"NumericScale",
					"ColumnSize",
					"IsNullable",
					"TableName",
					"IsOwnedByDB",
					"IsHidden",
					"ColumnName",
					"BaseCatalogName",
					"BaseSchemaName",
					"Description",
					"References",
					"DataTypeName",
					"decimal_digits",
					"scale"
				};
			}
		}
		/// <summary>
		/// Throws when bnj.FA() lacks the Fb.n bit. The throw happens before any try, so it escapes
		/// to C or Gm, whose finally blocks still clear the flag.
		/// </summary>
		private void GenerateSchemaFile(string catalog, string schema, string table)
		{
			if ((bnj.FA() & Fb.n) == 0u)
			{
				throw SK.f("CreateSchema", "The provider does not allow the \"{0}\" operation.", new object[]
				{
					"CREATE SCHEMA"
				});
			}
			string operation = "CreateSchema";
			string fileName = table + ".rsd";
			try
			{
				// Status 2 from JuX.s skips the table. Any exception from this check is ignored,
				// and the file is then generated.
				Juq status = JuX.s(base.R.qd(), q(), table);
				if (status == (Juq)2)
				{
					return;
				}
			}
			catch (Exception)
			{
			}
			OHF inputs = new OHF();
			string fileNameKey = "FileName";
			string location = base.R.qd();
			// The location is created when cJ.z rejects it. The target file is the table name plus
			// ".rsd" under that location.
			if (!cJ.z(location))
			{
				cJ.B(location);
			}
			inputs.TG("TableName", table);
			inputs.TG(fileNameKey, cJ.E(location, fileName));
			// Schema and catalog inputs follow options 159 and 158. Each falls back to the
			// "schema" or "catalog" setting and is sent only when the result is non-empty.
			if (base.R.OT((TTr)159))
			{
				if (cJ.vm(schema))
				{
					schema = base.R.Fy("schema");
				}
				if (!cJ.vm(schema))
				{
					inputs.TG("SchemaName", schema);
				}
			}
			if (base.R.OT((TTr)158))
			{
				if (cJ.vm(catalog))
				{
					catalog = base.R.Fy("catalog");
				}
				if (!cJ.vm(catalog))
				{
					inputs.TG("CatalogName", catalog);
				}
			}
			// The file is produced by running CreateSchema.rsb. A failure is only logged, so one
			// bad table does not stop the others.
			try
			{
				this.w(null, null, null, 0, operation + ".rsb", inputs, 1, (zG)2);
			}
			catch (Exception ex)
			{
				base.R.rF(0, KE.P, cJ.XX(ex), new object[0]);
			}
		}
		/// <summary>
		/// Table and view lists are fetched separately with option 60 (default true). A failed
		/// fetch is logged and leaves that list empty. Only entries typed TABLE or VIEW produce
		/// files.
		/// </summary>
		private void GenerateSchemaFiles(string catalog, string schema)
		{
			TOX[] tables = new TOX[0];
			TOX[] views = new TOX[0];
			try
			{
				bu options = new bu();
				options.n = base.R.lQ((TTr)60, true);
				options.v = false;
				tables = base.R.f(catalog, schema, null, options);
			}
			catch (Exception ex)
			{
				base.R.FJ().rF(0, KE.x, ex);
			}
			try
			{
				bu options2 = new bu();
				options2.n = base.R.lQ((TTr)60, true);
				options2.v = false;
				views = base.R.g(catalog, schema, null, options2);
			}
			catch (Exception ex2)
			{
				base.R.FJ().rF(0, KE.x, ex2);
			}
			for (int i = 0; i < tables.Length; i++)
			{
				TOX current = tables[i];
				if (cJ.Dj("TABLE", current.B()))
				{
					this.GenerateSchemaFile(current.j(), current.P(), current.t());
				}
			}
			for (int i = 0; i < views.Length; i++)
			{
				TOX current = views[i];
				if (cJ.Dj("VIEW", current.B()))
				{
					this.GenerateSchemaFile(current.j(), current.P(), current.t());
				}
			}
		}
	}
}
