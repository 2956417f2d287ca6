namespace QueryEngine
{
	using System;

	using Microsoft.Win32;

	/// <summary>
	/// Commonly used APIs in various meta-table modules.
	/// </summary>
	internal class SchemaHelper
	{
		/// <summary>
		/// Separators between pseudo column directives.
		/// </summary>
		public static char[] PseudoColumnSeparators = new char[] { ';' };

		/// <param name="catalog">The database name</param>
		/// <param name="schema">The schema name.</param>
		/// <param name="tableName">The table name.</param>
		/// <param name="columnName">
		/// THe column name (not in URI form and not encoded)
		/// </param>
		public static ColumnInfo CreateConstantColumnDef(string catalog, string schema,
			string tableName, string columnName, int position, String atype,
			bool isKeyColumn, bool isNullable, string description)
		{
			// Constant columns always get size "2000", with no auto-increment value, primary key
			// sequence or extra options.
			ColumnInfo ng = CreateColumnDef(catalog, schema, tableName, columnName,
								"2000", position, atype,
								isKeyColumn, isNullable, null, description, "", "", false, null, false,
								false, null, null);
			return ng;
		}

		/// <param name="catalog">The database name</param>
		/// <param name="schema">The schema name.</param>
		/// <param name="tableName">The table name.</param>
		/// <param name="columnName">
		/// THe column name (not in URI form and not encoded)
		/// </param>
		public static ColumnInfo CreateFormulaColumnDef(string catalog, string schema,
			string tableName, string columnName, string atNameTC, int position,
			string atype, bool isKeyColumn, bool isExpression, string autoIncrInitVal,
			string description, string aggrFunctionExpr, string machineName,
			bool dbIndexFlag, string pk_seq, bool dbPrimaryKeyFlag
			)
		{
			ColumnInfo ng = CreateColumnDef(catalog, schema, tableName, columnName,
				Convert.ToString(atNameTC), position,
				atype, isKeyColumn, isExpression, autoIncrInitVal,
				description, aggrFunctionExpr, machineName,
				dbIndexFlag, pk_seq, dbPrimaryKeyFlag, false, null, null);
			return ng;
		}

		/// <param name="catalog">The database name</param>
		/// <param name="schema">The schema name.</param>
		/// <param name="tableName">The table name.</param>
		/// <param name="columnName">
		/// THe column name (not in URI form and not encoded)
		/// </param>
		public static ColumnInfo CreateColumnDef(string catalog, string schema,
			string tableName, string columnName, string atNameTC, int position,
			string atype, bool isKeyColumn, bool isNullable,
			string autoIncrInitVal, string description,
			string aggrFunctionExpr, string machineName,
			bool dbIndexFlag, string pk_seq, bool dbPrimaryKeyFlag,
			bool p1, string p2, ColumnOptions other
			)
		{
			KeywordEntry kg = new KeywordEntry();
			DataRow2 inp = new DataRow2(kg);
			inp.w(true);

			int sqlType = GetTypeCode(atype);
			int[] precisionScales = SchemaHelper2.GetColumnSizes(sqlType, atNameTC, machineName);
			int maxLen = precisionScales[0];
			int precision = precisionScales[1];
			int scale = precisionScales[2];

			if (isKeyColumn && MetadataHelper.HX("string", atype))
			{
				//
				// Look for key column size here.
				// Only supports string columns at this
				// time. Also, we can't have a max
				// size > 255 ...
				//
				int kcsize = ConnectorRegistry.Settings.o(SettingKey.KeyColumnSize);
				if (kcsize > 0)
				{
					maxLen = Math.Min(kcsize, maxLen);
				}
				else
				{
					maxLen = Math.Min(255, maxLen);
					if (precision > maxLen)
					{
						precision = maxLen;
					}
				}
			}

			// Without an explicit value, a column counts as auto-increment only when it is neither
			// key nor nullable.
			bool isAutoIncrement = (autoIncrInitVal != null) ? ValueParser.ParseBool(autoIncrInitVal) : !isKeyColumn && !isNullable;
			bool isUnique;
			if (pk_seq != null)
			{
				isUnique = MetadataHelper.B(pk_seq, false);
			}
			else
			{
				// Without a key sequence, only nullable key columns count as unique.
				isUnique = isKeyColumn ? isNullable : false;
			}

			ColumnInfo dip = new ColumnInfo(
				position,
				MetadataHelper.Hm("[{0}][{1}]", tableName, columnName),
				catalog, schema, tableName, columnName, sqlType,
				maxLen, precision, scale, SchemaHelper2.GetSqlTypeName(sqlType, atype),
				dbIndexFlag, isUnique, dbPrimaryKeyFlag,
				isAutoIncrement, isNullable, isKeyColumn, p1,
				description, p2, other
				);
			return dip;
		}

		/// <summary>
		/// Builds a qualified table name, preferring the second catalog and table when given.
		/// </summary>
		public static string QualifyName(string catalog1, string catalog2,
			string table1, string table2)
		{
			// An empty second catalog or table falls back to the first, e.g. ("db", "", "t", "t2")
			// gives "[db][t2]".
			string cn = MetadataHelper.Hs(catalog2) ? catalog1 : catalog2;
			string tn = MetadataHelper.Hs(table2) ? table1 : table2;
			return MetadataHelper.Hm("[{0}][{1}]", cn, tn);
		}

		/// <summary>
		/// Create a procedure parameter definition. 
		/// </summary>
		public static ColumnSpec CreateProcedureParameter(string c, string s,
			string tn, string cn, string inout, string datatype,
			string atNameTC, string config, string machineId,
			int pos, ColumnOptions other)
		{
			int ptype = 0;
			if (inout != null)
			{
				// Direction codes: IN 1, OUT 4, INOUT 2, anything else or null 0.
				if (StringUtil2.n(inout, "IN")
					|| StringUtil2.n(inout, "INPUT"))
				{
					ptype = 1;
				}
				else
				if (StringUtil2.n(inout, "OUT")
					|| StringUtil2.n(inout, "OUTPUT"))
				{
					ptype = 4;
				}
				else
				if (StringUtil2.n(inout, "INOUT"))
				{
					ptype = 2;
				}
				else
				{
					ptype = 0;
				}
			}

			if (MetadataHelper.Hs(datatype))
			{
				datatype = "string";
			}

			int sqltype = GetTypeCode(datatype);

			int[] precisionScales = SchemaHelper2.GetColumnSizes(sqltype, atNameTC, config);
			int maxLen = precisionScales[0];
			int precision = precisionScales[1];
			int scale = precisionScales[2];

			int n = pos;
			// Parameter names carry an "@" before the name, e.g. "[c][s][tn][@cn]".
			string dpn = "[" + c + "][" + s + "][" + tn + "][@" + cn + "]";
			ColumnSpec dip = new ColumnSpec(n, dpn, c, s, tn, cn, ptype, sqltype, maxLen, 
						  precision, scale, true,	SchemaHelper2.GetSqlTypeName(sqltype, datatype), machineId, other);
			return dip;
		}
		
		/// <summary>
		/// Maps a type name to its SQL type number.
		/// </summary>
		public static int GetTypeCode(string atype)
		{
			// get sql data type
			int ridt;
			// A null type maps to 13, a code that has no name case in GetTypeName.
			if (atype == null)
			{
				ridt = 13;
			}
			else
			{
				// adjust
				if (atype.StartsWith("xs:"))
				{
					// "xs:" and "System." prefixes are stripped so "xs:int" and "System.Int32" map
					// like "int" and "int32".
					atype = StringUtil2.s(atype, 3);
				}
				else if (atype.StartsWith("System."))
				{
					atype = StringUtil2.s(atype, 7).ToLower();
				}

				if (StringUtil2.n(atype, "string"))
				{
					ridt = 16;
				}
				else if (StringUtil2.n(atype, "int")
					|| StringUtil2.n(atype, "integer")
					|| StringUtil2.n(atype, "int32"))
				{
					ridt = 11;
				}
				else if (StringUtil2.n(atype, "long")
					|| StringUtil2.n(atype, "int64"))
				{
					ridt = 12;
				}
				else if (StringUtil2.n(atype, "short")
					|| StringUtil2.n(atype, "int16"))
				{
					ridt = 10;
				}
				else if (StringUtil2.n(atype, "bool")
					|| StringUtil2.n(atype, "boolean"))
				{
					ridt = 3;
				}
				else if (StringUtil2.n(atype, "float")
					|| StringUtil2.n(atype, "real"))
				{
					ridt = 15;
				}
				else if (StringUtil2.n(atype, "double"))
				{
					ridt = 8;
				}
				else if (StringUtil2.n(atype, "decimal"))
				{
					ridt = 7;
				}
				else if (StringUtil2.n(atype, "datetime")
					|| StringUtil2.n(atype, "timestamp"))
				{
					ridt = 6;
				}
				else if (StringUtil2.n(atype, "date"))
				{
					ridt = 5;
				}
				else if (StringUtil2.n(atype, "time")
					|| StringUtil2.n(atype, "timespan"))
				{
					ridt = 17;
				}
				else if (StringUtil2.n(atype, "DATA_TYPE_NOT_SPECIFIED"))
				{
					// REST
					ridt = -1;
				}
				else
				{
					// default to string
					ridt = 16;
				}
			}

			return ridt;
		}

		/// <summary>
		/// Gets type name from SQL type number.
		/// </summary>
		public static string GetTypeName(int sqlDataType)
		{
			string t;
			switch (sqlDataType)
			{
				case 16:
					t = "string";
					break;
				case 11:
					t = "int";
					break;
				case 12:
					t = "long";
					break;
				case 10:
					t = "short";
					break;
				case 3:
					t = "bool";
					break;
				case 15:
					t = "float";
					break;
				case 8:
					t = "double";
					break;
				case 7:
					t = "decimal";
					break;
				case 6:
					t = "datetime";
					break;
				case 5:
					t = "date";
					break;
				case 17:
					t = "time";
					break;
				// Codes with no named case, including -1 and 13, come back as "string".
				default:
					t = "string";
					break;
			}

			return t;
		}

		public static int GetPrecisionCode(string atNameTC)
		{
			int scaleVal;

			if (MetadataHelper.HX("decimal", atNameTC) || MetadataHelper.HX("double", atNameTC))
			{
				scaleVal = 6;
			}
			else
			{
				scaleVal = 0;
			}

			return scaleVal;
		}

		/// <summary>
		/// Check if a table name suggests a cache table.
		/// </summary>
		/// <returns>
		/// True if the table name indicates a cache table.
		/// </returns>
		public static bool IsCacheTable(string tableName)
		{
			// The suffix check is case-insensitive, so "Orders#cache" also counts; a null name
			// throws.
			bool result = tableName.ToLower().EndsWith("#Cache".ToLower());
			return result;
		}

		/// <summary>
		/// Check if a table name suggests a temp table.
		/// </summary>
		/// <returns>
		/// True if the table name indicates a temp table.
		/// </returns>
		public static bool IsTempTable(string tableName)
		{
			bool result = tableName.ToLower().EndsWith("#Temp".ToLower());
			return result;
		}

		/// <summary>
		/// Checks if a table name suggests a deleted table.
		/// </summary>
		/// <returns>
		/// True if the table name indicates a deleted table.
		/// </returns>
		public static bool IsDeletedTable(string tableName)
		{
			bool result = tableName.ToLower().EndsWith("#Deleted".ToLower());
			return result;
		}

		/// <summary>
		/// Get real table name from intermediate name.
		/// </summary>
		/// <returns>
		/// The real table name.
		/// </returns>
		public static string StripTableSuffix(string adjustedTableName)
		{
			string ret;

			// Suffixes are tested in order #Cache, #Deleted, #Temp and only one is removed.
			if (IsCacheTable(adjustedTableName))
			{
				ret = StringUtil2.q(adjustedTableName, 0, adjustedTableName.Length - "#Cache".Length);
			}
			else
			{
				if (IsDeletedTable(adjustedTableName))
				{
					ret = StringUtil2.q(adjustedTableName, 0, adjustedTableName.Length - "#Deleted".Length);
				}
				else
				{
					if (IsTempTable(adjustedTableName))
					{
						ret = StringUtil2.q(adjustedTableName, 0, adjustedTableName.Length - "#Temp".Length);
					}
					else
					{
						// handle named tables as well.

						string features = ConnectorRegistry.Settings.s(SettingKey.TableNameDelimiter, "");
						// With a delimiter configured, everything from its first occurrence on is
						// dropped, e.g. delimiter "@" turns "orders@x" into "orders".
						if (!features.Equals(""))
						{
							int i = adjustedTableName.IndexOf(features);
							if (i > -1)
							{
								return StringUtil2.q(adjustedTableName, 0, i);
							}
						}

						ret = adjustedTableName;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Parse HideColumns and HideMachines options and store directives in a HashMap.
		/// </summary>
		/// <returns>A HashMap with Directive objects</returns>
		public static ResultList<PseudoColumnSpec> FilterPseudoColumns(string optVal, string machineName)
		{
			ResultList<PseudoColumnSpec> allDirectives = ParsePseudoColumns(optVal);
			ResultList<PseudoColumnSpec> relevantDirectives = new ResultList<PseudoColumnSpec>();

			PseudoColumnSpec dct;

			Cursor<PseudoColumnSpec> idirectiveHashMap = allDirectives.B();
			try
			{
				while (idirectiveHashMap.MoveNext())
				{
					dct = idirectiveHashMap.Current;


					// A directive applies when its table name matches the machine name or is "*".
					if (MetadataHelper.HX(machineName, dct.TableName) || dct.TableName.Equals("*"))
					{
						relevantDirectives.Add(dct);
					}
				}
			}
			finally
			{
				if (idirectiveHashMap != null)
				{
					((System.IDisposable)idirectiveHashMap).Dispose();
				}
			}
			return relevantDirectives;

		}

		public static ResultList<PseudoColumnSpec> ParsePseudoColumns(string optVal)
		{
			ResultList<PseudoColumnSpec> directives = new ResultList<PseudoColumnSpec>();

			if (MetadataHelper.Hs(optVal))
			{
				return directives;
			}

			// parse by semi-colon
			string[] arr1 = MetadataHelper.w(optVal, true, new string(PseudoColumnSeparators));

			foreach (string s1 in arr1)
			{
				// parse by equals sign
				String[] arr2 = StringUtil2.T(s1, "=");

				// Each entry must split into exactly one name and one value, otherwise the whole
				// option is rejected.
				if (!(2 == arr2.Length))
				{
					throw ErrorFactory.w("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", optVal);
				}

				// A "*" entry covers every table and ends parsing; entries after it are ignored.
				if (arr2[0].Equals("*"))
				{
					// this applies to all machines
					PseudoColumnSpec dct2 = new PseudoColumnSpec();
					dct2.Name = "*";
					dct2.Kind = PseudoColumnKind.All;
					dct2.TableName = "*";
					directives.Add(dct2);

					return directives;

				}

				String[] arr3 = MetadataHelper.HG(arr2[1], ',');

				foreach (string s3 in arr3)
				{
					PseudoColumnKind scope;

					if (s3.Equals("*"))
					{
						scope = PseudoColumnKind.All;
					}
					else if (s3.Contains("-"))
					{
						scope = PseudoColumnKind.Show;
					}
					else
					{
						scope = PseudoColumnKind.Hide;
					}


					PseudoColumnSpec dct = new PseudoColumnSpec();
					dct.Name = (s3.IndexOf('-') > -1) ? s3.Replace("-", "") : s3;
					dct.Kind = scope;
					dct.TableName = arr2[0];
					directives.Add(dct);
				}
			}

			return directives;
		}

		public static ConnectionMode ResolveTableSource(string hidMachine, RsdSchemaCatalog filestream, string schemaFile)
		{
			// A schema file ending in "#Deleted" is always served as static.
			if (schemaFile != null && schemaFile.Length > 0 && SchemaHelper.IsDeletedTable(schemaFile))
			{
				return ConnectionMode.Static;
			}

			string shardSchema = "sys_tablecolumns.rsd";
			string shardSchemaContent = MetadataHelper.y(hidMachine, shardSchema);

			string dynSchemaFile;
			if (schemaFile != null && schemaFile.Length > 0)
			{
				dynSchemaFile = schemaFile + ".rsd";
				string dynSchemaContent = "";
				// A missing or unreadable dynamic schema file is not an error; the checks below
				// still run.
				try
				{
					dynSchemaContent = MetadataHelper.y(hidMachine, dynSchemaFile);
				}
				catch (System.Exception)
				{
					// noop
				}

				// A named table's own schema wins over the shared sys_tablecolumns schema.
				if ((dynSchemaContent.Length > 0 && MetadataHelper.s(dynSchemaContent)) ||
					filestream.HasFile(dynSchemaFile))
				{
					return ConnectionMode.Schema;
				}
			}

			// Order matters: dynamic columns are tried before a static data file, and schema mode
			// is the last resort.
			if ((!MetadataHelper.Hs(hidMachine) && MetadataHelper.s(shardSchemaContent)) ||
				filestream.HasFile(shardSchema))
			{
				return ConnectionMode.Dynamic;
			}
			else if (SchemaHelper.HasSysDataFile(hidMachine, filestream))
			{
				return ConnectionMode.Static;
			}
			else
			{
				return ConnectionMode.Schema;
			}
		}

		public static bool HasSysDataFile(string machineName, RsdSchemaCatalog filestream)
		{
			String dataSchema = "sys_data.rsd";
			String dataSchemaStr = MetadataHelper.y(machineName, dataSchema);

			// The machine-supplied schema is preferred over the data source's file.
			if (!MetadataHelper.Hs(machineName)
				&& MetadataHelper.s(dataSchemaStr))
			{
				// Supplied when local machine name is defined in bsd
				return true;
			}

			// supplied by data source for "/sys_data" path
			return filestream.HasFile(dataSchema);
		}

		/// <summary>
		/// Checks if a directive by scope requested is actually defined in the config.
		/// </summary>
		/// <returns>Boolean indicating if directive is defined</returns>
		public static bool HasPseudoColumnOverride(ResultList<PseudoColumnSpec> directives, string columnName)
		{
			Cursor<PseudoColumnSpec> directiveEnumerator = directives.B();

			try
			{
				while (directiveEnumerator.MoveNext())
				{
					PseudoColumnSpec dct = directiveEnumerator.Current;
					if (MetadataHelper.HX(dct.Name, columnName))
					{
						// Show directives never count; only Hide and All report an override.
						if (dct.Kind == PseudoColumnKind.Hide || dct.Kind == PseudoColumnKind.All)
						{
							return true;
						}
					}
				}
			}
			finally
			{
				if (directiveEnumerator != null)
				{
					((System.IDisposable)directiveEnumerator).Dispose();
				}
			}
			return false;
		}

		public static bool IsSystemTable(string tname)
		{
			bool result = MetadataHelper.HX("sys_catalogs", tname) || MetadataHelper.HX("sys_schemas", tname) ||
					MetadataHelper.HX("sys_tables", tname) || MetadataHelper.HX("sys_views", tname) ||
					MetadataHelper.HX("sys_tablesviews", tname) || MetadataHelper.HX("sys_tablecolumns", tname) ||
					MetadataHelper.HX("sys_viewcolumns", tname) || MetadataHelper.HX("sys_procedures", tname) ||
					MetadataHelper.HX("sys_procedureparameters", tname) || MetadataHelper.HX("sys_keycolumns", tname) ||
					MetadataHelper.HX("sys_connection_props", tname) || MetadataHelper.HX("sys_sqlinfo", tname) ||
					MetadataHelper.HX("sys_querystats", tname) || MetadataHelper.HX("sys_call", tname) ||
					MetadataHelper.HX("sys_sps", tname) || MetadataHelper.HX("sys_spparams", tname) ||
					MetadataHelper.HX("sys_data", tname) || MetadataHelper.HX("sys_transaction", tname) ||
					MetadataHelper.HX("sys_connect", tname) || MetadataHelper.HX("sys_disconnect", tname);
			return result;
		}

		/// <summary>
		/// Deep cloning ColumnInfo[].
		/// </summary>
		internal static ColumnInfo[] CloneColumns(ColumnInfo[] ocs1)
		{
			ColumnInfo[] ocs2 = new ColumnInfo[ocs1.Length];
			for (int i = 0; i < ocs1.Length; i++)
			{
				// Each element is copied with Sr(); a null element makes this throw.
				ocs2[i] = ocs1[i].Sr();
			}

			return ocs2;
		}
	}
}
