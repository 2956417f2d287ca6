/*
 * Supplies SQL Server metadata and SQL text over an ODBC-style connection. GetColumns builds a
 * catalog query, choosing legacy system tables for major version 8 or lower and catalog views
 * above that. It runs the query, and ReadColumns turns each row into column metadata through
 * CreateColumn and the type codes from GetDataType. GetRenameCommand turns rename alterations into
 * sp_rename calls and writes other nodes through the bracket-quoting dialect. BuildQuery then
 * rewrites any SELECT that has both a limit and an offset into a ROW_NUMBER() window query. The
 * shared queryTemplate is copied before quoting flags are changed, so other callers keep its
 * settings.
 */
using System;
using System.Data;

namespace QueryEngine
{
	internal class SqlServerProvider : DialectBase
  {
    public SqlServerProvider(IResultSource source) : base(source)
    {
    }

    public override IColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
    {
      // Runs before any query so that the connection state and queryTemplate are ready for the
      // calls below.
      EnsureInitialized();

      Log(StringUtil.Format(@"Invoking getColumns({0}, {1}, {2})", catalog, schema, table), DatabaseMetaDataBase.DebugLevel);

      // An empty or null catalog leaves the prefix empty, so the INFORMATION_SCHEMA and sys views
      // of the current database are read; otherwise each view name is qualified with the quoted
      // catalog and a dot.
      string catalogPrefix = StringUtil.IsNullOrEmpty(catalog) ? "" : GetQuotedName(catalog) + ".";
      ExecutionContext parameters = new ExecutionContext();
      // Every filter in whereClause uses two positional placeholders, "X=? or ? is null", so each
      // value is added twice in clause order. A null argument makes the second test true, which
      // drops that filter; for example, a null schema returns matching tables from every schema.
      parameters.Add(new IParameterItem("", catalog));
      parameters.Add(new IParameterItem("", catalog));
      parameters.Add(new IParameterItem("", schema));
      parameters.Add(new IParameterItem("", schema));
      parameters.Add(new IParameterItem("", table));
      parameters.Add(new IParameterItem("", table));
      string whereClause =
          "where "
              + "(TABLE_CATALOG=? or ? is null)"
              + " and (TABLE_SCHEMA=? or ? is null)"
              + " and (TABLE_NAME=? or ? is null)";

      // Only the major version number picks the SQL shape, and major version 8 or lower takes the
      // first branch.
      var version = GetServerVersion().Major;
      var sql = new SqlBuilder();
      if (version <= 8)
      {
        // Legacy branch. Key and identity flags come from sysconstraints, sysindexkeys and
        // syscolumns, and the column status tested against 128 sets IS_IDENTITY. This query
        // produces no IS_HIDDEN column.
        sql
            .Append(@"SELECT ")
            .Append(@"c.*, ")
            .Append(@"pk.IS_IDENTITY AS IS_IDENTITY, ")
            .Append(@"pk.IS_KEY AS IS_KEY, ")
            .Append(@"cc.IS_COMPUTED AS IS_COMPUTED ")
            .Append(@"FROM ")
            .Append(catalogPrefix + @"INFORMATION_SCHEMA.COLUMNS c ")
            .Append(@"WITH (NOLOCK) ")
            .Append(@"LEFT JOIN ")
            .Append(@"(SELECT * FROM ")
            .Append(@"(SELECT c.id AS TABLE_ID, ")
            .Append(@"c.name AS COLUMN_NAME, ")
            .Append(@"CASE WHEN c.status & 128 = 128 THEN 1 ")
            .Append(@"ELSE null ")
            .Append(@"END AS IS_IDENTITY, ")
            .Append(@"CASE WHEN cs.status & 5 = 5 THEN 0 ")
            .Append(@"WHEN cs.status & 4 = 4 THEN 0 ")
            .Append(@"WHEN cs.status & 3 = 3 THEN 0 ")
            .Append(@"WHEN cs.status & 2 = 2 THEN 0 ")
            .Append(@"WHEN cs.status & 1 = 1 THEN 1 ")
            .Append(@"END AS IS_KEY ")
            .Append(@"FROM sysconstraints AS cs ")
            .Append(@"WITH (NOLOCK) ")
            .Append(@"INNER JOIN sysindexkeys AS ik ")
            .Append(@"WITH (NOLOCK) ")
            .Append(@"ON cs.id = ik.id ")
            .Append(@"INNER JOIN syscolumns AS c ")
            .Append(@"WITH (NOLOCK) ")
            .Append(@"ON ik.id = c.id ")
            .Append(@"AND ik.colid = c.colid) AS ccs ")
            .Append(@"WHERE ccs.IS_KEY = 1) AS pk ")
            .Append(@"ON pk.COLUMN_NAME = c.COLUMN_NAME ")
            .Append(
                @"AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
            .Append(@"LEFT JOIN ")
            .Append(@"(SELECT c.id AS TABLE_ID, ")
            .Append(@"c.name AS COLUMN_NAME, ")
            .Append(@"c.iscomputed AS IS_COMPUTED ")
            .Append(@"FROM syscolumns AS c ")
            .Append(@"WITH (NOLOCK) ")
            .Append(@"WHERE c.iscomputed = 1) AS cc ")
            .Append(@"ON cc.COLUMN_NAME = c.COLUMN_NAME ")
            .Append(
                @"AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
            .Append(whereClause);
      }
      else
      {
        // Newer branch. Key columns come from sys.key_constraints of type 'PK' joined through
        // sys.index_columns to sys.columns, and IS_HIDDEN is always the constant 0.
        sql
            .Append(@"SELECT ")
            .Append(@"c.*, ")
            .Append(@"pk.IS_IDENTITY AS IS_IDENTITY, ")
            .Append(@"pk.IS_KEY AS IS_KEY, ")
            .Append(@"cc.IS_COMPUTED AS IS_COMPUTED, ")
            .Append(@"cc.IS_HIDDEN AS IS_HIDDEN ")
            .Append(@"FROM ")
            .Append(catalogPrefix + @"INFORMATION_SCHEMA.COLUMNS c ")
            .Append(@"WITH (NOLOCK) ")
            .Append(@"LEFT JOIN ")
            .Append(@"(SELECT ")
            .Append(@"c.object_id AS TABLE_ID, ")
            .Append(@"c.name AS COLUMN_NAME, ")
            .Append(@"c.is_identity AS IS_IDENTITY, ")
            .Append(@"1 AS IS_KEY ")
            .Append(@"FROM ")
            .Append(catalogPrefix + @"sys.key_constraints kc ")
            .Append(@"WITH (NOLOCK) ")
            .Append(@"INNER JOIN ")
            .Append(catalogPrefix + @"sys.index_columns ic ")
            .Append(@"WITH (NOLOCK) ")
            .Append(@"ON ")
            .Append(@"kc.parent_object_id = ic.object_id ")
            .Append(@"AND kc.unique_index_id = ic.index_id ")
            .Append(@"INNER JOIN ")
            .Append(catalogPrefix + @"sys.columns AS c ")
            .Append(@"WITH (NOLOCK) ")
            .Append(@"ON ")
            .Append(@"ic.object_id = c.object_id ")
            .Append(@"AND ic.column_id = c.column_id ")
            .Append(@"WHERE kc.type = 'PK') AS pk ")
            .Append(@"ON ")
            .Append(@"pk.COLUMN_NAME = c.COLUMN_NAME ")
            .Append(
                @"AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
            .Append(@"LEFT JOIN ")
            .Append(@"(SELECT ")
            .Append(@"c.object_id AS TABLE_ID, ")
            .Append(@"c.name AS COLUMN_NAME, ")
            .Append(@"c.is_computed AS IS_COMPUTED, ")
            .Append(@"0 AS IS_HIDDEN ")
            .Append(@"FROM ")
            .Append(catalogPrefix)
            .Append(
                @"sys.columns c ")
            .Append(@"WITH (NOLOCK) ")
            .Append(@"WHERE IS_COMPUTED = 1 ")
            .Append(@") AS cc ")
            .Append(@"ON ")
            .Append(@"cc.COLUMN_NAME = c.COLUMN_NAME ")
            .Append(
                @"AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
            .Append(whereClause);
      }

      // The six parameters bind in the order of the placeholders in whereClause. ReadColumns
      // builds the result with CreateColumn, starting from an empty list of names already seen.
      ResultRowReader reader = RunQuery(sql.ToString(), parameters);
      IColumnInfo[] columns = ReadColumns(reader, new ItemList<string>(), catalog, schema, table);
      return columns;
    }

    public override string GetRenameCommand(DbObject node)
    {
      // A table rename (SourceExpression) and a column rename (ColumnRenameExpression) both return
      // an sp_rename call directly and skip the dialect path below.
      if (node is ColumnAlteration)
      {
        ColumnAlteration alteration = (ColumnAlteration)node;
        if (alteration.GetAction() is SourceExpression)
        {
          SourceExpression tableRename = (SourceExpression)alteration.GetAction();
          // Both names go through EscapeQuotes because they are placed inside N'...' literals.
          return StringUtil.Format(@"EXEC sp_rename N'{0}', N'{1}'",
              EscapeQuotes(GetTableName(alteration.GetTarget())),
              EscapeQuotes(GetObjectName(tableRename.GetTarget().GetName()))
          );
        }
        else if (alteration.GetAction() is ColumnRenameExpression)
        {
          ColumnRenameExpression columnRename = (ColumnRenameExpression)alteration.GetAction();
          // The column path is the table name, a dot, and the encoded, formatted column name, all
          // escaped as a single literal. The trailing 'COLUMN' argument tells sp_rename that the
          // object is a column.
          string columnPath = EscapeQuotes(GetTableName(alteration.GetTarget()) + "." + queryTemplate.FormatIdentifier(EncodeIdentity(columnRename.GetColumn().GetName())));
          return StringUtil.Format(@"EXEC sp_rename N'{0}', N'{1}', 'COLUMN'",
              columnPath,
              EscapeQuotes(GetObjectName(columnRename.GetNewColumn().GetName()))
          );
        }
      }
      else if (node is JoinStatement)
      {
        // A join statement with an offset is rejected on major versions below 10. Otherwise it
        // falls through to the general path.
        if (((JoinStatement)node).GetOffset() > 0 && GetServerVersion().Major < 10)
        {
          throw CreateException("The SQLServer 2005 and below does not support OFFSET keyword.");
        }
      }

      CommandParameter command = new CommandParameter(node);
      // CreateLimitContext in this class always returns a new SchemaRenamingRewriter, so the
      // rewriter visits the command before it is written out.
      if (CreateLimitContext() != null)
      {
        CreateLimitContext().VisitNode(command);
      }

      SqlDialect dialect = SqlDialect.Create(SqlIdentityResolver.Instance);

      // The template is copied so that turning on identifier and bracket quoting does not change
      // the shared queryTemplate.
      ReplParamTemplate template = queryTemplate.Copy();
      template.SetQuoteIdentifiers(true);
      template.SetBracketQuoting(true);

      dialect.SetTemplate(template);
      dialect.Write(command.GetStatement());

      string sqlText = dialect.GetText();
      // The generated text is parsed again so that BuildQuery can inspect its SELECT and apply the
      // ROW_NUMBER rewrite when needed.
      return BuildQuery(CommandParameter.Parse(sqlText), queryTemplate, ScriptGenerator.GetDefaultDialect());
    }

    protected internal override SchemaRenamingRewriter CreateLimitContext()
    {
      SchemaRenamingRewriter rewriter = new SchemaRenamingRewriter(this, true, true);
      return rewriter;
    }

    protected internal override IProcedureInfo CreateProcedure(ResultRowReader reader, string catalog, string schema)
    {
      // Procedures in the "sys" schema return null instead of metadata.
      string procedureSchema = reader.GetString("PROCEDURE_SCHEM", schema);
      if (StringUtil.AreEqual("sys", procedureSchema))
      {
        return null;
      }

      string procedureName = reader.GetString("PROCEDURE_NAME");
      string procedureType = null;
      // The last character of the name decides the type. For example, "Load;1" ends in "1" and is
      // reported as PROCEDURE, while any other final character gives FUNCTION. The name must hold
      // at least two characters.
      if (StringUtil.EqualsIgnoreCase("1", procedureName.ToCharArray()[procedureName.Length - 1].ToString()))
      {
        procedureType = "PROCEDURE";
      }
      else
      {
        procedureType = "FUNCTION";
      }

      // The last two characters are cut from the name, so "Load;1" becomes "Load".
      return new IProcedureInfo(catalog, procedureSchema, procedureName.Trim().Substring(0, procedureName.Length - 2), procedureType, null, null);
    }

    protected internal override IColumnInfo CreateColumn(ResultRowReader reader,
	    ItemList<string> existing, string catalog, string schema,
      string table)
    {
			string catalogName = reader.GetString("table_catalog", catalog);
      string schemaName = reader.GetString("table_schema", schema);
      string tableName = reader.GetString("table_name", table);
      string columnName = reader.GetString("column_name");
      string dataTypeName = reader.GetString("data_type");
      bool isIdentity = reader.GetInt("is_identity", 0) > 0;
      bool isComputed = reader.GetInt("IS_COMPUTED") > 0;
      bool isHidden = reader.GetInt("IS_HIDDEN") > 0;
      // Precision falls back in turn from datetime_precision to numeric_precision to
      // character_maximum_length, and to 2000 when none of them is present.
      int precision = reader.GetInt("datetime_precision", reader.GetInt("numeric_precision", reader.GetInt("character_maximum_length", 2000)));
      int dataType = GetDataType(dataTypeName);
      bool isKey = reader.GetInt("IS_KEY", 0) == 1;

      // Code 16 is what GetDataType returns for character and unknown types. SQL Server reports
      // (max) lengths as -1, so a negative precision becomes Int32.MaxValue, meaning unbounded.
      if ((dataType == 16 && precision < 0))
      {
        precision = Int32.MaxValue;
      }

      // Identity columns are always treated as read-only, whatever ISREADONLY says.
      bool isReadOnly = reader.GetBool("ISREADONLY");
      if ((isIdentity))
      {
        isReadOnly = true;
      }

      string typeDescription = GetTypeDescription(-99, reader.GetString("data_type"));
      ConnectionContext3 context = new ConnectionContext3();
      // The entries alternate between a property name and its value: "SystemDataType" followed by
      // the type name, then "isSearchable" followed by the type description.
      ItemList<string> properties = new ItemList<string>();
      properties.Add("SystemDataType");
      properties.Add(DatabaseMetaDataBase.GetDataTypeName(dataType));
      properties.Add("isSearchable");
      properties.Add(typeDescription);
      // Code 3 comes from "bit", so bit columns get precision 1 after the fallback chain above has
      // run.
      if ((dataType == 3))
      {
        precision = 1;
      }

      IColumnInfo column = new IColumnInfo(
          reader.GetInt("ordinal_position")
          , catalogName
          , schemaName
          , tableName
          , columnName
          , dataType
          , 0
          , precision
          , SchemaDefinitions.GetAdjustedPrecision(dataType, precision)
          , reader.GetInt("numeric_scale")
          , isComputed
          , true
          , isHidden
          , StringUtil.ParseBoolean(reader.GetString("is_nullable"), false)
          , isReadOnly
          , isKey
          , isIdentity
          , null
          , null
          , properties
      );

      return column;
    }

    public override string GetProviderName()
    {
      string providerName = "SQLServerODBC";
      return providerName;
    }

    protected internal override ConnectionProvider CreateQueryBuilder(string groupText,
    string varsText, SyncHashtable<string, string> settings)
    {
			ConnectionProvider provider = new SqlServerConnectionProvider();
      return provider;
    }

	  public string GetQuotedName(string name)
	  {
		  string encoded = EncodeIdentity(name);
		  string quoted = queryTemplate.FormatIdentifier(encoded);

		  return quoted;
	  }

	  public static bool IsSqlServerConnection(string provider)
	  {
		  bool result = !StringUtil.IsNullOrEmpty(provider) && StringUtil.EqualsIgnoreCase(provider, "System.Data.Odbc:SQLServer");

		  return result;
	  }

	  private string BuildQuery(CommandParameter command, ReplParamTemplate template, EmptyDialect identityResolver)
	  {
		  ColumnSet select = command.GetSelect();

		  SqlDialect dialect = SqlDialect.Create(identityResolver);
		  dialect.SetTemplate(template);

		  // The rewrite applies only when a SELECT exists with a limit above 0 and an offset above
		  // 0. Every other statement is generated as-is at the end of the method.
		  if (!(select == null || select.GetLimit() <= 0 || !(select.GetOffset() > 0)))
		  {
			  // ROW_NUMBER() needs an ORDER BY for its window, so a paged query without one
			  // throws.
			  if (!(select.GetOrderBy().GetCount() > 0))
			  {
				  throw new Exception(@"SQL Server requires OrderBy clause to be set when Limit is used.");
			  }

				int offset = select.GetOffset();
				int limit = select.GetLimit();
				select.SetLimit(new BoolConstant(DataKind.Number, (select.GetLimit() + offset) + ""));
			  select.SetLimit(new BoolConstant(DataKind.Number, limit + ""));

			  // For offset 20 and limit 10, the outer query keeps rows where RowNum >= 21 AND
			  // RowNum < 31, which is rows 21 through 30. The outer list reads columns through the
			  // RowConstrainedResult alias, and the inner list reads them through
			  // InnerQueryResult.
			  SqlBuilder builder = new SqlBuilder();
			  NodeList<Expression> columnList = select.GetColumns();
			  builder.Append(@"SELECT ")
		      .Append(BuildColumnList(columnList, "RowConstrainedResult", template))
		      .Append(@" FROM (SELECT ROW_NUMBER() OVER (")
		      .Append(BuildOrderBy(select, template))
		      .Append(@") AS RowNum, ");
			  builder.Append(BuildColumnList(columnList, "InnerQueryResult", template))
			      .Append(@" FROM ");

				// The clone loses ORDER BY, limit and offset. Ordering moves into the OVER clause
				// and paging moves into the RowNum range, so the original select is left
				// unchanged.
				ColumnSet inner = (ColumnSet)select.Clone();
			  inner.SetOrderBy(null);
			  inner.SetLimit(null);
			  inner.SetOffset(null);
			  builder.Append(@"(")
		      .Append(dialect.Generate(inner))
		      .Append(@") AS InnerQueryResult");

				// The final ORDER BY RowNum brings back the ordering that was taken off the inner
				// query.
				builder.Append(@") AS RowConstrainedResult WHERE RowNum >= ")
				  .Append(offset + 1)
				  .Append(@" AND RowNum < ")
				  .Append(limit + offset + 1)
				  .Append(@" ORDER BY RowNum");

			  return builder.ToString();
		  }

		  return dialect.Generate(command.GetStatement());
	  }

	  private string EscapeQuotes(string text)
	  {
		  if (StringUtil.IsNullOrEmpty(text))
		  {
			  return text;
		  }

		  SqlBuilder builder = new SqlBuilder();
		  for (int i = 0; i < text.Length; i++)
		  {
			  char current = text.ToCharArray()[i];
			  // Each single quote is written twice, so O'Neil becomes O''Neil. Null or empty text
			  // is returned unchanged.
			  if ((current == '\''))
			  {
				  builder.Append(current);
			  }

		    builder.Append(current);
		  }

		  return builder.ToString();
	  }

	  private string EncodeIdentity(string name)
	  {
		  try
		  {
			  // If encoding fails, a warning is logged and the raw name is returned, so the caller
			  // still gets a usable identifier.
			  return ScriptGenerator.GetDefaultDialect().EncodeIdentifier(name, "[", "]");
		  } catch (Exception ex)
		  {
			  this.LogFormat(DatabaseMetaDataBase.WarningLevel, @"Unable to encode identity '{0}' string. Error: {1}", new string[]
			  {
				  name, ex.Message
			  });
			  return name;
		  }
	  }

	  private string BuildColumnList(NodeList<Expression> columnList, string alias, ReplParamTemplate template)
	  {
		  SqlBuilder builder = new SqlBuilder();
		  using (IExpressionEnumerator<Expression> enumerator = columnList.Enumerate())
		  {
			  while ((enumerator.MoveNext()))
			  {
				  Expression column = enumerator.Current;
				  if (builder.GetLength() > 0)
				  {
					  builder.Append(", ");
				  }

				  // Each entry is "alias.column" with both parts quoted by the template, and
				  // entries are separated by ", ".
				  builder.Append(template.QuoteName(alias))
				      .Append(@".")
				      .Append(template.QuoteName(column.GetName()));
			  }
		  }

		  string result = builder.ToString();
		  return result;
	  }

	  private string BuildOrderBy(ColumnSet select, ReplParamTemplate template)
	  {
		  string orderBy = "ORDER BY ";
		  for (int i = 0; i < select.GetOrderBy().GetCount(); i++)
		  {
			  string separator = ",";
			  OrderItem item = select.GetOrderBy().GetItem(i);
			  string columnName = template.QuoteName(item.GetColumnName());
			  bool ascending = item.GetDirection() == SortDirection.asc;

		    // The first item gets no separator. For example, columns a ascending and b descending
		    // give "ORDER BY [a] ASC ,[b] DESC ", depending on how the template quotes names.
		    if ((i == 0))
		    {
			    separator = "";
		    }

		    orderBy = orderBy + separator + columnName + (ascending ? " ASC " : " DESC ");
		  }

		  return orderBy;
	  }

	  private int GetDataType(string typeName)
	  {
		  if (StringUtil.EqualsIgnoreCase(typeName, @"bit"))
		  {
			  return 3;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"datetimeoffset")
		      || (StringUtil.EqualsIgnoreCase(typeName, @"datetime2"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"datetime"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"smalldatetime")))
		  {
			  return 6;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"date"))
		  {
			  return 5;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"time"))
		  {
			  return 17;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"decimal")
		      || (StringUtil.EqualsIgnoreCase(typeName, @"money"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"smallmoney"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"numeric")))
		  {
			  return 7;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"varbinary")
		      || (StringUtil.EqualsIgnoreCase(typeName, @"binary"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"hierarchyid"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"image"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"geography"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"timestamp")))
		  {
			  return 1;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"bigint"))
		  {
			  return 12;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"int"))
		  {
			  return 11;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"smallint"))
		  {
			  return 10;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"tinyint"))
		  {
			  return 2;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"real"))
		  {
			  return 15;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"float"))
		  {
			  return 8;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"uniqueidentifier"))
		  {
			  return 9;
	    }

		  if (StringUtil.EqualsIgnoreCase(typeName, @"char")
		      || (StringUtil.EqualsIgnoreCase(typeName, @"nchar"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"varchar"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"nvarchar"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"text"))
		      || (StringUtil.EqualsIgnoreCase(typeName, @"ntext")))
		  {
			  return 16;
	    }

		  // Any type name not matched above, such as "xml", gets code 16, the same as the
		  // character types.
		  return 16;
	  }
  }
}
