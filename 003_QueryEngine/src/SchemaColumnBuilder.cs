namespace QueryEngine
{
	using System;
	using System.Data;

	/// <summary>
	/// <para>Handles schema metadata requests.</para>
	/// <para>As the end-user provides the way they want metadata to be expressed, user-specified schema 
	/// files or provider-specified information will result in different implementations of this class 
	/// being instantiated.</para>
	/// </summary>
	internal class SchemaColumnBuilder : IVisitor
	{
		private ConnectionBase connection;
		private IMetadataProvider metadataProvider;
		private string prefix;
		private string dbTable;
		private string dbName;
		private TypedHashtable<string, DescriptorCollection> schemaTables;
		private ISqlExpression query;
		/// <summary>
		/// Additional metadata modification properties sourced from host application.
		/// </summary>
		private TypedHashtable<string, string> columnNameOverrides = new TypedHashtable<string, string>();

		/// <summary>Initialize object.</summary>
		/// <param name="c">The contoller.</param>
		/// <param name="module">The module.</param>
		/// <param name="prefix">The prefix for all tables.</param>
		/// <param name="dbtable">The name of the database table.</param>
		/// <param name="dbname">The database name.</param>
		/// <param name="schemaTables">The tables to get the schema from.</param>
		public SchemaColumnBuilder(ConnectionBase c, IMetadataProvider module, string prefix, string dbtable, string dbname, 
			TypedHashtable<string, DescriptorCollection> schemaTables)
		{
			connection = c;
			metadataProvider = module;
			this.prefix = prefix;
			dbTable = dbtable;
			dbName = dbname;
			this.schemaTables = schemaTables;
		}

		/// <summary>Initialize object.</summary>
		/// <param name="c">The contoller.</param>
		/// <param name="module">The module.</param>
		/// <param name="schemaTable">The table to get the schema from.</param>
		public SchemaColumnBuilder(ConnectionBase c, IMetadataProvider module, DescriptorCollection schemaTable)
		{
			connection = c;
			metadataProvider = module;
			prefix = null;
			dbTable = null;
			// "dummy" is the fallback key when the schema has no usable caption, so the
			// single-table map below always holds exactly one entry.
			dbName = "dummy";

			if (schemaTable.CountItems() > 0)
			{
				// A missing caption is not an error here; the constructor keeps the fallback name
				// instead of failing.
				try
				{
					string tname = schemaTable.GetCaptionAt(0);
					if (!MetadataHelper.Hs(tname))
					{
						dbName = tname;
					}
				}
				catch (MetadataException)
				{
					// noop
				}
			}

			schemaTables = new TypedHashtable<string, DescriptorCollection>();
			// Keys are stored lower-cased, and every lookup in ValidateColumn and
			// AddJoinedTableColumn lower-cases the table name the same way before searching.
			schemaTables.Set(dbName.ToLower(), schemaTable);
		}

		/// <summary>
		/// Creates a SQL query selecting the named parameters from a table.
		/// </summary>
		/// <param name="parameters">The parameters to include in the query.</param>
		/// <param name="table">The table to query.</param>
		/// <returns>The query created.</returns>
		public static CacheQuery BuildSelectFromColumns(IRequestParameters parameters, string table)
		{
			if (parameters == null)
			{
				throw ErrorFactory.w("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
			}

			SqlBuilder sql = new SqlBuilder();
			string[] names = parameters.GetNames();
			for (int i = 0; i < names.Length; i++)
			{
				// A separator is written only once the builder already holds text, so the first
				// column gets no leading comma.
				if (sql.B() > 0)
				{
					sql.eW(", ");
				}

				sql.eW("[").eW(names[i].Replace("]", "]]")).eW("]");
			}

			// Names are wrapped in brackets with "]" doubled; the table is wrapped in brackets
			// but not escaped, so a table name containing "]" yields a broken statement.
			return CacheQuery.h("SELECT " + sql.ToString() + " FROM [" + table + "]");
		}

		/// <summary>
		/// Creates a SQL query selecting the given columns from a table.
		/// </summary>
		public static CacheQuery BuildSelectQuery(DescriptorCollection cols, string table, bool keysOnly)
		{
			// Passing a null source query means columns are never qualified by a table alias.
			CacheQuery result = BuildSelectWithAliases(cols, table, keysOnly, null);
			return result;
		}

		/// <summary>
		/// Creates a SQL query selecting the given columns from a table, qualifying them by the sources of a query.
		/// </summary>
		/// <param name="cols">The columns to include in the query.</param>
		/// <param name="table">The table to query.</param>
		/// <param name="keysOnly">Whether only key columns are included.</param>
		/// <param name="sourceQuery">The query whose sources qualify the columns.</param>
		/// <returns>The query created.</returns>
		public static CacheQuery BuildSelectWithAliases(DescriptorCollection cols, string table, bool keysOnly, ISqlExpression sourceQuery)
		{
			// An empty collection throws; note that with keysOnly set and no key columns the
			// result is "SELECT  FROM [table]" rather than an exception.
			if (cols.IsEmpty())
			{
				throw ErrorFactory.w("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
			}

			SqlBuilder sql = new SqlBuilder();
			for (int i = 0; i < cols.CountItems(); i++)
			{
				if (keysOnly && !cols.IsKeyAt(i))
				{
					continue;
				}

				if (sql.B() > 0)
				{
					sql.eW(", ");
				}

				// Qualification is only tried for columns whose caption names a source; a caption
				// that matches no source leaves the column unqualified.
				if (sourceQuery != null && !MetadataHelper.Hs(cols.GetCaptionAt(i)))
				{
					TableReference2 source = sourceQuery.Qp(cols.GetCaptionAt(i));
					if (source != null)
					{
						sql.eW("[").eW(source.GetAlias()).eW("].");
					}
				}

				string colname = cols.GetDescriptionAt(i);
				string alias = cols.GetDefaultAt(i);
				sql.eW("[").eW(colname).eW("]");
				// An alias is emitted only when it differs from the column name, e.g. colname
				// "id", alias "key" gives "[id] AS [key]".
				if (!colname.Equals(alias))
				{
					sql.eW(" AS [").eW(alias).eW("]");
				}
			}

			return CacheQuery.h("SELECT " + sql.ToString() + " FROM [" + table + "]");
		}

		/// <summary>
		/// Creates a SQL query selecting all given columns from a dummy table.
		/// </summary>
		public static CacheQuery BuildDummySelect(DescriptorCollection cols)
		{
			// The DUMMY table gives a selectable statement for column sets that have no real table
			// behind them.
			CacheQuery result = BuildSelectQuery(cols, "DUMMY", false);
			return result;
		}

		public void OnTableVisit(TableReference2 a)
		{ }

		public void OnMetadataVisit(ISqlExpression a)
		{
			// The visited query is kept for ValidateColumn and CompleteColumn, so this visit has
			// to come before any column is validated; both dereference it.
			query = a;
		}

		public void ValidateColumn(NamedExpression a)
		{
			string tname = a == null ? null : a.TableNameText();

			// An unqualified column falls back to the builder's database name, which the
			// single-table constructor sets to the schema caption or "dummy".
			if (MetadataHelper.Hs(tname))
			{
				tname = dbName;
			}

			// The index is the column's position in the select list, or -1 when it is not found
			// there.
			int column_index = query.Qg().IndexOf(a);
			DescriptorCollection tableschema = null;

			// look for table (schema) table
			if (!MetadataHelper.Hs(tname))
			{
				// first, see if it's a table alias
				TableReference2 tabAlias = query.Qp(tname);
				if (tabAlias != null)
				{
					tname = tabAlias.GetDisplayName();
				}

				// add columns of table
				string ttname = tname.ToLower();
				if (schemaTables != null && schemaTables.ContainsKey(ttname))
				{
					tableschema = schemaTables.Get(ttname);
				}
			}

			if (a is CommandType)
			{
				if (tableschema == null)
				{
					throw ErrorFactory.w("MetadataSchemaMgr", "Unable to retrieve columns for table [{0}].", tname);
				}

				// A select with no joins binds columns against the single resolved schema; any
				// join, or a query that is not a SelectQuery, looks the table up again per column.
				if (query is SelectQuery && (((SelectQuery)query).GetJoins() == null || ((SelectQuery)query).GetJoins().r() < 1))
				{
					AddSingleTableColumn(column_index, a, tableschema);
				}
				else
				{
					AddJoinedTableColumn(column_index, a, schemaTables);
				}
			}
			else if (a is FunctionCall2)
			{
				AddFunctionColumn(column_index, a, tableschema);
			}
			else if (a is ColumnExpression)
			{
				AddConstantColumn(column_index, a);
			}
			else if (a is BinaryExpression)
			{
				AddOperationColumn(column_index, a);
			}
			else if (a is ExpressionReference)
			{
				// A subquery reference validates the inner query with this same visitor, which
				// replaces the stored query, then binds the outer column as a generic column with
				// size 2000.
				ExpressionWrapper2 sqlr = (ExpressionWrapper2)((ExpressionReference)a).Inner();
				if (sqlr != null)
				{
					try
					{
						sqlr.GetQuery().Accept(this);
					}
					catch (Exception gd)
					{
						throw new MetadataException("", ExceptionMapper.n(gd));
					}
				}

				a.SetBinding(new ColumnBinding(new ColumnInfo(a.Name(), a.Alias(), -1, 2000)));
			}

			// Every branch that cannot resolve the column leaves it unbound, and that turns into
			// the error below instead of a silent null.
			if (a.GetBinding() == null)
			{
				throw ErrorFactory.w("MetadataSchemaMgr", "Unrecognized column [{0}] in query for table [{1}].", a.Name(), tname);
			}

			CompleteColumn(a, tableschema);
		}

		public void OnProcedureVisit(Condition a)
		{}

		/// <summary>
		/// Common, final steps for column-based metadata.
		/// </summary>
		/// <param name="sc">Column of interest.</param>
		/// <param name="tableschema">Relevant table </param>
		private void CompleteColumn(NamedExpression sc, DescriptorCollection tableschema)
		{
			// There should be a column now, let's clean it and update final properties.
			ColumnBinding sco = sc.GetBinding();

			// Starts from the name held by the bound table info; an empty value is normalised to
			// "" so later comparisons never see null.
			sco.columnName = sco.GetTable().x();
			string tname = sc.Alias();

			if (MetadataHelper.Hs(sco.columnName))
			{
				sco.columnName = "";
			}

			if (MetadataHelper.Hs(tname))
			{
				tname = "";
			}

			// Override keys are matched against the lower-cased alias.
			tname = tname.ToLower();
			if (columnNameOverrides.GetCount() > 0 && columnNameOverrides.ContainsKey(tname))
			{
				sco.columnName = columnNameOverrides.Get(tname);
			}

			string orgname = sco.GetTable().k();
			if (MetadataHelper.Hs(orgname))
			{
				// Without a table name on the binding, the query's own source name stands in for
				// it.
				orgname = query.I();
			}

			// Internal names are applied only with a connection, a known source name and the
			// UseInternalColumnNames setting switched on.
			if (connection != null && !(MetadataHelper.Hs(orgname) || !ConnectorRegistry.Settings.E(SettingKey.UseInternalColumnNames)))	
			{
				// skip SYS_ tables: primarily for REST services
				if (!orgname.ToLower().StartsWith("sys_"))
				{
					// do not use set_fields if schema file is not defined for table
					if (tableschema != null && tableschema.ContainsKey(sco.columnName))
					{
						// Only a non-empty internal name from the schema replaces the current
						// column name.
						string schemaiName = tableschema.GetColumnNameByName(sco.columnName, "internalcolumnname");
						if (!MetadataHelper.Hs(schemaiName))
						{
							sco.columnName = schemaiName;
						}
					}
				}
			}

			if (metadataProvider != null)
			{
				// The provider is looked up by the lower-cased alias; a hit marks the column as a
				// key unless its definition reports nullable.
				sco.column = metadataProvider.GetTable(tname);

				if (sco.column != null)
				{
					sco.isKey = true;

					IInvoker aggrOp = sco.column.GetDefinition();
					if (aggrOp != null)
					{
						if (aggrOp.IsNullable())
						{
							sco.isKey = false;
						}
					}
				}
				else
				{
					sco.isKey = false;
				}

				// Visibility follows whether the provider returns a value for the alias.
				sco.defaultValue = metadataProvider.GetColumns(tname);
				if (sco.defaultValue != null)
				{
					sco.isVisible = true;
				}
				else
				{
					sco.isVisible = false;
				}

				if (sco.column != null)
				{
					// A column the provider knows takes its alias as its name, overriding
					// internal-name and override mapping above.
					sco.columnName = tname;
				}
			}

			// With UseAliasAsColumnName set, a renamed column outside the sys_ tables is named by
			// its alias; this runs last and so wins over every earlier choice.
			if (ConnectorRegistry.Settings.q(SettingKey.UseAliasAsColumnName, false) && query != null && !SchemaHelper.IsSystemTable(query.I()) && sc.IsRenamed())
			{
				sco.columnName = tname;
			}
		}

		/// <summary>
		/// Add column based on the schema of the single table of the query.
		/// </summary>
		/// <param name="colnum">The column number in the query.</param>
		/// <param name="reqcol">The column of interest.</param>
		/// <param name="tableschema">The table schema.</param>
		private void AddSingleTableColumn(int colnum, NamedExpression reqcol, DescriptorCollection tableschema)
		{
			string colname = reqcol.Name();
			string internalname = null;
			// The table reference's alias is carried into the binding so later steps can qualify
			// the column.
			TableReference2 ss = reqcol.TableName();

			if (ss != null)
			{
				internalname = ss.GetAlias();
			}

			if (tableschema != null && tableschema.ContainsKey(colname))
			{
				ColumnInfo di = tableschema.AddItem(colname);
				reqcol.SetBinding(new ColumnBinding(new ColumnInfo(colnum, di.k(), internalname,
					di.x(), reqcol.Alias(), di)));
			}
			else
			{
				// A column missing from the schema still gets a binding carrying only name and
				// alias, so ValidateColumn does not reject it.
				reqcol.SetBinding(new ColumnBinding(new ColumnInfo(colname, reqcol.Alias())));
			}
		}

		/// <summary>
		/// Add column based on schema.
		/// </summary>
		private void AddJoinedTableColumn(int colnum, NamedExpression reqcol, TypedHashtable<string, DescriptorCollection> schemaTables)
		{
			string tname = reqcol.TableNameText();
			if (MetadataHelper.Hs(tname))
			{
				tname = dbName;
			}

			// see if it's a table alias
			TableReference2 tabAlias = query.Qp(tname);
			if (tabAlias != null)
			{
				tname = tabAlias.GetDisplayName();
			}

			string lctname = tname.ToLower();

			// variables to support alias attributes
			string internalname = null;
			TableReference2 ss = reqcol.TableName();
			if (ss != null)
			{
				internalname = ss.GetAlias();
			}

			// A table absent from the map leaves the column unbound, and ValidateColumn then
			// throws "Unrecognized column".
			if (schemaTables.ContainsKey(lctname))
			{
				DescriptorCollection tableschema = schemaTables.Get(lctname);
				string colname = reqcol.Name();
				if (tableschema != null && tableschema.ContainsKey(colname))
				{
					ColumnInfo existingcol = tableschema.AddItem(colname);
					ColumnInfo newcol = null;

					// When query.C() holds, every attribute of the schema column is copied and the
					// seventeenth argument is forced to true; otherwise the shorter form keyed by
					// position is used.
					if (query != null && query.C())
					{
						newcol = new ColumnInfo(
							existingcol.w(),
							existingcol.U(),
							existingcol.l(),
							existingcol.h(),
							existingcol.k(),
							internalname,
							existingcol.x(),
							reqcol.Alias(),
							existingcol.o(),
							existingcol.D(),
							existingcol.f(),
							existingcol.E(),
							existingcol.C(),
							existingcol.B(),
							existingcol.T(),
							existingcol.y(),
							true,
							existingcol.Sw(),
							existingcol.SU(),
							existingcol.Sl(),
							existingcol.Sh(),
							existingcol.Sk(),
							existingcol.Sj()
						);
					}
					else
					{
						newcol = new ColumnInfo(colnum, existingcol.k(), internalname,
							existingcol.x(), reqcol.Alias(), existingcol);
					}

					reqcol.SetBinding(new ColumnBinding(newcol));
				}
				else
				{
					reqcol.SetBinding(new ColumnBinding(new ColumnInfo(colname, reqcol.Alias())));
				}
			}
		}

		/// <summary>
		/// Add column generated by a function.
		/// </summary>
		private void AddFunctionColumn(int colnum, NamedExpression reqcol, DescriptorCollection tableschema)
		{
			// A function column is bound only when the provider knows its alias; otherwise it
			// stays unbound and ValidateColumn throws.
			IEntityStore ti = (metadataProvider == null) ? null : metadataProvider.GetTable(reqcol.Alias());

			if (ti != null)
			{
				IInvoker aggrOp = ti.GetDefinition();
				// Size starts at the connection's default (2000 unless the "defaultcolumnsize"
				// setting says otherwise) and is replaced by the schema's size when the alias
				// matches a schema column.
				string columnSize = "" + GetDefaultColumnSize();

				ColumnInfo osc = null;
				ColumnOptions addlProps = new ColumnOptions();

				// set original variables
				if (tableschema != null && tableschema.HasMatch(null, reqcol.Alias()))
				{
					osc = tableschema.FindMatch(null, reqcol.Alias());
					columnSize = "" + osc.D();

					string icn = osc.T("InternalTableName");
					if (!MetadataHelper.Hs(icn))
					{
						addlProps.r("InternalTableName", icn);
					}
				}

				// Default scale for formula columns is 6 unless a cast states its own.
				string columnScale = "" + 6;
				bool isNullable = false;
				int sqlDataType = aggrOp.GetCode();

				if (aggrOp is CastFunction2)
				{
					FunctionCall2 oc_col = (FunctionCall2)reqcol;
					ExpressionList<SqlExpression> omap = oc_col.GetArguments();
					// Slot 0 is left empty; only the second to fourth cast arguments are
					// evaluated, and a missing argument leaves its slot null.
					object[] others = new object[omap.r()];
					try
					{
						if (omap.r() >= 2)
						{
							others[1] = omap.E(1).Evaluate().GetText(null);
						}

						if (omap.r() >= 3)
						{
							others[2] = omap.E(2).Evaluate().GetInt(-1);
						}

						if (omap.r() >= 4)
						{
							others[3] = omap.E(3).Evaluate().GetInt(-1);
						}

						// get sql data type
						sqlDataType = CastFunction2.GetTargetType(others);

						int oc_max_len = CastFunction2.GetPrecision(others);
						// -1 from the cast helpers means "not given", so the default size or scale
						// stays.
						if (oc_max_len > -1)
						{
							columnSize = "" + oc_max_len;
						}

						int oc_scale = CastFunction2.GetScale(others);
						if (oc_scale > -1)
						{
							columnScale = "" + oc_scale;
						}
					}
					catch (Exception xa)
					{
						throw new MetadataException("", ExceptionMapper.n(xa));
					}

					NamedExpression substitute_col = (NamedExpression)ti.GetCall().GetArguments().E(0);
					if (tableschema != null && tableschema.ContainsKey(substitute_col.Name()))
					{
						// Nullability of a cast follows the key flag of the column it wraps, when
						// that column is in the schema.
						isNullable = tableschema.IsKeyByName(substitute_col.Name());
					}
				}
				else 
				if (aggrOp is ElR)
				{
					ExpressionList<SqlExpression> ongs_col_details = ((FunctionCall2)reqcol).GetArguments();
					if (ongs_col_details != null 
						&& ongs_col_details.r() > 0 
						&& ongs_col_details.E(0) is BinaryOperands
						)
					{
						BinaryOperands litVal = (BinaryOperands)ongs_col_details.E(0);
						// A concatenation yields type 16 (string); any other operator is taken as
						// 8 (double).
						if (litVal.G() == Epj.Concatenate)
						{
							sqlDataType = 16;
						}
						else
						{
							sqlDataType = 8;
						}
					}
				}
				else 
				if (aggrOp is CaseFunction)
				{
					try
					{
						sqlDataType = CaseFunction.ResolveType((FunctionCall2)reqcol, schemaTables, tableschema);
					}
					catch (Exception)
					{
						// fall back to default
						sqlDataType = 16;
					}
				}
				else
				if (sqlDataType == -1 && (aggrOp is AggregateFunction || aggrOp is SqlFunction))
				{
					FunctionCall2 oc_col = (FunctionCall2)reqcol;
					ExpressionList<SqlExpression> omap = oc_col.GetArguments();
					if (omap.r() > 0)
					{
						SqlExpression ogl_op = omap.E(0);
						if (ogl_op is ColumnDefinition2)
						{
							DataValue bo = ((ColumnDefinition2)ogl_op).Evaluate();
							sqlDataType = bo.GetTypeCode();
						}
						else if (ogl_op is CommandType)
						{
							CommandType ocSubCol = (CommandType)ogl_op;
							if (tableschema != null && tableschema.ContainsKey(ocSubCol.Name()))
							{
								// The first argument's type comes from GetSizeByName on the
								// schema.
								sqlDataType = tableschema.GetSizeByName(ocSubCol.Name());
							}
						}
					}
				}

				string typeName;
				if (sqlDataType == -1)
				{
					// With no type found, the schema column's original type is used; failing that,
					// the placeholder name maps back to -1 in GetTypeCode.
					if (osc != null && osc.o() != -1)
					{
						// use original column metadata
						typeName = SchemaHelper.GetTypeName(osc.o());
					}
					else
					{
						typeName = "DATA_TYPE_NOT_SPECIFIED";
					}
				}
				else
				{
					typeName = SchemaHelper.GetTypeName(sqlDataType);
				}

				ColumnInfo dicol = SchemaHelper.CreateFormulaColumnDef(prefix, dbTable, dbName, reqcol.Name(), columnSize, -1, typeName, isNullable, true, null,
							"This column is automatically generated and maps to the " +
							"formula "
							+ aggrOp.GetName(),
							null, columnScale, false, null, false);

				string ttname = reqcol.Alias();
				// The column is rebuilt with its select-list position and alias, then with the
				// extra properties such as InternalTableName.
				dicol = new ColumnInfo(colnum, null, null, dicol.x(), ttname, dicol);
				dicol = new ColumnInfo(dicol, addlProps);
				reqcol.SetBinding(new ColumnBinding(dicol));
			}
		}

		/// <summary>
		/// Add column generated in SELECT, w/o FROM.
		/// </summary>
		private void AddConstantColumn(int colnum, NamedExpression reqcol)
		{
			DataValue bg = (metadataProvider == null) ? null : metadataProvider.GetColumns(reqcol.Alias());

			if (bg != null)
			{
				// relevant column
				string orgname = "string"; // default to string
				// A numeric constant is "int" when the integer parse succeeds, otherwise "double",
				// e.g. "3" gives int and "3.5" gives double.
				if (bg.GetDataType() == ParameterDirection2.Number)
				{
					try
					{
						IntParser.q(bg.GetText(null));
						orgname = "int";
					}
					catch (Exception)
					{
						orgname = "double";
					}
				}
				else if (bg.GetDataType() == ParameterDirection2.Boolean)
				{
					orgname = "bool";
				}

				ColumnInfo dicol = SchemaHelper.CreateConstantColumnDef(prefix, dbTable, dbName, reqcol.Alias(), -1, orgname, false, true,
								"This column ia automatically generated and maps to a constant.");

				// no need to modify tablename here since CONST columns can't be used in further operations anyhow
				reqcol.SetBinding(new ColumnBinding(dicol));
			}
		}

		/// <summary>
		/// Add column generated by an operation in SELECT.
		/// </summary>
		private void AddOperationColumn(int colnum, NamedExpression reqcol)
		{
			BinaryOperands ugl = (BinaryOperands)((BinaryExpression)reqcol).Inner();
			int sqlDataType;
			if (ugl.G() == Epj.Concatenate)
			{
				sqlDataType = 16;
			}
			else
			{
				sqlDataType = 8;
			}

			string orgname = SchemaHelper.GetTypeName(sqlDataType);

			// Unlike constant columns, operation columns are created with isNullable false.
			ColumnInfo dicol = SchemaHelper.CreateConstantColumnDef(prefix, dbTable, dbName, reqcol.Alias(), -1, orgname, false, false,
						    "This column ia automatically generated and maps to a operation column.");

			// no need to modify tablename here since operation columns can't be used in further operations anyhow
			reqcol.SetBinding(new ColumnBinding(dicol));
		}

		private int GetDefaultColumnSize()
		{
			string columnSizeOpt = connection.GetStringSetting("defaultcolumnsize");
			// A missing or empty setting means 2000; a value that is not an integer makes the
			// parse throw.
			if (null == columnSizeOpt || 0 == columnSizeOpt.Length)
			{
				columnSizeOpt = "2000";
			}

			int columnSizeDef = IntParser.q(columnSizeOpt);
			return columnSizeDef;
		}
	}
}
