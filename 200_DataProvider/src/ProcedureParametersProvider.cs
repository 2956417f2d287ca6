/*
 * Builds the SQL statements that read, filter and write the procedure-parameter schema rows, and
 * turns the rows that come back into ColumnInfo2 objects. The constructor declares twenty columns
 * and builds three templates once: a filtered select, an unfiltered select and a parameterized
 * statement. The per-call methods build a new statement from these templates instead of changing
 * them. CreateParametersQuery passes the caller's filters as named parameters.
 * CreateParametersCommand writes them into the SQL as string literals. ReadParameters reads a
 * result set one row at a time, and calls CheckCacheExpiry only for the first row.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;

namespace DataProvider
{
	sealed class ProcedureParametersProvider : SchemaProviderBase
	{
		/// <summary>
		/// Select template set up in the constructor. CreateParametersQuery builds a new
		/// DerivedTable from its GX, Ga and tu results on each call, so this field is only read
		/// after construction.
		/// </summary>
		private DerivedTable verlen_procedureparameters;
		/// <summary>
		/// Template built by BuildSimpleQuery with no fixed filter column. CreateParametersCommand
		/// takes its GX result and its Gy predicate.
		/// </summary>
		private ParameterNode chmaxs_allprocedureparameters;
		/// <summary>
		/// Statement with one value per declared column. GetSession wraps it in a ParsedStatement.
		/// </summary>
		private SqlLiteralValue chmaxs_procedureparameters;
		#region Public Interface
		public ProcedureParametersProvider(QualifiedName c)
		{
			// The 20 equals the number of ColumnDefinitions added below.
			Initialize(c, 20);
			this.ColumnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", null));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Ordinal", "INTEGER", null));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Id", "VARCHAR", "2000"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("ProcedureName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("ParameterName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("ParamType", "INTEGER", null));
			this.ColumnDefinitions.Add(CreateColumnDefinition("DataType", "INTEGER", null));
			this.ColumnDefinitions.Add(CreateColumnDefinition("ColumnSize", "INTEGER", null));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Precision", "INTEGER", null));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Scale", "INTEGER", null));
			this.ColumnDefinitions.Add(CreateColumnDefinition("IsNullable", "BIT", null));
			this.ColumnDefinitions.Add(CreateColumnDefinition("IsRequired", "BIT", null));
			this.ColumnDefinitions.Add(CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Description", "TEXT", "5000"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "TEXT", "10000"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
			this.ColumnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));

			// The select list leaves out Index, Version and Edition, and the last array names
			// Index. CreateTime is the 17th name, so it sits at position 16, which is the position
			// ReadParameters passes to CheckCacheExpiry.
			this.verlen_procedureparameters = this.BuildQuery(new string[] { "Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", 
"ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", 
"CreateTime" }, null, null, new string[] { "Index" });

			this.chmaxs_allprocedureparameters = BuildSimpleQuery(null, null);
			// The column names and values must stay the same length and in the same order. The 18
			// placeholders @p0 to @p17 map onto Index through CreateTime, so Index gets @p0 and
			// CreateTime gets @p17. Version and Edition take DatabaseVersion and DatabaseEdition
			// instead of placeholders.
			this.chmaxs_procedureparameters = BuildParameterQuery(new string[] { "Index", "Ordinal", "Id","CatalogName","SchemaName","ProcedureName",
"ParameterName","ParamType","DataType","ColumnSize","Precision","Scale","IsNullable","IsRequired","DataTypeName","Description","ExtraInfo","CreateTime",
"Version","Edition"
}, 
new object[] { new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"), new ValueExpression("@p4"), new ValueExpression("@p5"), new ValueExpression("@p6"), new ValueExpression("@p7"), 
new ValueExpression("@p8"), new ValueExpression("@p9"), new ValueExpression("@p10"), new ValueExpression("@p11"), new ValueExpression("@p12"), new ValueExpression("@p13"), new ValueExpression("@p14"), new ValueExpression("@p15"), 
new ValueExpression("@p16"), new ValueExpression("@p17"), DatabaseVersion, DatabaseEdition });

		}
		

        public CommandExecutor CreateParametersQuery(string CatalogName, string SchemaName, string TableName)
        {
            DerivedTable dBuilder = new DerivedTable(null);
            dBuilder.yu(verlen_procedureparameters.GX());
            dBuilder.ac(verlen_procedureparameters.Ga());

            // Each name here matches an @ placeholder in the filters below, but without the @. For
            // example, CatalogName supplies @CatalogName.
            TypedValueList dParams = new TypedValueList();
            RecordList2<Predicate> filters = new RecordList2<Predicate>();

            // A null argument adds no filter. An empty string is not null, so it still adds a
            // filter.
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
                // The TableName argument filters the ProcedureName column.
                filters.Add(new ComparePredicate(new ColumnExpression("ProcedureName"), ComparisonKind.IS, new ValueExpression("@ProcedureName")));
                dParams.Add(new TypedValue("ProcedureName", TableName));
            }

            // When all three arguments are null, af is never called, so no predicate is joined and
            // the statement keeps only what was copied from the template.
            if (filters.Length() > 0)
            {
                dBuilder.af(SqlTypeMapper.JoinAll(filters, CompareOperator.And));
            }
            dBuilder.yD(verlen_procedureparameters.tu());

            // ResolveParameters receives both the finished builder and the collected values, so
            // the values are bound to this statement only.
            CommandExecutor DT = new CommandExecutor(new ParsedStatement(dBuilder), ResolveParameters(dBuilder, dParams));

            return DT;
        }


        public CommandExecutor CreateParametersCommand(string CatalogName, string SchemaName, string TableName)
        {
            ParameterNode mQuery = new ParameterNode(null);
            mQuery.yu(chmaxs_allprocedureparameters.GX());

            RecordList2<Predicate> filters = new RecordList2<Predicate>();

            // The template's Gy predicate is always added first. JoinAll therefore gets at least
            // one entry even when every argument is null.
            filters.Add(chmaxs_allprocedureparameters.Gy());

            if (CatalogName != null)
            {
                // The values go into the SQL text as string literals, which is why the executor
                // below gets an empty TypedValueList.
                filters.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, CatalogName)));
            }

            if (SchemaName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("SchemaName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, SchemaName)));
            }

            if (TableName != null)
            {
                filters.Add(new ComparePredicate(new ColumnExpression("ProcedureName"), ComparisonKind.IS, new ValueExpression(LiteralKind.String, TableName)));
            }

            mQuery.af(SqlTypeMapper.JoinAll(filters, CompareOperator.And));

            CommandExecutor DT = new CommandExecutor(new ParsedStatement(mQuery), new TypedValueList());

            return DT;
        }
		#endregion

        public ParsedStatement GetSession()
        {
            // Each call returns a new ParsedStatement, but all of them wrap the same shared
            // chmaxs_procedureparameters field.
            ParsedStatement s = new ParsedStatement(chmaxs_procedureparameters);

            return s;
        }


        /// <summary>
        /// Extract the procedure parameters resulted from the result set.
        /// </summary>
        /// <param name="dataReader">Results</param>
        /// <returns></returns>
        public ColumnInfo2[] ReadParameters(ResultSet dataReader)
        {
            ParameterCollection lst = new ParameterCollection();
            SqlTextHelper emptyColumnList = new SqlTextHelper();
            // _start is true only on the first pass. The loop stops when Ri returns false, so an
            // empty result set never calls CheckCacheExpiry and returns an empty array.
            for (bool _start = true; dataReader.Ri(); _start = false)
            {
                if (_start)
                {
                    CheckCacheExpiry(dataReader.eP(16, 6));
                }


                // Each read passes a column position and a second value. The values read here are
                // handed to the ColumnInfo2 constructor in the order Required and then Nullable.
                int Ordinal = ReadInt(dataReader, 0, 0);
                string CatalogName = ReadString(dataReader, 1, null);
                string SchemaName = ReadString(dataReader, 2, null);
                string TableName = ReadString(dataReader, 3, null);
                string ParameterName = ReadString(dataReader, 4, null);
                string description = ReadString(dataReader, 5, null);
                int ParamType = ReadInt(dataReader, 6, 0);
                int DataType = ReadInt(dataReader, 7, 16);
                int ColumnSize = ReadInt(dataReader, 8, 255);
                int Precision = ReadInt(dataReader, 9, 255);
                int Scale = ReadInt(dataReader, 10, 0);
                bool Required = ReadBool(dataReader, 11, true);
                bool Nullable = ReadBool(dataReader, 12, false);
                string DataTypeName = ReadString(dataReader, 13, null);
                string ExtraInfo = ReadString(dataReader, 14, null);
                string ExtraInfo2 = ReadString(dataReader, 15, null);

                // Only the value at position 15 goes through Tokenize. The value at position 14 is
                // passed on as the raw string ExtraInfo.
                var extraInfo = emptyColumnList.Tokenize(ExtraInfo2);
                lst.r(new ColumnInfo2(Ordinal, CatalogName, SchemaName, TableName, ParameterName, description, ParamType, DataType, ColumnSize, Precision, Scale, Required, Nullable, DataTypeName, ExtraInfo, extraInfo));
            }

            ColumnInfo2[] array = lst.ToArray();
            return array;
        }
        
	}
}
