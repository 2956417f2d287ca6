/*
 * Answers metadata and execution requests from script files: .rsd scripts supply tables and their
 * columns, and .rsb scripts supply procedures and their parameters. Most results are merged with
 * what the wrapped blb object returns, with script entries placed ahead of blb's. Most other
 * operations forward to blb when it is set, and otherwise return a fixed default or throw. gB
 * resolves a command's script through GetScriptInfo, which caches the built RSBItem in the
 * command's property map under "@scriptinfo" so later calls reuse it. GetEnabledScriptTypes turns
 * configuration into the hV bit mask that most script lookups pass to Vg.
 */
using MelmeTro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace dwo240f
{
	internal class gqr : hf, fT, gDV, ff
	{
		/// <summary>
		/// Reads DDP flags 158 and 159 once. GetScriptTables and GetBuiltInTables use them to
		/// decide whether a caller's catalog or schema may stand in for one the table itself does
		/// not give. AddProcedureParameters reads the same flags again through JW rather than using
		/// these fields.
		/// </summary>
		public gqr(kE b, MD f) : base(b, f)
		{
			this.honorCatalogFilter = b.JW((DDP)158, false);
			this.honorSchemaFilter = b.JW((DDP)159, false);
		}

		/// <summary>
		/// This and the forwarding methods below delegate to blb when it is present. Without blb
		/// the void ones do nothing and the others return a fixed default, return null or throw.
		/// </summary>
		public override bool DB()
		{
			if (this.blb != null)
			{
				return this.blb.DB();
			}
			return true;
		}

		public override void JM(bool b)
		{
			if (this.blb != null)
			{
				this.blb.JM(b);
			}
		}

		public override void DT()
		{
			if (this.blb != null)
			{
				this.blb.DT();
			}
		}

		public override void Df()
		{
			if (this.blb != null)
			{
				this.blb.Df();
			}
		}

		public override void DI()
		{
			if (this.blb != null)
			{
				this.blb.DI();
			}
		}

		/// <summary>
		/// Returns the provider's Du, or -1 when there is no provider.
		/// </summary>
		public override int Du()
		{
			if (this.blb != null)
			{
				return this.blb.Du();
			}
			return -1;
		}

		public override void Ju(int b)
		{
			if (this.blb != null)
			{
				this.blb.Ju(b);
			}
		}

		public override void DC()
		{
		}

		public override DDV[] DN()
		{
			if (this.blb != null)
			{
				return this.blb.DN();
			}
			// With no blb there is no catalog source, so the call throws, with "Catalog" filling
			// the {0} placeholder.
			throw hN.w("ConnectionException", "Invalid object name '{0}'.", new object[]
			{
				"Catalog"
			});
		}

		public override DJN[] Jq(string b)
		{
			if (this.blb != null)
			{
				return this.blb.Jq(b);
			}
			throw hN.w("ConnectionException", "Invalid object name '{0}'.", new object[]
			{
				"Schema"
			});
		}

		public override DJf[] M(string b, string f, string k, string[] r)
		{
			// blb alone answers only when both the blc.BB().R() test and a non-null blb hold, and
			// then no script tables are listed. Any other case takes the script path in
			// GetScriptTables, which still appends blb's tables when blb exists.
			if (this.blc.BB().R() && this.blb != null)
			{
				return this.blb.M(b, f, k, r);
			}
			return this.GetScriptTables(b, f, k, r);
		}

		/// <summary>
		/// Builds column metadata from .rsd scripts. With a table name k, only that table's script
		/// is read, and a match returns its columns alone. With k null, every .rsd script is read
		/// when "Columns" is found in the WN((DDP)104) value, and blb's columns are appended unless
		/// GetColumnKey's key is already taken. Any other case returns blb's columns alone, or an
		/// empty array.
		/// </summary>
		public override DDW[] u(string b, string f, string k, string r)
		{
			if (this.blc.BB().R() && this.blb != null)
			{
				return this.blb.u(b, f, k, r);
			}
			string generateSchemaFiles = this.blc.Wu("GenerateSchemaFiles");
			bool ignoreGenerateSchemaFiles = this.blc.Jg("_ignore_generateschemafiles", false);
			// When LA.Gh holds for the setting, or the _ignore_generateschemafiles flag is set,
			// the value is forced to "Never".
			if (LA.Gh(generateSchemaFiles) || ignoreGenerateSchemaFiles)
			{
				generateSchemaFiles = "Never";
			}
			bool suspended = false;
			// Unless LA.NE matches the value to "Never", and only when j().G() is non-null,
			// j().l() is called and suspended records it. The finally block then calls j().w()
			// exactly once, even if reading scripts throws.
			if (!LA.NE("Never", generateSchemaFiles))
			{
				if (this.j().G() != null)
				{
					this.j().l();
					suspended = true;
				}
			}
			string catalog = null;
			string schema = null;
			gEA<DDW> columns = null;
			DPL<string, DDW> columnKeys = null;
			try
			{
				int scriptTypes = this.GetEnabledScriptTypes();
				// k null means all tables. The scan runs only when LA.NT finds "Columns" in the
				// WN((DDP)104) value; otherwise columns stays null and the result comes from blb
				// alone.
				if (k == null)
				{
					if (LA.NT(this.blc.WN((DDP)104), "Columns") > -1)
					{
						hV provider = this.H();
						columns = new gEA<DDW>();
						gEA<MelmeTro.RSBItem> scripts = provider.AN();
						JAf<MelmeTro.RSBItem> enumerator = scripts.H();
						try
						{
							while (enumerator.MoveNext())
							{
								MelmeTro.RSBItem script = enumerator.get_Current();
								string fileName = script.GetAttr("rsb:filename");
								// Only .rsd scripts are read for columns; every other file name is
								// skipped.
								if (!LA.oo(fileName, ".rsd", true))
								{
									continue;
								}
								SchemaFile scriptFile = provider.Vg(fileName, scriptTypes);
								// A script is left out when its raw text marks it internal
								// (IsInternalScript), or when LA.LS accepts other:isinternal on
								// its first item.
								if (scriptFile == null || this.IsInternalScript(scriptFile))
								{
									continue;
								}
								gEA<MelmeTro.RSBItem> items = provider.Aq(scriptFile);
								if (items == null || items.Lq() <= 0)
								{
									continue;
								}
								if (LA.LS(items.EN(0).GetAttr("other:isinternal"), false))
								{
									continue;
								}
								// Catalog, schema and table name all come from the script's first
								// item, which AddColumns also reads for other:version.
								catalog = items.EN(0).GetAttr("other:catalog");
								schema = items.EN(0).GetAttr("other:schema");
								string tableName = items.EN(0).GetAttr("info:name");
								// A script is skipped only when b and catalog both pass LA.Gh's
								// test and LA.NL(b, catalog) fails, or when the same holds for f
								// and schema. Unlike the k branch, a script without a schema is
								// not given f here.
								if ((!LA.Gh(b) && !LA.Gh(catalog) && !LA.NL(b, catalog)) || (!LA.Gh(f) && !LA.Gh(schema) && !LA.NL(f, schema)))
								{
									continue;
								}
								this.AddColumns(catalog, schema, tableName, items, columns);
								// columnKeys is rebuilt from the whole columns list after each
								// script. When the scan ends it holds the key of every script
								// column, and those keys later keep duplicate blb columns out.
								if (columns.Lq() > 0)
								{
									columnKeys = new DPL<string, DDW>();
									JAf<DDW> columnEnumerator = columns.H();
									try
									{
										while (columnEnumerator.MoveNext())
										{
											DDW column = columnEnumerator.get_Current();
											columnKeys.e(gqr.GetColumnKey(column), column);
										}
									}
									finally
									{
										if (columnEnumerator != null)
										{
											((IDisposable)columnEnumerator).Dispose();
										}
									}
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
					}
				}
				else
				{
					// With a table name, the script k + ".rsd" is looked up directly; for example,
					// k "Orders" reads "Orders.rsd".
					JqO scriptName = new JqO();
					scriptName.Pu(k).Pu(".").Pu("rsd");
					hV provider = this.H();
					SchemaFile scriptFile = provider.Vg(scriptName.ToString(), scriptTypes);
					if (scriptFile != null && !this.IsInternalScript(scriptFile))
					{
						gEA<MelmeTro.RSBItem> items = provider.Aq(scriptFile);
						if (items != null && items.Lq() > 0)
						{
							if (!LA.LS(items.EN(0).GetAttr("other:isinternal"), false))
							{
								catalog = items.EN(0).GetAttr("other:catalog");
								schema = items.EN(0).GetAttr("other:schema");
								// Only in this branch does a script that LA.Gh finds without a
								// schema take the caller's f, so the schema test below is made
								// against f itself.
								if (LA.Gh(schema))
								{
									schema = f;
								}
								// A matching script returns only its own columns and never
								// consults blb. The finally block still runs before the return.
								if (!((!LA.Gh(b) && !LA.Gh(catalog) && !LA.NL(b, catalog)) || (!LA.Gh(f) && !LA.Gh(schema) && !LA.NL(f, schema))))
								{
									gEA<DDW> tableColumns = new gEA<DDW>();
									this.AddColumns(catalog, schema, k, items, tableColumns);
									return tableColumns.i();
								}
							}
						}
					}
				}
			}
			finally
			{
				if (suspended)
				{
					this.j().w();
				}
			}
			DDW[] providerColumns = null;
			// blb is asked even when scripts produced columns, so that its columns can be merged
			// in below.
			if (this.blb != null)
			{
				providerColumns = this.blb.u(b, f, k, r);
			}
			if (columns != null && columns.Lq() > 0)
			{
				if (providerColumns != null && providerColumns.Length > 0)
				{
					for (int i = 0; i < providerColumns.Length; i++)
					{
						DDW column = providerColumns[i];
						if (columnKeys != null)
						{
							// A blb column whose GetColumnKey key, lower-cased, already came from
							// a script is dropped, so the script's definition of that column wins.
							if (!columnKeys.ContainsKey(gqr.GetColumnKey(column)))
							{
								columns.Add(column);
							}
						}
						else
						{
							columns.Add(column);
						}
					}
				}
				return columns.i();
			}
			// With no script columns, blb's array is returned as is, and a null from blb becomes
			// an empty array.
			return (providerColumns == null) ? new DDW[0] : providerColumns;
		}

		public override DJL[] gA(string b, string f, string k)
		{
			if (this.blb != null)
			{
				return this.blb.gA(b, f, k);
			}
			// Unlike gq, gM and gu, this returns null rather than an empty array when blb is
			// absent.
			return null;
		}

		public override DDY[] B(string b, string f, string k, int r)
		{
			if (this.blb != null)
			{
				return this.blb.B(b, f, k, r);
			}
			return null;
		}

		public override DJs[] gq(string b, string f, string k)
		{
			if (this.blb != null)
			{
				return this.blb.gq(b, f, k);
			}
			return new DJs[0];
		}

		/// <summary>
		/// Lists procedures from .rsb scripts, giving one entry per matching schema, then appends
		/// blb's procedures. The whole script scan is skipped when s.WX().G() is true, which leaves
		/// blb's procedures only.
		/// </summary>
		public override DJk[] gE(string b, string f, string k)
		{
			gqZ builder = new gqZ();
			DJN[] schemas = null;
			if (!s.WX().G())
			{
				hV provider = this.H();
				gEA<MelmeTro.RSBItem> scripts = provider.AN();
				int scriptTypes = this.GetEnabledScriptTypes();
				bool useGivenSchema = this.blc.JW((DDP)173, false);
				JAf<MelmeTro.RSBItem> enumerator = scripts.H();
				try
				{
					while (enumerator.MoveNext())
					{
						MelmeTro.RSBItem script = enumerator.get_Current();
						string fileName = script.GetAttr("rsb:filename");
						if (!LA.oo(fileName, ".rsb", true))
						{
							continue;
						}
						SchemaFile scriptFile = provider.Vg(fileName, scriptTypes);
						if (scriptFile == null)
						{
							continue;
						}
						JVB parsed = provider.AE(scriptFile);
						JWD info = parsed.M.j();
						if (info == null)
						{
							continue;
						}
						string procedureName;
						// hV.l scripts take their name from info.k with spaces removed, so "Get
						// Orders" becomes "GetOrders". Other scripts use the file name without its
						// extension.
						if (hV.l == scriptFile.r)
						{
							procedureName = info.k.Replace(" ", "");
						}
						else
						{
							procedureName = this.GetScriptName(fileName);
						}
						bool isHidden = this.IsHidden(info);
						gEA<string> properties = new gEA<string>();
						// Every listed procedure carries IsEvdeFenProvided=true.
						// StoredProcedureType is added only when GetOtherProperty finds it in the
						// script info.
						hf.n(properties, "IsEvdeFenProvided", "true");
						string procedureType = this.GetOtherProperty(info, "StoredProcedureType");
						if (!LA.Gh(procedureType))
						{
							hf.n(properties, "StoredProcedureType", procedureType);
						}
						// The items are scanned for a non-summary item named "*". The first one
						// found sets WildcardOutput=true and ends the scan.
						gEA<MelmeTro.RSBItem> items = provider.Aq(scriptFile);
						JAf<MelmeTro.RSBItem> itemEnumerator = items.H();
						try
						{
							while (itemEnumerator.MoveNext())
							{
								MelmeTro.RSBItem item = itemEnumerator.get_Current();
								string itemType = item.GetAttr("info:type");
								if (itemType == null || !JqD.t(itemType, "summary"))
								{
									if ("*".Equals(item.GetAttr("info:name")))
									{
										hf.n(properties, "WildcardOutput", "true");
										break;
									}
								}
							}
						}
						finally
						{
							if (itemEnumerator != null)
							{
								((IDisposable)itemEnumerator).Dispose();
							}
						}
						// The name filter is worked out only after the script has been parsed and
						// its items read. A mismatch does not skip those steps; it only keeps the
						// entry from being added.
						bool nameMatches = true;
						if (!(k == null || LA.NL(k, procedureName)))
						{
							nameMatches = false;
						}
						string description = LA.Gh(info.C) ? null : info.C;
						// With property 173 set and both catalog and schema given, the procedure
						// is reported once under the caller's values. The name filter k is
						// applied in both branches.
						if (useGivenSchema && !LA.Gh(b) && !LA.Gh(f))
						{
							if (nameMatches)
							{
								builder.n(new DJk(b, f, procedureName, "PROCEDURE", isHidden, description, properties));
							}
						}
						else
						{
							// GetSchemas runs once, for the first script that needs it, and its
							// result is reused for the rest, since b and f do not change inside
							// the loop.
							if (schemas == null)
							{
								schemas = this.GetSchemas(b, f);
							}
							for (int i = 0; i < schemas.Length; i++)
							{
								DJN schema = schemas[i];
								string catalogName = schema.Q();
								string schemaName = schema.K();
								if (nameMatches)
								{
									builder.n(new DJk(catalogName, schemaName, procedureName, "PROCEDURE", isHidden, description, properties));
								}
							}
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
				builder.H();
			}
			gEA<DJk> procedures = builder.x();
			if (this.blb != null)
			{
				// blb's procedures are appended without the key check that tables and columns get.
				DJk[] providerProcedures = this.blb.gE(b, f, k);
				if (providerProcedures != null)
				{
					for (int i = 0; i < providerProcedures.Length; i++)
					{
						DJk procedure = providerProcedures[i];
						procedures.Add(procedure);
					}
				}
			}
			return procedures.t(typeof(DJk));
		}

		/// <summary>
		/// Lists procedure parameters. When gWf.Er(k) holds, the built-in script k.rsb (hV.l type)
		/// is tried first, and if it is found its parameters alone are returned. Otherwise the
		/// enabled script types are used. With k null, every .rsb script adds parameters once per
		/// schema from GetSchemas; with k set, only k.rsb is read and a hit returns at once. In the
		/// remaining cases blb's parameters follow any script ones.
		/// </summary>
		public override DJP[] gL(string b, string f, string k)
		{
			gEA<MelmeTro.RSBItem> items = null;
			gEA<DJP> parameters = new gEA<DJP>();
			hV provider = this.H();
			if (gWf.Er(k))
			{
				JqO scriptName = new JqO();
				scriptName.Pu(k).Pu(".").Pu("rsb");
				SchemaFile scriptFile = provider.Vg(scriptName.ToString(), hV.l);
				if (scriptFile != null)
				{
					items = provider.Aq(scriptFile);
					if (items != null)
					{
						this.AddProcedureParameters(b, f, k, items, parameters);
						return parameters.t(typeof(DJP));
					}
				}
			}
			int scriptTypes = this.GetEnabledScriptTypes();
			if (k == null)
			{
				gEA<MelmeTro.RSBItem> scripts = provider.AN();
				JAf<MelmeTro.RSBItem> enumerator = scripts.H();
				try
				{
					while (enumerator.MoveNext())
					{
						MelmeTro.RSBItem script = enumerator.get_Current();
						string fileName = script.GetAttr("rsb:filename");
						if (!LA.oo(fileName, ".rsb", true))
						{
							continue;
						}
						SchemaFile scriptFile = provider.Vg(fileName, scriptTypes);
						if (scriptFile != null)
						{
							JVB parsed = provider.AE(scriptFile);
							JWD info = parsed.M.j();
							// When info is null the name falls back to an empty string, and the
							// IsHidden check below is skipped, since it dereferences info.
							string procedureName = (info == null) ? "" : info.k;
							// This follows the same naming rule as gE. Non-hV.l scripts are named
							// from the file, so the "" fallback for a null info only shows for
							// hV.l scripts.
							if (hV.l == scriptFile.r)
							{
								procedureName = procedureName.Replace(" ", "");
							}
							else
							{
								procedureName = this.GetScriptName(fileName);
							}
							if (info == null || !this.IsHidden(info))
							{
								items = provider.Aq(scriptFile);
								// Unlike gE, this calls GetSchemas afresh for every script.
								DJN[] schemas = this.GetSchemas(b, f);
								if (items != null)
								{
									for (int i = 0; i < schemas.Length; i++)
									{
										DJN schema = schemas[i];
										string catalogName = schema.Q();
										string schemaName = schema.K();
										// The parameters are repeated once per schema.
										// AddProcedureParameters may still replace the catalog and
										// schema with blc.WD() and WJ(), depending on flags 158
										// and 159.
										this.AddProcedureParameters(catalogName, schemaName, procedureName, items, parameters);
									}
								}
							}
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
			}
			else
			{
				JqO scriptName = new JqO();
				scriptName.Pu(k).Pu(".").Pu("rsb");
				SchemaFile scriptFile = provider.Vg(scriptName.ToString(), scriptTypes);
				if (scriptFile != null)
				{
					items = provider.Aq(scriptFile);
					if (items != null)
					{
						this.AddProcedureParameters(b, f, k, items, parameters);
						return parameters.i();
					}
				}
			}
			DJP[] providerParameters = null;
			if (this.blb != null)
			{
				providerParameters = this.blb.gL(b, f, k);
			}
			// Script parameters come first, and blb's are appended without any duplicate check.
			if (parameters != null && parameters.Lq() > 0)
			{
				if (providerParameters != null && providerParameters.Length > 0)
				{
					for (int i = 0; i < providerParameters.Length; i++)
					{
						DJP parameter = providerParameters[i];
						parameters.Add(parameter);
					}
				}
				return parameters.t(typeof(DJP));
			}
			return (providerParameters == null) ? new DJP[0] : providerParameters;
		}

		public override DJk[] gM(string b, string f, string k)
		{
			if (this.blb != null)
			{
				return this.blb.gM(b, f, k);
			}
			return new DJk[0];
		}

		public override DJP[] gu(string b, string f, string k)
		{
			if (this.blb != null)
			{
				return this.blb.gu(b, f, k);
			}
			return new DJP[0];
		}

		/// <summary>
		/// Executes a command. Unless Yq.e(k) holds or AllowUserVariables is set, IO.U is applied
		/// to the statement first. A matching script runs through base.q with input built for its
		/// case. When LA.Gh holds for an .rsd script's rsb:methods, its set:* attributes are copied
		/// into the command properties instead, and the script does not run. Without a run, the
		/// command goes to blb, or the call throws for an unknown procedure or table.
		/// </summary>
		public override Bs gB(kY b, DJu f, int k)
		{
			DJC command = b.OE();
			gZr statement = command.BM();
			if (!Yq.e(k))
			{
				if (!this.blc.Jg("AllowUserVariables", false))
				{
					IO.U(statement, f, this.blc.Wu());
				}
			}
			MelmeTro.RSBItem scriptInfo = this.GetScriptInfo(command);
			if (scriptInfo != null)
			{
				int scriptLevel = w(scriptInfo);
				this.a(statement, scriptLevel);
				string scriptType = scriptInfo.GetAttr("info:scripttype");
				bool runScript = true;
				if (LA.NL("rsd", scriptType))
				{
					if (LA.Gh(scriptInfo.GetAttr("rsb:methods")))
					{
						try
						{
							DPL<string, object> properties = command.BB();
							// set:* attributes come from CreateScriptInfo. Each is stored under
							// the part of its name from separator + 1 onward, taken by JqD.H; a
							// name with no colon is stored whole.
							foreach (string name in scriptInfo.ListAttrs("set:*"))
							{
								string propertyName = name;
								int separator = name.IndexOf(":");
								if (separator != -1)
								{
									propertyName = JqD.H(name, separator + 1);
								}
								int attrCount = scriptInfo.GetAttrCount(name);
								object value;
								// An attribute with several values is stored as a string array
								// holding each of them; a single value is stored as a string.
								if (attrCount > 1)
								{
									string[] values = new string[attrCount];
									for (int i = 0; i < attrCount; i++)
									{
										values[i] = scriptInfo.GetAttr(name, i);
									}
									value = values;
								}
								else
								{
									value = scriptInfo.GetAttr(name);
								}
								properties.e(propertyName, value);
							}
						}
						catch (Exception)
						{
						}
						// runScript becomes false even when copying threw, since the exception is
						// swallowed above.
						runScript = false;
					}
				}
				if (runScript)
				{
					JAC input;
					// The input comes from one of three sources. An empty JAC is used when IO.aj
					// holds and IO.aL does not. K(...) is used when Bu() is 4 or statement.K()
					// holds, with a parent taken from a kX connection whose a() is a gIL. A gDC
					// builder is used in every other case.
					if (IO.aj(this.blc, command) && !IO.aL(command, this.blc))
					{
						input = new JAC();
					}
					else if (command.Bu() == 4 || statement.K())
					{
						gEg parent = null;
						if (b is kX)
						{
							kX connection = (kX)b;
							gCI source = connection.a();
							if (source != null && source is gIL)
							{
								parent = ((gIL)source).v();
							}
						}
						input = K(command, f, parent);
					}
					else
					{
						gDC builder = null;
						// Both branches build the gDC the same way; only when flag 123 is unset is
						// i(true) also called on it.
						if (this.blc.JW((DDP)123, false))
						{
							builder = new gDC(this.blc);
						}
						else
						{
							builder = new gDC(this.blc);
							builder.i(true);
						}
						input = builder.U(command, f);
					}
					return base.q(b, command, f, k, scriptInfo.GetAttr("info:scriptname"), input);
				}
			}
			// Reaching this point means no script ran: either none was found, or it was an .rsd
			// script that was not run. blb then takes the command.
			if (this.blb != null)
			{
				return this.blb.gB(b, f, k);
			}
			// Without blb, a command that IO.aL accepts is rejected as an unknown stored procedure
			// when flag 185 is set. That flag's default is the ValidateStoredProcedureParameters
			// setting.
			if (IO.aL(command, this.blc) && this.blc.JW((DDP)185, this.blc.Jg("ValidateStoredProcedureParameters", false)))
			{
				int statementType = command.Bu();
				string procedureName = hf.U(command, statementType);
				throw new MelmeTro.RSBException("CoreException", LA.EY("<{0}> is not a valid stored procedure.", new string[]
				{
					procedureName
				}));
			}
			// A command with no script is reported as an invalid table, named when hf.U yields a
			// name. A script that exists but was not run gives null instead.
			if (scriptInfo == null)
			{
				string tableName = hf.U(command, command.Bu());
				if (LA.Gh(tableName))
				{
					throw new MelmeTro.RSBException("CoreException", "The table is invalid.");
				}
				throw new MelmeTro.RSBException("CoreException", LA.EY("<{0}> is not a valid table.", new string[]
				{
					tableName
				}));
			}
			return null;
		}

		public override void Dr()
		{
			if (this.blb != null)
			{
				this.blb.Dr();
			}
		}

		public override void Dk()
		{
			if (this.blb != null)
			{
				this.blb.Dk();
			}
		}

		public override void DP()
		{
			if (this.blb != null)
			{
				this.blb.DP();
			}
		}

		public gDO qq(kY b)
		{
			MelmeTro.RSBItem scriptInfo = this.GetScriptInfo(b.OE());
			if (scriptInfo != null)
			{
				// When LA.LS accepts other:ispseudotable, the script's command gets gDA((DJB)1)
				// without consulting blc.Wk().
				if (LA.LS(scriptInfo.GetAttr("other:ispseudotable"), false))
				{
					return new gDA((DJB)1);
				}
			}
			gDV handler = this.blc.Wk();
			// Like qE, with no handler this falls back to gDA((DJB)1).
			return (handler != null) ? handler.qq(b) : new gDA((DJB)1);
		}

		public gDO qE(DJC b)
		{
			gDV handler = this.blc.Wk();
			gDO result = (handler != null) ? handler.qE(b) : new gDA((DJB)1);
			return result;
		}

		public Bs Or(string b)
		{
			// These three forward only when blb also implements fT; otherwise Or and Ok return
			// null and OP does nothing.
			if (this.blb is fT)
			{
				return ((fT)this.blb).Or(b);
			}
			return null;
		}

		public Bs Ok(string b)
		{
			if (this.blb is fT)
			{
				return ((fT)this.blb).Ok(b);
			}
			return null;
		}

		public void OP(string b)
		{
			if (this.blb is fT)
			{
				((fT)this.blb).OP(b);
			}
		}

		public void OC(DJf b)
		{
		}

		public void Ju(DsJ b, DDW[] f)
		{
		}

		public void Of()
		{
			// Runs the ClearCache.rsb script of the hV.l type, if there is one, with an empty JAC
			// as input; the gsD output is never read.
			hV provider = this.H();
			SchemaFile script = provider.Vg("ClearCache.rsb", hV.l);
			if (script != null)
			{
				JAC props = new JAC();
				gsD output = new gsD();
				MelmeTro.RSBContext context = provider.Vs(hO.i("ClearCache", props), output);
				provider.VD(context, script);
			}
		}

		public void OI()
		{
		}

		public void OT(DsJ b)
		{
		}

		/// <summary>
		/// Returns null here, so GetScriptInfo names the script through hf.U. Because the method is
		/// virtual, an override can supply that name instead.
		/// </summary>
		protected internal virtual string Q(DsJ b)
		{
			string result = null;
			return result;
		}

		private bool IsInternalScript(SchemaFile b)
		{
			// Matches only the exact literal other:isinternal="true" in the raw text b.V. u also
			// checks the parsed first item.
			if (LA.Gh(b.V))
			{
				return false;
			}
			return b.V.Contains("other:isinternal=\"true\"");
		}

		private MelmeTro.RSBItem GetScriptInfo(DJC b)
		{
			MelmeTro.RSBItem scriptInfo = null;
			DPL<string, object> properties = b.BB();
			if (properties != null && properties.ContainsKey("@scriptinfo"))
			{
				scriptInfo = (MelmeTro.RSBItem)properties.S("@scriptinfo");
			}
			else
			{
				gZr statement = b.BM();
				int statementType = b.Bu();
				string resolvedName = null;
				if (statement.b() != null)
				{
					resolvedName = this.Q(statement.b().uM());
				}
				string baseName = (resolvedName == null) ? hf.U(b, statementType) : resolvedName;
				bool isTable = statementType == 1 && !statement.K();
				string scriptName = baseName + "." + (isTable ? "rsd" : "rsb");
				hV provider = this.H();
				SchemaFile script = provider.Vg(scriptName, this.GetEnabledScriptTypes());
				if (script != null)
				{
					if (isTable)
					{
						JVB parsed = provider.AE(script);
						if (parsed != null)
						{
							scriptInfo = gqr.CreateScriptInfo(parsed);
						}
					}
					else
					{
						scriptInfo = gqf.Q();
					}
				}
				if (scriptInfo != null)
				{
					scriptInfo.SetAttr("info:scriptname", scriptName);
					scriptInfo.SetAttr("info:scripttype", isTable ? "rsd" : "rsb");
					// A command with no property map gets a new one, attached through Mu before
					// storing, so that the cache is still there on the next call.
					if (properties == null)
					{
						properties = new DPL<string, object>();
						b.Mu(properties);
					}
					properties.e("@scriptinfo", scriptInfo);
				}
			}
			return scriptInfo;
		}

		/// <summary>
		/// Turns the items of one .rsd script into DDW columns appended to t, numbered from 0 on
		/// each call. OUTPUT, DATA and INPUT items become columns, with INPUT ones marked
		/// IsPseudoColumn. A SUMMARY item only sets version from the first item's other:version.
		/// version starts at -1, so items read before the summary use typeDescriptor.T; from then
		/// on, a version of 20 or more selects j instead.
		/// </summary>
		private void AddColumns(string b, string f, string k, gEA<MelmeTro.RSBItem> r, gEA<DDW> t)
		{
			int ordinal = 0;
			int version = -1;
			bool normalizeSchema = this.blc.Jg("Normalizeschema", false);
			TP typeDescriptor = this.blc.OT();
			for (int i = 0; i < r.Lq(); i++)
			{
				string isArray = "false";
				MelmeTro.RSBItem item = r.EN(i);
				bool isInput = false;
				string itemType = item.GetAttr("info:type").ToUpper();
				if (itemType.Equals("SUMMARY"))
				{
					version = LA.LQ(r.EN(0).GetAttr("other:version"), -1);
					continue;
				}
				if (!(itemType.Equals("OUTPUT") || itemType.Equals("DATA")))
				{
					if (!itemType.Equals("INPUT"))
					{
						continue;
					}
					isInput = true;
				}
				string columnName = item.GetAttr("info:name");
				// rows@next items never become columns.
				if (JqD.t(columnName, "rows@next"))
				{
					continue;
				}
				// A name ending in # is reported with IsArray true and passes through JqD.Q with
				// its length minus one.
				if (columnName.EndsWith("#"))
				{
					columnName = JqD.Q(columnName, 0, columnName.Length - 1);
					isArray = "true";
				}
				string dataType = item.GetAttr("info:datatype");
				// When LA.Gh holds for info:datatype, the column is typed string.
				if (LA.Gh(dataType))
				{
					dataType = "string";
				}
				string references = item.GetAttr("info:references");
				bool hasReferences = !LA.Gh(references);
				bool isKey = LA.LS(item.GetAttr("info:iskey"), false);
				bool isReadOnly = LA.LS(item.GetAttr("info:isreadonly"), false);
				// isNullable defaults to !isKey, so a key column without info:isnullable is not
				// nullable.
				bool isNullable = LA.LS(item.GetAttr("info:isnullable"), !isKey);
				bool isGenerated = LA.LS(item.GetAttr("info:isdbgenerated"), false);
				string description = item.GetAttr("info:description");
				if (description == null || description.Length == 0)
				{
					description = columnName;
				}
				string typeName = y(dataType);
				string columnSize = item.GetAttr("info:columnsize");
				// longvarchar columns take their size from bld. Others use info:columnsize as read
				// by LA.LQ, or -1 when it is null.
				int size = LA.NL("longvarchar", dataType) ? bld : ((columnSize == null) ? -1 : LA.LQ(columnSize, -1));
				int sqlType;
				int length;
				int precision;
				int scale;
				gYf descriptor;
				// When y(dataType) gives no name, the raw dataType still picks the descriptor. The
				// column is nonetheless reported as string with sqlType 16, precision and scale 0,
				// and a length from typeDescriptor.Dk.
				if (typeName == null)
				{
					sqlType = gWf.Eq(dataType);
					try
					{
						if (version < 20)
						{
							descriptor = typeDescriptor.T(sqlType, size, item.GetAttr("info:precision"), item.GetAttr("info:scale"), isKey || hasReferences);
						}
						else
						{
							descriptor = typeDescriptor.j(sqlType, size, item.GetAttr("info:precision"), item.GetAttr("info:scale"), isKey || hasReferences);
						}
					}
					catch (Exception ex)
					{
						throw new MelmeTro.RSBException("DataTypeDescriptor", LA.hx(ex), ex);
					}
					length = typeDescriptor.Dk(sqlType, descriptor.M, isKey || hasReferences);
					precision = 0;
					scale = 0;
					typeName = "string";
					sqlType = 16;
				}
				else
				{
					sqlType = gWf.Eq(typeName);
					try
					{
						if (version < 20)
						{
							descriptor = typeDescriptor.T(sqlType, size, item.GetAttr("info:precision"), item.GetAttr("info:scale"), isKey || hasReferences);
						}
						else
						{
							descriptor = typeDescriptor.j(sqlType, size, item.GetAttr("info:precision"), item.GetAttr("info:scale"), isKey || hasReferences);
						}
					}
					catch (Exception ex)
					{
						throw new MelmeTro.RSBException("DataTypeDescriptor", LA.hx(ex), ex);
					}
					length = descriptor.M;
					precision = descriptor.X;
					scale = descriptor.cay;
				}
				// With Normalizeschema on, an item is dropped when info:normalized fails LA.Gh's
				// test and LA.LS, defaulting to true, reads it as false.
				if (normalizeSchema)
				{
					string normalized = item.GetAttr("info:normalized");
					if (!(LA.Gh(normalized) || LA.LS(normalized, true)))
					{
						continue;
					}
				}
				// When blc.WQ() holds, column names are upper-cased after the type work above.
				if (this.blc.WQ())
				{
					columnName = columnName.ToUpper();
				}
				gEA<string> properties = new gEA<string>();
				hf.n(properties, "IsArray", isArray);
				hf.n(properties, "info:type", itemType);
				if (isInput)
				{
					hf.n(properties, "IsPseudoColumn", "true");
				}
				string other = item.GetAttr("info:other");
				if (other != null)
				{
					hf.n(properties, "other", other);
				}
				string alias = item.GetAttr("info:alias");
				if (alias != null)
				{
					hf.n(properties, "alias", alias);
				}
				string required = item.GetAttr("info:required");
				if (required != null)
				{
					hf.n(properties, "required", required);
				}
				// The standard list is built on first use, and its ten names are skipped here.
				// Each other info:* attribute is copied, with several values joined by commas; for
				// example, values a and b give "a,b".
				gqr.EnsureStandardInfoAttributes();
				string[] infoAttributes = item.ListAttrs("info:*");
				for (int j = 0; j < infoAttributes.Length; j++)
				{
					if (gqr.IsStandardInfoAttribute(infoAttributes[j]))
					{
						continue;
					}
					int attrCount = item.GetAttrCount(infoAttributes[j]);
					string value;
					if (attrCount > 1)
					{
						JqO values = new JqO();
						for (int n = 0; n < attrCount; n++)
						{
							if (values.i() > 0)
							{
								values.Pu(",");
							}
							values.Pu(item.GetAttr(infoAttributes[j], n));
						}
						value = values.ToString();
					}
					else
					{
						value = item.GetAttr(infoAttributes[j]);
					}
					hf.n(properties, infoAttributes[j], value);
				}
				string[] otherAttributes = item.ListAttrs("other:*");
				foreach (string attribute in otherAttributes)
				{
					hf.n(properties, attribute, item.GetAttr(attribute));
				}
				// b and f are replaced with blc.WD() and WJ() on the first column that needs it,
				// and later columns keep the replaced values.
				if (LA.Gh(b))
				{
					b = this.blc.WD();
				}
				if (LA.Gh(f))
				{
					f = this.blc.WJ();
				}
				int typeCode = gWf.EA(typeName);
				// isKeyReadOnly takes isReadOnly for key columns and false for all others.
				bool isKeyReadOnly = isKey ? isReadOnly : false;
				t.Add(new DDW(ordinal++, b, f, k, columnName, sqlType, typeCode, length, precision, scale, isGenerated, isKeyReadOnly, false, isNullable, isReadOnly, isKey, false, description, references, properties));
			}
		}

		private string GetScriptName(string b)
		{
			string result = System.IO.Path.GetFileNameWithoutExtension(b);
			return result;
		}

		/// <summary>
		/// Walks every cxt key instead of looking one up, testing each with LA.NL. When several
		/// keys match "IsHidden", the last one read wins.
		/// </summary>
		private bool IsHidden(JWD b)
		{
			bool hidden = false;
			if (b.cxt != null && b.cxt.Q() > 0)
			{
				JAN keys = b.cxt.H();
				while (keys.Tq())
				{
					string key = (string)keys.TA();
					string value = (string)b.cxt.S(key);
					if (LA.NL("IsHidden", key))
					{
						hidden = LA.LS(value, false);
					}
				}
			}
			return hidden;
		}

		/// <summary>
		/// Returns the value of the first cxt key that LA.NL matches to f. It returns null when cxt
		/// is null, when Q() is not positive, or when no key matches.
		/// </summary>
		private string GetOtherProperty(JWD b, string f)
		{
			if (b.cxt != null && b.cxt.Q() > 0)
			{
				JAN keys = b.cxt.H();
				while (keys.Tq())
				{
					string key = (string)keys.TA();
					if (LA.NL(f, key))
					{
						return (string)b.cxt.S(key);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Appends one DJP per item of a .rsb script, numbered from 0. A summary item only renames
		/// the procedure, through LA.ot on info:title with " " and "", and the new name applies to
		/// the items after it. Items named "*" are skipped.
		/// </summary>
		private void AddProcedureParameters(string b, string f, string k, gEA<MelmeTro.RSBItem> r, gEA<DJP> t)
		{
			string procedureName = k;
			int ordinal = 0;
			JAf<MelmeTro.RSBItem> enumerator = r.H();
			try
			{
				while (enumerator.MoveNext())
				{
					MelmeTro.RSBItem item = enumerator.get_Current();
					string itemType = item.GetAttr("info:type");
					if (!(itemType == null || !JqD.t(itemType, "summary")))
					{
						procedureName = LA.ot(item.GetAttr("info:title"), " ", "");
						continue;
					}
					string paramName = item.GetAttr("info:name");
					string dataType = item.GetAttr("info:datatype");
					string description = item.GetAttr("info:description");
					string isArray = "false";
					bool isNullable = LA.LS(item.GetAttr("info:isnullable"), true);
					bool isRequired = LA.LS(item.GetAttr("info:required"), false);
					if (paramName.Equals("*"))
					{
						continue;
					}
					if (paramName.EndsWith("#"))
					{
						paramName = JqD.Q(paramName, 0, paramName.Length - 1);
						isArray = "true";
					}
					string columnSize = item.GetAttr("info:columnsize");
					// A missing or empty info:columnsize becomes "2000".
					if (!(columnSize != null && columnSize.Length > 0))
					{
						columnSize = "2000";
					}
					// Items of type input get direction IN. Any other item uses other:paramType,
					// or RESULT_COLUMN when LA.Gh holds for it.
					string direction = (itemType == null) ? null : itemType.ToUpper();
					if (JqD.t(direction, "input"))
					{
						direction = "IN";
					}
					else
					{
						string paramType = item.GetAttr("other:paramType");
						direction = (LA.Gh(paramType) ? "RESULT_COLUMN" : paramType);
					}
					gEA<string> properties = new gEA<string>();
					hf.n(properties, "IsArray", isArray);
					hf.n(properties, "IsEvdeFenProvided", "true");
					string streamInput = item.GetAttr("info:streaminput");
					if (!LA.Gh(streamInput))
					{
						hf.n(properties, "StreamInput", streamInput);
					}
					string streamOutput = item.GetAttr("info:streamoutput");
					if (!LA.Gh(streamOutput))
					{
						hf.n(properties, "StreamOutput", streamOutput);
					}
					if (LA.NL("output", itemType))
					{
						hf.n(properties, "IsResultOutput", "true");
					}
					// GetAttrCount gives N, and the values are read as info:value#1 to
					// info:value#N and joined with commas; N = 2 with x and y gives "x,y".
					int valueCount = item.GetAttrCount("info:value");
					if (valueCount > 0)
					{
						JqO values = new JqO();
						values.Q(0);
						for (int i = 1; i <= valueCount; i++)
						{
							if (i > 1)
							{
								values.Pu(",");
							}
							values.Pu(item.GetAttr("info:value#" + i));
						}
						hf.n(properties, "values", values.ToString());
					}
					string defaultValue = item.GetAttr("info:default");
					if (defaultValue != null)
					{
						hf.n(properties, "default", defaultValue);
					}
					string[] otherAttributes = item.ListAttrs("other:*");
					for (int j = 0; j < otherAttributes.Length; j++)
					{
						hf.n(properties, otherAttributes[j], item.GetAttr(otherAttributes[j]));
					}
					// Unless the caller gave a catalog and flag 158 is set, the catalog becomes
					// blc.WD(); the schema works the same way with flag 159 and blc.WJ(). A
					// replaced b or f stays replaced for later items.
					if (!(!LA.Gh(b) && this.blc.JW((DDP)158, false)))
					{
						b = this.blc.WD();
					}
					if (!(!LA.Gh(f) && this.blc.JW((DDP)159, false)))
					{
						f = this.blc.WJ();
					}
					t.Add(gWf.s(b, f, procedureName, paramName, direction, isNullable, isRequired, dataType, columnSize, null, description, ordinal++, properties));
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// Lists tables in three sources: .rsd scripts of the enabled types with the hV.l bit
		/// cleared, then built-in definitions if hV.l is enabled, then blb's tables. For example, a
		/// mask of M|l|w gives AA the mask M|w. A map keyed by GetTableKey keeps the later sources
		/// from adding a key that is already taken.
		/// </summary>
		private DJf[] GetScriptTables(string b, string f, string k, string[] r)
		{
			hV provider = this.H();
			int scriptTypes = this.GetEnabledScriptTypes();
			int fileScriptTypes = scriptTypes & ~hV.l;
			gEA<MelmeTro.RSBItem> scripts = provider.AA(fileScriptTypes);
			DPL<string, DJf> tableKeys = new DPL<string, DJf>();
			gEA<DJf> tables = null;
			gEB builder = new gEB();
			JAf<MelmeTro.RSBItem> enumerator = scripts.H();
			try
			{
				while (enumerator.MoveNext())
				{
					MelmeTro.RSBItem script = enumerator.get_Current();
					string fileName = script.GetAttr("rsb:filename");
					if (!LA.oo(fileName, ".rsd", true))
					{
						continue;
					}
					SchemaFile scriptFile = provider.Vg(fileName, fileScriptTypes);
					if (scriptFile == null || this.IsInternalScript(scriptFile))
					{
						continue;
					}
					JVB parsed = provider.AE(scriptFile);
					JWD info = parsed.M.j();
					if (info == null)
					{
						continue;
					}
					string tableName;
					if (hV.l == scriptFile.r)
					{
						tableName = info.k.Replace(" ", "");
					}
					else
					{
						tableName = this.GetScriptName(fileName);
					}
					bool isHidden = false;
					gEA<string> properties = new gEA<string>();
					string scriptCatalog = null;
					string scriptSchema = null;
					string tableType = null;
					// An isinternal key in cxt drops the table. IsHidden, catalog, schema and
					// tabletype fill their own variables, and every other key is kept as an
					// other:-prefixed property.
					if (info.cxt != null && info.cxt.Q() > 0)
					{
						if (info.cxt.ContainsKey("isinternal"))
						{
							continue;
						}
						JAN keys = info.cxt.H();
						while (keys.Tq())
						{
							string key = (string)keys.TA();
							string value = (string)info.cxt.S(key);
							if (LA.NL("IsHidden", key))
							{
								isHidden = LA.LS(value, false);
							}
							else if (LA.NL("catalog", key))
							{
								scriptCatalog = value;
							}
							else if (LA.NL("schema", key))
							{
								scriptSchema = value;
							}
							else if (LA.NL("tabletype", key))
							{
								tableType = value;
							}
							else
							{
								hf.n(properties, "other:" + key, value);
							}
						}
					}
					// hV.M scripts also report scriptFile.H as Location.
					if (scriptFile.r == hV.M)
					{
						hf.n(properties, "Location", scriptFile.H);
					}
					// With no tabletype given, the type comes from info.cxk, the value
					// CreateScriptInfo stores as rsb:methods, through GetTableType.
					if (LA.Gh(tableType))
					{
						tableType = gqr.GetTableType(info.cxk);
					}
					if (r != null)
					{
						if (!LA.Nj(r, tableType))
						{
							continue;
						}
					}
					if (!(k == null || LA.NL(k, tableName)))
					{
						continue;
					}
					string tableProperties = LA.Gh(info.cxl) ? null : info.cxl;
					string description = LA.Gh(info.C) ? "" : info.C;
					string type = tableType;
					string catalog = null;
					string schema = null;
					string defaultCatalog = this.blc.WD();
					string defaultSchema = this.blc.WJ();
					// The catalog is the script's own when it has one, then the caller's b when
					// honorCatalogFilter is set, and blc.WD() otherwise; the schema works the same
					// way. The result must still match any given b and f, so a script with catalog
					// X is dropped for b = Y.
					if (!LA.Gh(scriptCatalog))
					{
						catalog = scriptCatalog;
					}
					else if (this.honorCatalogFilter && !LA.Gh(b))
					{
						catalog = b;
					}
					else
					{
						catalog = defaultCatalog;
					}
					if (!LA.Gh(scriptSchema))
					{
						schema = scriptSchema;
					}
					else if (this.honorSchemaFilter && !LA.Gh(f))
					{
						schema = f;
					}
					else
					{
						schema = defaultSchema;
					}
					if (!LA.Gh(b) && !LA.NL(catalog, b))
					{
						continue;
					}
					if (!LA.Gh(f) && !LA.NL(schema, f))
					{
						continue;
					}
					DJf table = new DJf(catalog, schema, tableName, type, tableProperties, description, isHidden, properties);
					tableKeys.e(gqr.GetTableKey(table), table);
					builder.n(table);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			// Built-in tables are added only under keys that no script table took, so a script
			// overrides a built-in table with the same key.
			if ((scriptTypes & hV.l) != 0)
			{
				DJf[] builtInTables = this.GetBuiltInTables(b, f, k, r);
				if (builtInTables != null)
				{
					for (int i = 0; i < builtInTables.Length; i++)
					{
						DJf table = builtInTables[i];
						if (!tableKeys.ContainsKey(gqr.GetTableKey(table)))
						{
							builder.n(table);
							tableKeys.e(gqr.GetTableKey(table), table);
						}
					}
				}
			}
			builder.H();
			tables = builder.x();
			if (this.blb != null)
			{
				// blb's tables come last and are filtered against the same map.
				DJf[] providerTables = this.blb.M(b, f, k, r);
				if (providerTables != null)
				{
					for (int i = 0; i < providerTables.Length; i++)
					{
						DJf table = providerTables[i];
						if (!tableKeys.ContainsKey(gqr.GetTableKey(table)))
						{
							tables.Add(table);
							tableKeys.e(gqr.GetTableKey(table), table);
						}
					}
				}
			}
			return tables.t(typeof(DJf));
		}

		/// <summary>
		/// Each definition from base.n().i() holds the table type at index 0, followed by key/value
		/// pairs. For example, {"VIEW","title","Users","other:schema","S"} gives a VIEW named Users
		/// in schema S. A true other:isinternal stops reading pairs and drops the definition. Keys
		/// that LA.oY matches to the other: prefix are also copied into properties.
		/// </summary>
		private DJf[] GetBuiltInTables(string b, string f, string k, string[] r)
		{
			gEB builder = new gEB();
			string defaultCatalog = this.blc.WD();
			string defaultSchema = this.blc.WJ();
			foreach (string[] definition in base.n().i())
			{
				string tableType = definition[0];
				string catalog = null;
				string schema = null;
				string tableName = null;
				string tableProperties = "";
				string description = "";
				bool isHidden = false;
				bool isInternal = false;
				gEA<string> properties = new gEA<string>();
				for (int i = 1; i < definition.Length; i += 2)
				{
					string key = definition[i];
					string value = definition[i + 1];
					if (LA.NL(key, "title"))
					{
						tableName = value;
					}
					else if (LA.NL(key, "prop"))
					{
						tableProperties = value;
					}
					else if (LA.NL(key, "desc"))
					{
						description = value;
					}
					else if (LA.NL(key, "description"))
					{
						description = value;
					}
					else if (LA.NL(key, "other:catalog"))
					{
						catalog = value;
					}
					else if (LA.NL(key, "other:schema"))
					{
						schema = value;
					}
					else if (LA.NL(key, "other:ishidden"))
					{
						isHidden = LA.LH(value, false);
					}
					else if (LA.NL(key, "other:isinternal"))
					{
						isInternal = LA.LH(value, false);
						break;
					}
					if (LA.oY(key, "other:", true))
					{
						properties.Add(key);
						properties.Add(value);
					}
				}
				if (isInternal)
				{
					continue;
				}
				// Catalog and schema are defaulted and filtered as in GetScriptTables, but there
				// is no per-definition catalog from the caller ahead of the honor flags. k is then
				// checked against the title and r against the type.
				if (LA.Gh(catalog))
				{
					if (this.honorCatalogFilter && !LA.Gh(b))
					{
						catalog = b;
					}
					else
					{
						catalog = defaultCatalog;
					}
				}
				if (LA.Gh(schema))
				{
					if (this.honorSchemaFilter && !LA.Gh(f))
					{
						schema = f;
					}
					else
					{
						schema = defaultSchema;
					}
				}
				if (!LA.Gh(b) && !LA.NL(catalog, b))
				{
					continue;
				}
				if (!LA.Gh(f) && !LA.NL(schema, f))
				{
					continue;
				}
				if (k != null && !LA.NL(tableName, k))
				{
					continue;
				}
				if (r != null && !LA.Nj(r, tableType))
				{
					continue;
				}
				builder.n(new DJf(catalog, schema, tableName, tableType, tableProperties, description, isHidden, properties));
			}
			return builder.U();
		}

		/// <summary>
		/// Joins G(), R() and w(), each followed by a dot when it passes LA.Gh's test, then appends
		/// U() and lower-cases the result, so keys match regardless of case. For example, "Db",
		/// "Main", "Orders" and "Id" give "db.main.orders.id".
		/// </summary>
		private static string GetColumnKey(DDW b)
		{
			JqO key = new JqO();
			if (!LA.Gh(b.G()))
			{
				key.Pu(b.G() + ".");
			}
			if (!LA.Gh(b.R()))
			{
				key.Pu(b.R() + ".");
			}
			if (!LA.Gh(b.w()))
			{
				key.Pu(b.w() + ".");
			}
			if (!LA.Gh(b.U()))
			{
				key.Pu(b.U());
			}
			return key.ToString().ToLower();
		}

		/// <summary>
		/// Builds the key in the same way for tables, but the name part is ML("InternalTableName")
		/// when that is present, falling back to S().
		/// </summary>
		private static string GetTableKey(DJf b)
		{
			JqO key = new JqO();
			if (!LA.Gh(b.H()))
			{
				key.Pu(b.H() + ".");
			}
			if (!LA.Gh(b.b()))
			{
				key.Pu(b.b() + ".");
			}
			string tableName = b.ML("InternalTableName");
			if (tableName == null)
			{
				tableName = b.S();
			}
			key.Pu(tableName);
			return key.ToString().ToLower();
		}

		/// <summary>
		/// Maps a method list to a table type. LA.Gh input gives TABLE. A list without a comma must
		/// be GET and gives VIEW. A list with commas must include GET, and gives TABLE when POST,
		/// MERGE or DELETE is also present, VIEW otherwise. For example, "GET, POST" gives TABLE
		/// and "POST" throws.
		/// </summary>
		private static string GetTableType(string b)
		{
			if (LA.Gh(b))
			{
				return "TABLE";
			}
			if (!b.Contains(","))
			{
				if (JqD.t(b, "GET"))
				{
					return "VIEW";
				}
				throw hN.w("ConnectionException", "Invalid method {0} found in the script.", new object[]
				{
					b
				});
			}
			bool hasGet = false;
			bool hasPost = false;
			bool hasMerge = false;
			bool hasDelete = false;
			string[] methods = LA.oj(b, true, ", ");
			foreach (string method in methods)
			{
				if (JqD.t(method, "GET"))
				{
					hasGet = true;
				}
				else if (JqD.t(method, "POST"))
				{
					hasPost = true;
				}
				else if (JqD.t(method, "MERGE"))
				{
					hasMerge = true;
				}
				else if (JqD.t(method, "DELETE"))
				{
					hasDelete = true;
				}
			}
			if (!hasGet)
			{
				throw hN.w("ConnectionException", "Invalid method {0} found in the script.", new object[]
				{
					b
				});
			}
			bool isWritable = hasPost || hasMerge || hasDelete;
			return isWritable ? "TABLE" : "VIEW";
		}

		/// <summary>
		/// Builds the script-type mask: hV.M|hV.l|hV.w when LA.Gh holds for EnabledScriptTypes,
		/// otherwise only the bits for the listed FILE, BUILDIN and CUSTOMIZED entries. For
		/// example, "FILE,BUILDIN" gives hV.M|hV.l. MetadataSources "User" replaces the mask with
		/// hV.w|hV.M, dropping the hV.l bit.
		/// </summary>
		private int GetEnabledScriptTypes()
		{
			string enabledTypes = this.blc.Wu("EnabledScriptTypes");
			int scriptTypes;
			if (LA.Gh(enabledTypes))
			{
				scriptTypes = (hV.M | hV.l | hV.w);
			}
			else
			{
				string[] types = LA.NS(enabledTypes, ",");
				scriptTypes = 0;
				if (LA.NB(types, "FILE") > -1)
				{
					scriptTypes |= hV.M;
				}
				if (LA.NB(types, "BUILDIN") > -1)
				{
					scriptTypes |= hV.l;
				}
				if (LA.NB(types, "CUSTOMIZED") > -1)
				{
					scriptTypes |= hV.w;
				}
			}
			string metadataSources = this.blc.Wu("MetadataSources");
			if (LA.NL(metadataSources, "User"))
			{
				scriptTypes = (hV.w | hV.M);
			}
			return scriptTypes;
		}

		/// <summary>
		/// The array starts null, so callers must run EnsureStandardInfoAttributes first, as
		/// AddColumns does.
		/// </summary>
		private static bool IsStandardInfoAttribute(string b)
		{
			for (int i = 0; i < gqr.standardInfoAttributes.Length; i++)
			{
				if (LA.NL(gqr.standardInfoAttributes[i], b))
				{
					return true;
				}
			}
			return false;
		}

		private static void EnsureStandardInfoAttributes()
		{
			if (gqr.standardInfoAttributes == null)
			{
				string[] array = new string[10];
				array[0] = "info:type";
				array[1] = "info:name";
				array[2] = "info:datatype";
				array[3] = "info:iskey";
				array[4] = "info:isreadonly";
				array[5] = "info:isnullable";
				array[6] = "info:description";
				array[7] = "info:columnsize";
				array[8] = "info:scale";
				array[9] = "info:references";
				gqr.standardInfoAttributes = array;
			}
		}

		/// <summary>
		/// Builds the cached item for a table script. rsb:opname, rsb:methods, rsb:properties and
		/// rsb:description come from the parsed info, and each cxt entry becomes other:&lt;key&gt;.
		/// Each JOP child of a JON node in b.R gives an attr/value pair, stored as
		/// set:&lt;attr&gt;. These set:* attributes are what gB copies into the command properties.
		/// </summary>
		private static MelmeTro.RSBItem CreateScriptInfo(JVB b)
		{
			MelmeTro.RSBItem scriptInfo = gqf.Q();
			JWD info = b.M.j();
			if (info != null)
			{
				scriptInfo.SetAttr("rsb:opname", info.cxf);
				scriptInfo.SetAttr("rsb:methods", info.cxk);
				scriptInfo.SetAttr("rsb:properties", info.cxl);
				scriptInfo.SetAttr("rsb:description", info.C);
				if (info.cxt != null && info.cxt.Q() > 0)
				{
					JAN keys = info.cxt.H();
					while (keys.Tq())
					{
						string key = (string)keys.TA();
						scriptInfo.SetAttr("other:" + key, (string)info.cxt.S(key));
					}
				}
			}
			if (b.R != null)
			{
				for (int i = 0; i < b.R.o(); i++)
				{
					JJN node = b.R.Nc(i);
					if (node != null && node.u is JON)
					{
						for (int j = 0; j < node.o(); j++)
						{
							JJN child = node.Nc(j);
							if (child != null && child.u is JOP)
							{
								string attrName = null;
								string attrValue = null;
								IEnumerator enumerator = child.cvq.GetEnumerator();
								try
								{
									while (enumerator.MoveNext())
									{
										object current = enumerator.Current;
										if (current is JJM)
										{
											JJM parameter = (JJM)current;
											if (LA.NL("attr", parameter.c()))
											{
												attrName = parameter.i();
											}
											else if (LA.NL("value", parameter.c()))
											{
												attrValue = parameter.i();
											}
										}
									}
								}
								finally
								{
									IDisposable disposable = enumerator as IDisposable;
									if (disposable != null)
									{
										disposable.Dispose();
									}
								}
								// A pair is kept only when its attr name fails LA.Gh's test and
								// its value is non-null.
								if (!LA.Gh(attrName) && attrValue != null)
								{
									scriptInfo.SetAttr("set:" + attrName, attrValue);
								}
							}
						}
					}
				}
			}
			return scriptInfo;
		}

		/// <summary>
		/// Returns the catalog/schema pairs that procedures and parameters are listed under, chosen
		/// by js((DDP)158) and js((DDP)159). With both, every schema of every catalog comes from WW
		/// and WB. 158 alone pairs each catalog with the default schema, 159 alone lists the
		/// schemas of the default catalog, and neither gives the single default pair. b and f
		/// filter in each case, and null means no filter.
		/// </summary>
		private DJN[] GetSchemas(string b, string f)
		{
			gEA<DJN> schemas = new gEA<DJN>();
			string defaultCatalog = this.blc.WD();
			string defaultSchema = this.blc.WJ();
			if (this.blc.js((DDP)158) && this.blc.js((DDP)159))
			{
				DDV[] catalogs = this.blc.WW();
				// With WW() null, one pass runs with a null catalog name, so WB(null) supplies the
				// schemas.
				int count = (catalogs == null) ? 1 : catalogs.Length;
				for (int i = 0; i < count; i++)
				{
					string catalogName = null;
					if (catalogs != null)
					{
						catalogName = catalogs[i].S();
						if (b != null && !LA.NL(b, catalogName))
						{
							continue;
						}
					}
					DJN[] catalogSchemas = this.blc.WB(catalogName);
					for (int j = 0; catalogSchemas != null && j < catalogSchemas.Length; j++)
					{
						DJN schema = catalogSchemas[j];
						if (f != null && !LA.NL(f, schema.K()))
						{
							continue;
						}
						// A schema whose Q() is null is rebuilt with DJN.H using the current
						// catalog name.
						if (schema.Q() == null)
						{
							schema = DJN.H(schema, catalogName, schema.K());
						}
						schemas.Add(schema);
					}
				}
			}
			else if (this.blc.js((DDP)158))
			{
				DDV[] catalogs = this.blc.WW();
				if (catalogs != null && catalogs.Length > 0)
				{
					for (int j = 0; j < catalogs.Length; j++)
					{
						DDV catalog = catalogs[j];
						if (b != null && !LA.NL(b, catalog.S()))
						{
							continue;
						}
						if (f != null && !LA.NL(f, defaultSchema))
						{
							continue;
						}
						schemas.Add(new DJN(catalog.S(), defaultSchema, null));
					}
				}
			}
			else if (this.blc.js((DDP)159))
			{
				DJN[] catalogSchemas = this.blc.WB(defaultCatalog);
				for (int j = 0; catalogSchemas != null && j < catalogSchemas.Length; j++)
				{
					DJN schema = catalogSchemas[j];
					// b is tested inside the loop, so a mismatching b skips every schema, yet WB
					// is still called.
					if (b != null && !LA.NL(b, defaultCatalog))
					{
						continue;
					}
					if (schema.Q() == null)
					{
						schema = DJN.H(schema, defaultCatalog, schema.K());
					}
					if (f != null && !LA.NL(f, schema.K()))
					{
						continue;
					}
					schemas.Add(schema);
				}
			}
			else
			{
				if ((b == null || LA.NL(b, defaultCatalog)) && (f == null || LA.NL(f, defaultSchema)))
				{
					schemas.Add(new DJN(defaultCatalog, defaultSchema, null));
				}
			}
			return schemas.i();
		}

		/// <summary>
		/// Null until the first EnsureStandardInfoAttributes call fills it with ten names.
		/// </summary>
		private static string[] standardInfoAttributes;

		private bool honorCatalogFilter;

		private bool honorSchemaFilter;
	}
}
