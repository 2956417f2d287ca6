using System;

namespace DataProviderSettings
{
	/// <summary>
	/// Base class for meta-object queries.
	/// </summary>
	internal abstract class SystemTable
	{
		/// <summary>
		/// The name of metadata table.
		/// </summary>
		public readonly string TableName;

		/// <summary>
		/// The columns in this metadata table.
		/// </summary>
		protected internal ColumnInfo[] columns;

		/// <summary>
		/// The offset in columns where the customized columns will be inserted.  All columns before this point are standard columns.
		/// </summary>
		protected internal int FixedColumnCount;

		/// <summary>
		/// Column alias information.
		/// </summary>
		protected internal ColumnFactory[] extraColumns;

		/// <summary>
		/// Map of case-insensitive column names to ordinal positions in <see cref="columns" />.
		/// </summary>
		protected internal ConfigSection columnIndex;

		internal sealed class NameResolution
		{
			public string Resolved;

			public string Escaped;
		}

		/// <summary>
		/// Each derived table returns one row per metadata object that passes its filters.
		/// </summary>
		public abstract RowList<IValueTree> BuildRows(ProviderContext jdbcConn, RestrictionBag query, ColumnBinder parameters);

		/// <summary>
		/// Initializes a new instance of the <see cref="SystemTable" /> class.
		/// </summary>
		/// <param name="tableName">The name of table.</param>
		protected internal SystemTable(string tableName)
		{
			this.TableName = tableName;
		}

		/// <summary>
		/// Gets the columns for this metadata table.
		/// </summary>
		/// <returns></returns>
		public virtual ColumnInfo[] GetColumns()
		{
			return this.columns;
		}

		/// <summary>
		/// Initializes shared fields.
		/// </summary>
		protected internal void InitializeColumns()
		{
			// Extra columns fill the slots after the fixed ones, so the ordinal of extra n is
			// FixedColumnCount + n; with 6 fixed columns, extra 0 sits at 6.
			int currentOrdinal = this.FixedColumnCount;
			for (int n = 0; n < this.extraColumns.Length; n++)
			{
				this.columns[currentOrdinal + n] = this.extraColumns[n].CreateColumn(currentOrdinal + n, this.TableName);
			}

			// Built last, after every slot is filled, because each column name is read while
			// building the index.
			this.columnIndex = this.BuildColumnIndex(this.columns);
		}

		/// <summary>
		/// Parses aliases for this metadata table's columns.
		/// </summary>
		protected internal ColumnFactory[] ParseExtraColumns(CacheFeature flag)
		{
			// Each definition has the form column=alias, split at the first '='; for
			// "Code=AcctCode", column is "Code" and alias is "AcctCode".
			string[] definitionList = ProviderSetup.LicenseCatalog.y(flag);
			if (definitionList == null)
			{
				// No setting means no extra columns, giving an empty array instead of null.
				return new ColumnFactory[0];
			}

			ColumnFactory[] aliases = new ColumnFactory[definitionList.Length];

			for (int k = 0; k < definitionList.Length; k++)
			{
				string refType = definitionList[k];
				int loc = refType.IndexOf('=');
				if (loc > -1)
				{
					string column = StringHelper2.A(refType, 0, loc).Trim();
					string alias = StringHelper2.T(refType, loc + 1).Trim();
					aliases[k] = new ColumnFactory(column, alias);
				}
				else
				{
					// One entry without '=' fails the whole list, not just that entry.
					throw new ProviderException("ParseReference", ErrorFactory.E("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
				}
			}
			return aliases;
		}

		/// <summary>
		/// Sets metaobject attributes to a row.
		/// </summary>
		/// <param name="row">The row to populate with metaobject attributes.</param>
		/// <param name="mo">The current metaobject.</param>
		protected internal void FillRowValues(RowValues row, vMD mo)
		{
			// With a mo, each extra slot holds that object's value for the alias display name;
			// without one, it holds the display name itself.
			if (this.extraColumns != null)
			{
				int index = this.FixedColumnCount;
				for (int n = 0; n < this.extraColumns.Length; n++)
				{
					ColumnFactory alias = this.extraColumns[n];
					if (mo != null)
					{
						row.R(index + n, mo.sg(alias.DisplayName));
					}
					else
					{
						row.R(index + n, alias.DisplayName);
					}
				}
			}
		}

		#region Metadata Column Tools

		/// <summary>
		/// Creates a new column description with a string data type and a capacity of maxLen.
		/// </summary>
		/// <param name="ordinal">Ordinal of new column.</param>
		/// <param name="name">Name of new column.</param>
		/// <param name="maxLen">Maximum length of new column. Should be an Int32.</param>
		/// <returns></returns>
		protected internal ColumnInfo CreateVarcharColumn(int ordinal, string name, int maxLen)
		{
			// All column builders share the same catalog and schema strings and use the table name
			// as both table and base table.
			ColumnInfo mdc = new ColumnDescriptor2(ordinal, "EvdeFen", "GaltaLor", this.TableName, this.TableName, name, name, 16, 0, maxLen, maxLen, 0, false, false, false, true, true, false, false, null, null, null);
			return mdc;
		}

		/// <summary>
		/// Creates a new integer-valued column.
		/// </summary>
		/// <param name="ordinal">Ordinal of new column.</param>
		/// <param name="name">Name of new column.</param>
		/// <returns></returns>
		protected internal ColumnInfo CreateIntColumn(int ordinal, string name)
		{
			ColumnInfo mdc = new ColumnDescriptor2(ordinal, "EvdeFen", "GaltaLor", this.TableName, this.TableName, name, name, 11, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);
			return mdc;
		}

		/// <summary>
		/// Creates a new small integer column.
		/// </summary>
		/// <param name="ordinal">Ordinal of new column.</param>
		/// <param name="name">Name of new column.</param>
		/// <returns></returns>
		protected internal ColumnInfo CreateSmallColumn(int ordinal, string name)
		{
			ColumnInfo mdc = new ColumnDescriptor2(ordinal, "EvdeFen", "GaltaLor", this.TableName, this.TableName, name, name, 10, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);
			return mdc;
		}

		/// <summary>
		/// Creates a new 64-bit integer column.
		/// </summary>
		/// <param name="ordinal">Ordinal of new column.</param>
		/// <param name="name">Name of new column.</param>
		/// <returns></returns>
		protected internal ColumnInfo CreateBigColumn(int ordinal, string name)
		{
			ColumnInfo mdc = new ColumnDescriptor2(ordinal, "EvdeFen", "GaltaLor", this.TableName, this.TableName, name, name, 12, 0, 8, 19, 0, false, false, false, true, true, false, false, null, null, null);
			return mdc;
		}

		/// <summary>
		/// Creates a new (Boolean) bit column.
		/// </summary>
		/// <param name="index">Ordinal of new column.</param>
		/// <param name="columnName">Name of new column.</param>
		/// <returns></returns>
		protected internal ColumnInfo CreateBoolColumn(int index, string columnName)
		{
			ColumnInfo meta = this.CreateFlaggedBoolColumn(index, columnName, false);
			return meta;
		}

		/// <summary>
		/// Creates a new (Boolean) bit column, optionally marked as a pseudo column.
		/// </summary>
		/// <param name="index">The ordinal.</param>
		/// <param name="columnName">The name of the column.</param>
		/// <param name="isPseudo">if set to <c>true</c> is pseudo [column].</param>
		/// <returns></returns>
		protected internal ColumnInfo CreateFlaggedBoolColumn(int index, string columnName, bool isPseudo)
		{
			RowList<string> dsProperties = null;
			if (isPseudo)
			{
				dsProperties = new RowList<string>();
				dsProperties.Add("IsPseudoColumn");
				dsProperties.Add("true");
			}
			ColumnInfo mdc = new ColumnDescriptor2(index, "EvdeFen", "GaltaLor", this.TableName, this.TableName, columnName, columnName, 3, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, dsProperties);
			return mdc;
		}

		/// <summary>
		/// Creates a new date-time column.
		/// </summary>
		/// <param name="ordinal">Ordinal of new column.</param>
		/// <param name="name">Name of new column.</param>
		/// <returns></returns>
		protected internal ColumnInfo CreateNumericColumn(int ordinal, string name)
		{
			// Despite the summary, this builds a numeric descriptor with scale 7, not a date-time
			// one.
			ColumnInfo mdc = new ColumnDescriptor2(ordinal, "EvdeFen", "GaltaLor", this.TableName, this.TableName, name, name, 6, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
			return mdc;
		}

		#endregion

		#region Column Map / Lookup Methods

		/// <summary>
		/// Generates a case insensitive column name to ordinal position map using the column names in columns.
		/// </summary>
		/// <param name="columns">The column names to cache.</param>
		/// <returns>A map of case-insensitive column names to ordinal positions.</returns>
		protected internal ConfigSection BuildColumnIndex(ColumnInfo[] columns)
		{
			ConfigSection map = new ConfigSection();
			for (int n = 0; n < columns.Length; n++)
			{
				// Keys are lower-cased, so lookups must lower-case the name too; a duplicate name
				// keeps whichever entry ConfigSection.d retains.
				map.d(columns[n].X().ToLower(), n);
			}
			return map;
		}

		/// <summary>
		/// Resolved holds the raw value found as a logical match; Escaped holds the value with LIKE
		/// wildcards escaped, or the plain match when no logical value exists.
		/// </summary>
		protected internal SystemTable.NameResolution ResolveNameResolution(RestrictionBag query, string inference, ColumnBinder parameters)
		{
			SystemTable.NameResolution resolution = new SystemTable.NameResolution();
			resolution.Resolved = this.ResolveNameWithCase(query, inference, parameters, true);
			StringBuffer inStr = new StringBuffer();
			if (resolution.Resolved == null)
			{
				resolution.Escaped = this.ResolveName(query, inference, parameters);
			}
			else
			{
				// Wildcard characters get a backslash prefix; when II reports true, Escaped
				// becomes null, otherwise the buffer contents are used.
				resolution.Escaped = KeywordHelper.II(KeywordHelper.vf(resolution.Resolved, SystemTable.EscapeCharacters, '\\'), inStr) ? null : inStr.ToString();
			}
			return resolution;
		}

		protected internal string ResolveName(RestrictionBag query, string inference, ColumnBinder parameters)
		{
			return this.ResolveNameWithCase(query, inference, parameters, false);
		}

		/// <summary>
		///		Retrieves the alias for a given column.
		/// </summary>
		/// <param name="query"></param>
		/// <param name="inference">Constant alias infered from statement.</param>
		/// <param name="parameters">The parameters.</param>
		/// <param name="logicalKnown">if set to <c>true</c>, logical value is known.</param>
		/// <returns></returns>
		protected internal string ResolveNameWithCase(RestrictionBag query, string inference, ColumnBinder parameters, bool logicalKnown)
		{
			string searchString = inference;
			string replaceString = inference;
			// When the inferred name matches either side of an alias pair, the search moves to the
			// pair's names; only the first match counts.
			using (RowValueEnumerator<CommandNode> items = query.se().M())
			{
				while (items.MoveNext())
				{
					CommandNode item = items.Current;
					if (StringHelper2.L(inference, item.y()) || StringHelper2.L(inference, item.L()))
					{
						searchString = item.L();
						replaceString = item.y();
						break;
					}
				}
			}
			string rv = this.ResolveParameterValue(query, searchString, parameters, logicalKnown);
			// A second lookup uses the other alias name only when it differs from the first.
			if (rv == null && !StringHelper2.L(searchString, replaceString))
			{
				rv = this.ResolveParameterValue(query, replaceString, parameters, logicalKnown);
			}
			return rv;
		}

		/// <summary>
		/// For the result set metadata query, retrieves the values filtered by any qualifiers supplied in parameters.
		/// </summary>
		/// <param name="query"></param>
		/// <param name="inference"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		protected internal string[] GetParameterNames(RestrictionBag query, string inference, ColumnBinder parameters)
		{
			// Collects every value given for the named column; null means the column is not
			// filtered.
			EntityLink[] parms = ConnectionParser.E(query.sQ(), inference);
			if (parms == null || parms.Length == 0)
			{
				return null;
			}

			string[] values = new string[parms.Length];

			for (int i = 0; i < parms.Length; i++)
			{
				// A bound parameter must be present in the collection, otherwise the request fails
				// with a 400.
				if (SqlParser.sC(parms[i]))
				{
					ColumnValue param = ConnectionParser.v(parameters, ((ValueExpression)parms[i]).L());
					if (param == null)
					{
						throw fu.q(400, ErrorFactory.E("Parameter {0} was not found in the parameter collection.", new object[]
						{
							((ValueExpression)parms[i]).L()
						}));
					}

					values[i] = param.A();
				}
				else
				{
					ColumnMapping value = parms[i].HV();
					// A literal of kind None stands for SQL NULL and stays null in the result.
					if (value.y() == FieldKind.None)
					{
						values[i] = null;
					}
					else
					{
						values[i] = value.T(null);
					}
				}
			}

			return values;
		}

		private string ResolveParameterValue(RestrictionBag query, string inference, ColumnBinder parameters, bool logicalKnown)
		{
			// Null when the query places no condition on this column.
			EntityLink parm = ConnectionParser.n(query.sQ(), inference, logicalKnown);
			if (parm == null)
			{
				return null;
			}
			if (SqlParser.sC(parm))
			{
				ColumnValue param = ConnectionParser.v(parameters, ((ValueExpression)parm).L());
				if (param == null)
				{
					throw fu.q(400, ErrorFactory.E("Parameter {0} was not found in the parameter collection.", new object[]
					{
						((ValueExpression)parm).L()
					}));
				}
				return param.A();
			}
			else
			{
				ColumnMapping value = parm.HV();
				if (value.y() == FieldKind.None)
				{
					return null;
				}
				return value.T(null);
			}
		}

		/// <summary>
		/// Characters escaped before a value is used as a pattern match.
		/// </summary>
		private static char[] EscapeCharacters = new char[]
		{
			'%',
			'_',
			'^',
			'[',
			']',
			'\\'
		};

		#endregion

	}
}
