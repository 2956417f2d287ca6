/*
 * Builds and reads the statements behind the catalog, schema, table, procedure and function lists,
 * all stored in one table that the ObjectType column splits apart. For each object type the
 * constructor builds three things: a DerivedTable select template, a ParameterNode template and a
 * SqlLiteralValue statement that fills in Version, Edition and a fixed ObjectType. The
 * Create*Query methods copy a DerivedTable template into a new builder, and some of them bind
 * filters as named parameters. The Create*Command methods start from the ParameterNode templates
 * and write string literals into the SQL. The Read* methods turn result rows into arrays, and
 * BuildTablesTable turns ColumnKey values back into a DataTable whose columns follow
 * ColumnDefinitions.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace DataProvider
{
	sealed class SchemaCollectionsProvider : SchemaProviderBase
	{
		/// <summary>
		/// Catalog select template. GetSession runs it as it is, with no extra filters.
		/// </summary>
		private readonly DerivedTable verlen;
		/// <summary>
		/// Select templates for schemas, tables, procedures and functions. Each is tied by
		/// BuildQuery to one ObjectType value and copied into a new DerivedTable by the matching
		/// Create*Query method.
		/// </summary>
		private readonly DerivedTable verlen_schemacolumns_default;
		private readonly DerivedTable verlen_tablecolumns_default;
		private readonly DerivedTable verlen_procedurecolumns_default;
		private readonly DerivedTable verlen_functioncolumns_default;
		/// <summary>
		/// Templates for the Create*Command methods. Every method except CreateCatalogsCommand
		/// copies the template's GX result and Gy predicate into a new ParameterNode.
		/// CreateCatalogsCommand uses its template directly.
		/// </summary>
		private readonly ParameterNode chmaxs_cataloglist;
		private readonly ParameterNode chmaxs_schemalist;
		private readonly ParameterNode chmaxs_tablelist;
		private readonly ParameterNode chmaxs_procedurelist;
		private readonly ParameterNode chmaxs_functionlist;
		/// <summary>
		/// Statements returned by GetCatalogsDefinition, GetSchemasDefinition, GetTablesDefinition,
		/// CreateColumnsCommand and GetFunctionsDefinition. Each call wraps them in a new
		/// ParsedStatement.
		/// </summary>
		private readonly SqlLiteralValue chmaxs_catalog;
		private readonly SqlLiteralValue chmaxs_schemacolumns;
		private readonly SqlLiteralValue chmaxs_table;
		private readonly SqlLiteralValue chmaxs_procedure;
		private readonly SqlLiteralValue chmaxs_function;
		#region Public Interface
		public SchemaCollectionsProvider(QualifiedName c)
		{
			// The 14 equals the number of ColumnDefinitions added below.
			Initialize(c, 14);
			// These labels are the names BuildTablesTable uses through r["..."]. Renaming one here
			// means changing it there too, or the row assignment will refer to a column that does
			// not exist.
			this.ColumnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", "10"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Name", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Type", "VARCHAR", "50"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Properties", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Remark", "TEXT", "5000"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("IsHidden", "BIT", "5"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Description", "TEXT", "5000"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "TEXT", "10000"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("ObjectType", "VARCHAR", "50"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));

			// The select list puts CreateTime at position 0, Name at 1 and ExtraInfo at 2, which
			// are the positions ReadCatalogs reads. ObjectType is paired with CATALOG.
			this.verlen = this.BuildQuery(new string[] { "CreateTime", "Name", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new string[] { "CATALOG" }, new string[] { "Index" });
			this.chmaxs_cataloglist = BuildSimpleQuery(new string[] { "ObjectType" }, new string[] { "CATALOG" });
			// Placeholders are numbered only over the columns that take one. ObjectType is the
			// literal CATALOG, so CreateTime gets @p3, not @p4.
			this.chmaxs_catalog = BuildParameterQuery(new string[] { "Index", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), "CATALOG", new ValueExpression("@p3"), DatabaseVersion, DatabaseEdition });

			// Positions are CreateTime 0, CatalogName 1, Name 2 and ExtraInfo 3, matching what
			// ReadSchemas reads.
			this.verlen_schemacolumns_default = this.BuildQuery(new string[] { "CreateTime", "CatalogName", "Name", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new string[] { "SCHEMA" }, new string[] { "Index" });
			this.chmaxs_schemalist = BuildSimpleQuery(new string[] { "ObjectType" }, new string[] { "SCHEMA" });
			this.chmaxs_schemacolumns = BuildParameterQuery(new string[] { "Index", "CatalogName", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"), "SCHEMA", new ValueExpression("@p4"), DatabaseVersion, DatabaseEdition });

			// Positions 0 to 8 run from CreateTime to ExtraInfo, which ReadTables reads in that
			// order. ObjectType, at position 9, is selected but not read.
			this.verlen_tablecolumns_default = this.BuildQuery(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new object[] { "TABLE" }, new string[] { "Index" });
			this.chmaxs_tablelist = BuildSimpleQuery(new string[] { "ObjectType" }, new object[] { "TABLE" });

			// Thirteen columns take thirteen values. Index through ExtraInfo get @p0 to @p8,
			// ObjectType gets TABLE, CreateTime gets @p9, and Version and Edition come from the
			// database properties.
			this.chmaxs_table = BuildParameterQuery(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"), new ValueExpression("@p4"), new ValueExpression("@p5"), new ValueExpression("@p6"), new ValueExpression("@p7"), new ValueExpression("@p8"), "TABLE", new ValueExpression("@p9"), DatabaseVersion, DatabaseEdition });

			// The procedure and function templates list the same seven columns, so ReadProcedures
			// and ReadFunctions use the same positions, 0 to 6.
			this.verlen_procedurecolumns_default = this.BuildQuery(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo" }, new string[] { "ObjectType" }, new object[] { "PROCEDURE" }, new string[] { "Index" });
			this.chmaxs_procedurelist = BuildSimpleQuery(new string[] { "ObjectType" }, new object[] { "PROCEDURE" });
			// Same numbering rule as the catalog statement. The literal PROCEDURE sits between @p6
			// for ExtraInfo and @p7 for CreateTime.
			this.chmaxs_procedure = BuildParameterQuery(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"), new ValueExpression("@p4"), new ValueExpression("@p5"), new ValueExpression("@p6"), "PROCEDURE", new ValueExpression("@p7"), DatabaseVersion, DatabaseEdition });

			this.verlen_functioncolumns_default = this.BuildQuery(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo" }, new string[] { "ObjectType" }, new object[] { "FUNCTION" }, new string[] { "Index" });
			this.chmaxs_functionlist = BuildSimpleQuery(new string[] { "ObjectType" }, new object[] { "FUNCTION" });
			this.chmaxs_function = BuildParameterQuery(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"), new ValueExpression("@p4"), new ValueExpression("@p5"), new ValueExpression("@p6"), "FUNCTION", new ValueExpression("@p7"), DatabaseVersion, DatabaseEdition });
		}

        public CommandExecutor GetSession()
        {
            // No filters are added, so an empty TypedValueList(0) is enough.
            CommandExecutor DT = new CommandExecutor(new ParsedStatement(verlen), new TypedValueList(0));
            
            return DT;
        }

        public CommandExecutor CreateSchemasQuery(string CatalogName)
        {
            DerivedTable dBuilder = new DerivedTable(null);
            // A new DerivedTable is filled from the template, so filters added in this call do not
            // stay on verlen_schemacolumns_default.
            dBuilder.yu(verlen_schemacolumns_default.GX());
            dBuilder.ac(verlen_schemacolumns_default.Ga());

            TypedValueList dParams = new TypedValueList();
            RecordList2<Predicate> filters = new RecordList2<Predicate>();

            // Here the template predicate is added only when Gy returns non-null. The other
            // Create*Query methods add it without checking.
            if (verlen_schemacolumns_default.Gy() != null)
            {
                filters.Add(verlen_schemacolumns_default.Gy());
            }

            if (CatalogName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.IS, new ValueExpression("@CatalogName")));
                dParams.Add(new TypedValue("CatalogName", CatalogName));
            }

            // af is always called, even when the filter list holds only the template predicate.
            dBuilder.af(SqlTypeMapper.JoinAll(filters, CompareOperator.And));
            dBuilder.yD(verlen_schemacolumns_default.tu());

            CommandExecutor DT = new CommandExecutor(new ParsedStatement(dBuilder), ResolveParameters(dBuilder, dParams));

            return DT;
        }

        public CommandExecutor CreateTablesQuery(string CatalogName, string SchemaName, string TableName, string[] TableTypes)
        {
            DerivedTable dBuilder = new DerivedTable(null);
            dBuilder.yu(verlen_tablecolumns_default.GX());
            dBuilder.ac(verlen_tablecolumns_default.Ga());

            TypedValueList dParams = new TypedValueList();
            RecordList2<Predicate> filters = new RecordList2<Predicate>();

            // The ObjectType predicate from the template goes first. Caller filters are then
            // joined to it with And.
            filters.Add(verlen_tablecolumns_default.Gy());

            if (CatalogName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.IS, new ValueExpression("@CatalogName")));
                dParams.Add(new TypedValue("CatalogName", CatalogName));
            }

            if (SchemaName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("SchemaName"), ComparisonKind.IS, new ValueExpression("@SchemaName")));
                dParams.Add(new TypedValue("SchemaName", SchemaName));
            }

            if (TableName != null)
            {
                // The TableName argument matches the Name column and is bound as @Name.
                filters.Add(new ComparePredicate(new ColumnExpression("Name"), ComparisonKind.IS, new ValueExpression("@Name")));
                dParams.Add(new TypedValue("Name", TableName));
            }

            // A null or empty TableTypes adds no type filter. One type gives Type IS @Type.
            // Several give Type In (@Type0, @Type1, ...). For {"TABLE","VIEW"} that means Type In
            // (@Type0, @Type1) with Type0 bound to TABLE and Type1 bound to VIEW.
            if (TableTypes != null && TableTypes.Length > 0)
            {
                if (TableTypes.Length == 1)
                {
                    filters.Add(new ComparePredicate(new ColumnExpression("Type"), ComparisonKind.IS, new ValueExpression("@Type")));
                    dParams.Add(new TypedValue("Type", TableTypes[0]));
                }
                else
                {
                    Expression[] tmp_paramexpression = new Expression[TableTypes.Length];
                    for (int i = 0; i < TableTypes.Length; i++)
                    {
                        // The loop index makes each parameter name unique within the statement, so
                        // two types never share a placeholder.
                        tmp_paramexpression[i] = new ValueExpression("@Type" + i);
                        dParams.Add(new TypedValue("Type" + i, TableTypes[i]));
                    }
                    filters.Add(new ComparePredicate(new ColumnExpression("Type"), ComparisonKind.In, new ExpressionGroup(tmp_paramexpression)));
                }
            }

            dBuilder.af(SqlTypeMapper.JoinAll(filters, CompareOperator.And));
            dBuilder.yD(verlen_tablecolumns_default.tu());

            CommandExecutor DT = new CommandExecutor(new ParsedStatement(dBuilder), ResolveParameters(dBuilder, dParams));

            return DT;
        }

        public CommandExecutor CreateProceduresQuery(string CatalogName, string SchemaName, string TableName)
        {
            DerivedTable dBuilder = new DerivedTable(null);
            dBuilder.yu(verlen_procedurecolumns_default.GX());
            dBuilder.ac(verlen_procedurecolumns_default.Ga());

            RecordList2<Predicate> filters = new RecordList2<Predicate>();

            // Unlike the table and schema queries, this one writes the filter values into the SQL
            // as string literals. That is why TypedValueList(0) is passed and ResolveParameters is
            // not called.
            filters.Add(verlen_procedurecolumns_default.Gy());

            if (CatalogName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, CatalogName)));
            }

            if (SchemaName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("SchemaName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, SchemaName)));
            }
            if (TableName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("Name"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, TableName)));
            }

            dBuilder.af(SqlTypeMapper.JoinAll(filters, CompareOperator.And));
            dBuilder.yD(verlen_procedurecolumns_default.tu());

            CommandExecutor DT = new CommandExecutor(new ParsedStatement(dBuilder), new TypedValueList(0));

            return DT;
        }

        public CommandExecutor CreateFunctionsQuery(string CatalogName, string SchemaName, string TableName)
        {
            // Mirrors CreateProceduresQuery, but uses the function template, so only rows with the
            // FUNCTION ObjectType are matched.
            DerivedTable dBuilder = new DerivedTable(null);
            dBuilder.yu(verlen_functioncolumns_default.GX());
            dBuilder.ac(verlen_functioncolumns_default.Ga());

            RecordList2<Predicate> filters = new RecordList2<Predicate>();

            filters.Add(verlen_functioncolumns_default.Gy());

            if (CatalogName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, CatalogName)));
            }

            if (SchemaName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("SchemaName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, SchemaName)));
            }

            if (TableName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("Name"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, TableName)));
            }

            dBuilder.af(SqlTypeMapper.JoinAll(filters, CompareOperator.And));
            dBuilder.yD(verlen_functioncolumns_default.tu());

            CommandExecutor DT = new CommandExecutor(new ParsedStatement(dBuilder), new TypedValueList(0));

            return DT;
        }

        public CommandExecutor CreateCatalogsCommand()
        {
            // The catalog template is used unchanged and gets no caller filters, so every row of
            // its ObjectType is returned.
            CommandExecutor DT = new CommandExecutor(new ParsedStatement(chmaxs_cataloglist), new TypedValueList());

            return DT;
        }

        public CommandExecutor CreateSchemasCommand(string catalog)
        {
            ParameterNode mQuery = new ParameterNode(null);
            mQuery.yu(chmaxs_schemalist.GX());

            RecordList2<Predicate> filters = new RecordList2<Predicate>();

            // The template predicate comes first. A non-null catalog adds one CatalogName literal
            // filter to it.
            filters.Add(chmaxs_schemalist.Gy());

            if (catalog != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, catalog)));
            }

            mQuery.af(SqlTypeMapper.JoinAll(filters, CompareOperator.And));

            CommandExecutor DT = new CommandExecutor(new ParsedStatement(mQuery), new TypedValueList());

            return DT;
        }

        public CommandExecutor CreateTablesCommand(string CatalogName, string SchemaName, string TableName, string[] TableTypes)
        {
            ParameterNode mQuery = new ParameterNode(null);
            mQuery.yu(chmaxs_tablelist.GX());

            RecordList2<Predicate> filters = new RecordList2<Predicate>();

            filters.Add(chmaxs_tablelist.Gy());

            // Type filters are added before the name filters here, so the And chain is ordered
            // differently from CreateTablesQuery. A single type becomes an IS literal and several
            // become an In list of string literals. For {"TABLE","VIEW"} that gives Type In
            // ('TABLE','VIEW') in the SQL.
            if (TableTypes != null && TableTypes.Length > 0)
            {
                if (TableTypes.Length == 1)
                {
                    filters.Add(new ComparePredicate(new ColumnExpression("Type"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, TableTypes[0])));
                }
                else
                {
                    Expression[] tmp_paramexpression = new Expression[TableTypes.Length];
                    for (int i = 0; i < TableTypes.Length; i++)
                    {
                        tmp_paramexpression[i] = new ValueExpression(LiteralKind.String, TableTypes[i]);
                    }
                    ExpressionGroup tmp_paramexpressionlist = new ExpressionGroup(tmp_paramexpression);
                    filters.Add(new ComparePredicate(new ColumnExpression("Type"), ComparisonKind.In, tmp_paramexpressionlist));
                }
            }

            if (CatalogName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, CatalogName)));
            }

            if (SchemaName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("SchemaName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, SchemaName)));
            }

            if (TableName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("Name"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, TableName)));
            }

            mQuery.af(SqlTypeMapper.JoinAll(filters, CompareOperator.And));

            CommandExecutor DT = new CommandExecutor(new ParsedStatement(mQuery), new TypedValueList());

            return DT;
        }

        public CommandExecutor CreateProceduresCommand(string CatalogName, string SchemaName, string ProcedureName)
        {
            ParameterNode mQuery = new ParameterNode(null);
            mQuery.yu(chmaxs_procedurelist.GX());

            RecordList2<Predicate> filters = new RecordList2<Predicate>();

            // The ProcedureName argument filters the Name column. Null arguments add nothing, and
            // the values are written into the SQL as string literals.
            filters.Add(chmaxs_procedurelist.Gy());

            if (CatalogName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, CatalogName)));
            }

            if (SchemaName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("SchemaName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, SchemaName)));
            }

            if (ProcedureName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("Name"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, ProcedureName)));
            }


            mQuery.af(SqlTypeMapper.JoinAll(filters, CompareOperator.And));

            CommandExecutor DT = new CommandExecutor(new ParsedStatement(mQuery), new TypedValueList());

            return DT;
        }


        public CommandExecutor CreateFunctionsCommand(string CatalogName, string SchemaName, string FunctionName)
        {
            ParameterNode mQuery = new ParameterNode(null);
            mQuery.yu(this.chmaxs_functionlist.GX());

            RecordList2<Predicate> filters = new RecordList2<Predicate>();

            // Same pattern as CreateProceduresCommand, but based on the function list template.
            filters.Add(this.chmaxs_functionlist.Gy());

            if (CatalogName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, CatalogName)));
            }

            if (SchemaName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("SchemaName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, SchemaName)));
            }

            if (FunctionName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("Name"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, FunctionName)));
            }


            mQuery.af(SqlTypeMapper.JoinAll(filters, CompareOperator.And));

            CommandExecutor DT = new CommandExecutor(new ParsedStatement(mQuery), new TypedValueList());

            return DT;
        }

		#endregion
        public ParsedStatement GetCatalogsDefinition()
        {
            // Each Get*Definition call wraps the shared statement built in the constructor in a
            // new ParsedStatement.
            ParsedStatement s = new ParsedStatement(chmaxs_catalog);
			
            return s;
        }

        public ParsedStatement GetSchemasDefinition()
        {
            ParsedStatement s = new ParsedStatement(this.chmaxs_schemacolumns);
            
            return s;
        }

		public ParsedStatement GetTablesDefinition()
        {
            ParsedStatement s = new ParsedStatement(this.chmaxs_table);
            
            return s;
        }

        public ParsedStatement CreateColumnsCommand()
        {
            // Returns the procedure statement built in the constructor with the literal PROCEDURE.
            ParsedStatement s = new ParsedStatement(chmaxs_procedure);
            
            return s;
        }

        public ParsedStatement GetFunctionsDefinition()
        {
            ParsedStatement s = new ParsedStatement(chmaxs_function);

            return s;
        }


		/// <summary>
		/// Extract the CATALOGLIST resulted from the result set.
		/// </summary>
		/// <param name="dataReader">Results</param>
		/// <returns></returns>
        public ProviderEntry[] ReadCatalogs(ResultSet dataReader)
        {
            RecordList2<ProviderEntry> lst = new RecordList2<ProviderEntry>();
            SqlTextHelper dBuilder = new SqlTextHelper();
            // _start is true only on the first row, so CheckCacheExpiry sees only that row's
            // position 0. An empty result set skips it and returns an empty array.
            for (bool _start = true; dataReader.Ri(); _start = false)
            {
                if (_start)
                {
                    CheckCacheExpiry(dataReader.eP(0, 6));
                }

                // Positions 1 and 2 are Name and ExtraInfo in the catalog select list. The Name
                // value is stored as CatalogName.
                string CatalogName = (string)dataReader.eP(1, 16);
                string ExtraInfo = (string)dataReader.eP(2, 16);

                // The ExtraInfo text goes through Tokenize, and the result is stored on the entry
                // in place of the raw string.
                var extraInfo = dBuilder.Tokenize(ExtraInfo);
                lst.Add(new ProviderEntry(CatalogName, extraInfo));
            }

            ProviderEntry[] res = lst.ToArray();
            return res;
        }
        /// <summary>
        /// Extract the SCHEMALIST resulted from the result set.
        /// </summary>
        /// <param name="dataReader">Results</param>
        /// <returns></returns>
        public FieldGroup[] ReadSchemas(ResultSet dataReader)
        {
            RecordList2<FieldGroup> lst = new RecordList2<FieldGroup>();
            SqlTextHelper dBuilder = new SqlTextHelper();
            for (bool _start = true; dataReader.Ri(); _start = false)
            {
                if (_start)
                {
                    CheckCacheExpiry(dataReader.eP(0, 6));
                }

                // Positions 1 to 3 follow the schema select list: CatalogName, Name and ExtraInfo.
                // The Name value becomes SchemaName.
                string CatalogName = (string)dataReader.eP(1, 16);
                string SchemaName = (string)dataReader.eP(2, 16);
                string ExtraInfo = (string)dataReader.eP(3, 16);

                var extraInfo = dBuilder.Tokenize(ExtraInfo);
                lst.Add(new FieldGroup(CatalogName, SchemaName, extraInfo));
            }

            FieldGroup[] res = lst.ToArray();
            return res;
        }

        /// <summary>
        /// Extract the TABLELIST resulted from the result set.
        /// </summary>
        /// <param name="dataReader">Results</param>
        /// <returns></returns>
        public ColumnKey[] ReadTables(ResultSet dataReader)
        {
            RecordList2<ColumnKey> lst = new RecordList2<ColumnKey>();
            SqlTextHelper dBuilder = new SqlTextHelper();
            for (bool _start = true; dataReader.Ri(); _start = false)
            {
                if (_start)
                {
                    // Position 0 is CreateTime in the table select list, and only the first row's
                    // value is checked.
                    CheckCacheExpiry(dataReader.eP(0, 6));
                }

                string CatalogName = (string)dataReader.eP(1, 16);
                string SchemaName = (string)dataReader.eP(2, 16);
                string Name = (string)dataReader.eP(3, 16);
                string Type = (string)dataReader.eP(4, 16);
                string Properties = (string)dataReader.eP(5, 16);
                string Remark = (string)dataReader.eP(6, 16);
                // IsHidden is the only column here that is cast to bool. The other columns are
                // cast to string.
                bool IsHidden = (bool)dataReader.eP(7, 3);
                string ExtraInfo = (string)dataReader.eP(8, 16);

                var extraInfo = dBuilder.Tokenize(ExtraInfo);
                // The ColumnKey constructor takes the values in select-list order, and
                // BuildTablesTable reads them back through GetCatalog, GetSchema, GetTable,
                // GetColumn, GetAlias, GetCollation and IsUnique.
                lst.Add(new ColumnKey(CatalogName, SchemaName, Name, Type, Properties, Remark, IsHidden, extraInfo));
            }

            ColumnKey[] res = lst.ToArray();
            return res;
        }


        /// <summary>
        /// Extract the Procedure resulted from the result set.
        /// </summary>
        /// <param name="dataReader">Results</param>
        /// <returns></returns>
        public SchemaEntry[] ReadProcedures(ResultSet dataReader)
        {
            RecordList2<SchemaEntry> lst = new RecordList2<SchemaEntry>();
            SqlTextHelper dBuilder = new SqlTextHelper();
            for (bool _start = true; dataReader.Ri(); _start = false)
            {
                if (_start)
                {
                    CheckCacheExpiry(dataReader.eP(0, 6));
                }

                // Positions 1 to 6 follow the procedure select list: CatalogName, SchemaName,
                // Name, Type, Description and ExtraInfo.
                string CatalogName = (string)dataReader.eP(1, 16);
                string SchemaName = (string)dataReader.eP(2, 16);
                string Name = (string)dataReader.eP(3, 16);
                string Type = (string)dataReader.eP(4, 16);
                string Description = (string)dataReader.eP(5, 16);
                string ExtraInfo = (string)dataReader.eP(6, 16);

                var extraInfo = dBuilder.Tokenize(ExtraInfo);
                lst.Add(new SchemaEntry(CatalogName, SchemaName, Name, Type, Description, extraInfo));
            }

            SchemaEntry[] res = lst.ToArray();
            return res;
        }

       
		
        /// <summary>
        /// Extract the Function resulted from the result set.
        /// </summary>
        /// <param name="dataReader">Results</param>
        /// <returns></returns>
        public SchemaEntry[] ReadFunctions(ResultSet dataReader)
        {
            RecordList2<SchemaEntry> lst = new RecordList2<SchemaEntry>();
            SqlTextHelper dBuilder = new SqlTextHelper();
            for (bool _start = true; dataReader.Ri(); _start = false)
            {
                if (_start)
                {
                    CheckCacheExpiry(dataReader.eP(0, 6));
                }

                // Same positions as ReadProcedures, because the function template selects the same
                // columns in the same order.
                string CatalogName = (string)dataReader.eP(1, 16);
                string SchemaName = (string)dataReader.eP(2, 16);
                string Name = (string)dataReader.eP(3, 16);
                string Type = (string)dataReader.eP(4, 16);
                string Description = (string)dataReader.eP(5, 16);
                string ExtraInfo = (string)dataReader.eP(6, 16);

                var extraInfo = dBuilder.Tokenize(ExtraInfo);
                lst.Add(new SchemaEntry(CatalogName, SchemaName, Name, Type, Description, extraInfo));
            }

            SchemaEntry[] res = lst.ToArray();
            return res;
        }

        /// <summary>
        /// Create DataTable from TableList
        /// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public DataTable BuildTablesTable(ColumnKey[] v)
        {
            DataTable dt = new DataTable();
            // There is one DataColumn per ColumnDefinition, in declaration order. Each column's
            // label and SqlType come from the definition, and the type goes through
            // DataTypeNames.K and then ReaderDefaults.p to give the DataColumn type.
            for (int i = 0; i < ColumnDefinitions.Count; i++)
            {
                ColumnSpec3 column = ColumnDefinitions[i];
                int type = DataTypeNames.K(column.SqlType);
                dt.Columns.Add(new DataColumn(column.Label, ReaderDefaults.p(type)));
            }

            SqlTextHelper dBuilder = new SqlTextHelper();

            // An empty array gives a table with all columns and no rows. A null array throws at
            // v.Length.
            for (int i = 0; i < v.Length; i++)
            {
                ColumnKey tbl = v[i];
                DataRow r = dt.NewRow();
                // Index is 1-based and follows array order, so v[0] gets 1 and v[2] gets 3.
                r["Index"] = i + 1;
                r["CatalogName"] = tbl.GetCatalog();
                r["SchemaName"] = tbl.GetSchema();
                r["Name"] = tbl.GetTable();
                // The getter names differ from the column names. Type comes from GetColumn,
                // Properties from GetAlias, Remark from GetCollation and IsHidden from IsUnique,
                // which matches the order the ColumnKey constructor received them in ReadTables.
                r["Type"] = tbl.GetColumn();
                r["Properties"] = tbl.GetAlias();
                r["Remark"] = tbl.GetCollation();
                r["IsHidden"] = tbl.IsUnique();
                // ExtraInfo holds the whole ColumnKey turned into JSON text by ToJsonText, not
                // just its tokenized extra info. No value is given for the Description column, so
                // it keeps the DataRow default.
                r["ExtraInfo"] = dBuilder.ToJsonText(tbl);
                r["ObjectType"] ="TABLE";
                // DateTime.Now is read once per row, so rows added in one call can carry slightly
                // different times.
                r["CreateTime"] = DateTime.Now;
                r["Version"] = DatabaseVersion;
                r["Edition"] = DatabaseEdition;
                dt.Rows.Add(r);
            }

            return dt;
        }
    }
}
