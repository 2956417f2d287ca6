/*
 * Translates PostgreSQL ALTER TABLE actions in both directions: ParseAlterAction reads tokens into
 * action objects, and AlterActionToSql writes those objects back as SQL fragments. It covers
 * adding, altering, dropping and renaming columns, and renaming the table. Both directions share
 * the static dialect value and typeNames list. Any keyword or statement kind this class does not
 * recognize is passed to the base DialectOptions implementation.
 */
using System;
namespace DataProvider
{
  internal class PostgreSqlDialect : DialectOptions
  {
    /// <summary>
    /// Shared dialect value used to normalize and quote every identifier that AlterActionToSql
    /// writes.
    /// </summary>
    private static SqlDialect dialect  = SqlDialect.PostgreSql;
    /// <summary>
    /// Type names accepted when parsing column types, including multi-word names such as "double
    /// precision". The list is handed to both the type parser and the column-definition parser.
    /// </summary>
    private static string[] typeNames = new string[]{"bigint", "int8", "bigserial", "serial8", "bit", "bit varying", "varbit", "boolean", "bool", "box", "bytea", "character varying", "varchar", "character", "char", "cidr", "circle", "date", "double precision", "float8", "inet", "integer", "int", "int4", "interval", "line", "lseg", "macaddr", "money", "numeric", "decimal", "path", "point", "polygon", "real", "float4", "smallint", "int2", "serial", "serial4", "text", "time", "timetz", "timestamp", "timestamptz", "tsquery", "tsvector", "txid_snapshot", "uuid", "xml"};
    /// <summary>
    /// Unquoted tokens are returned exactly as written; only quoted tokens go through
    /// NameUtil.Unquote.
    /// </summary>
    public override string FormatIdentifier (Token  token)
    {
      if (!token.IsQuoted)
      {
        return token.Text;
      }
      else
      {
        return NameUtil.Unquote(token.Text);
      }
    }

    /// <summary>
    /// Each fragment this method builds starts with a space and holds only the action clause.
    /// Statements that are not AlterAction, and kinds not handled here, fall through to the base
    /// implementation.
    /// </summary>
    public override string AlterActionToSql (AlterStatement  statement)
    {
      if (statement is AlterAction)
      {
        AlterAction action;
        Collection<ColumnSpec> columns;
        AlterActionKind kind;
        TextBuilder builder;
        action = (AlterAction)statement;
        columns = action.GetColumns();
        kind = action.GetKind();
        if (kind == AlterActionKind.AddColumn)
        {
          // The add-column action must carry exactly one column. Zero or several columns throw
          // rather than emitting a partial clause.
          if (columns.GetCount() != 1)
          {
            throw new DataAccessException("PostgreSqlDialect", "Add column action must have one column definition.");
          }

          builder = new TextBuilder();
          builder.Append(" ADD COLUMN");
          builder.Append(this.FormatColumnDefinition(columns.GetAt(0)));
          return builder.ToString();
        }
        if (kind == AlterActionKind.AlterColumn)
        {
          if (columns.GetCount() != 1)
          {
            throw new DataAccessException("PostgreSqlDialect", "Drop column action must have one column definition.");
          }

          builder = new TextBuilder();
          builder.Append(" ALTER COLUMN");
          ColumnSpec column;
          column = columns.GetAt(0);
          // The column name is first normalized for the dialect and then quoted.
          builder.Append(" ").Append(dialect.QuoteIdentifier(SqlBuilder2.NormalizeName(column.Name, dialect)));
          builder.Append(" SET DATA TYPE ").Append(column.DataType);
          // A length is written in parentheses only when it is non-empty. For example, DataType
          // "varchar" with Length "50" ends the fragment with "SET DATA TYPE varchar(50)".
          if (!NameUtil.IsNullOrEmpty(column.Length))
          {
            builder.Append("(").Append(column.Length).Append(")");
          }

          return builder.ToString();
        }
        if (kind == AlterActionKind.DropColumn)
        {
          if (columns.GetCount() != 1)
          {
            throw new DataAccessException("PostgreSqlDialect", "Drop column action must have one column definition.");
          }

          builder = new TextBuilder();
          builder.Append(" DROP COLUMN");
          // IF EXISTS is placed between DROP COLUMN and the column name.
          if (action.IsIfExists())
          {
            builder.Append(" IF EXISTS");
          }

          ColumnSpec column;
          column = columns.GetAt(0);
          builder.Append(" ").Append(dialect.QuoteIdentifier(SqlBuilder2.NormalizeName(column.Name, dialect)));
          return builder.ToString();
        }
        if (kind == AlterActionKind.RenameTable)
        {
          TableObject target;
          target = (TableObject)action;
          builder = new TextBuilder();
          builder.Append(" RENAME TO");
          builder.Append(" ").Append(dialect.QuoteIdentifier(SqlBuilder2.NormalizeName(target.GetTable().GetTableName(), dialect)));
          return builder.ToString();
        }
        if (kind == AlterActionKind.RenameColumn)
        {
          ColumnObject rename;
          rename = (ColumnObject)action;
          builder = new TextBuilder();
          builder.Append(" RENAME COLUMN");
          // The source and target names are normalized and quoted separately, producing "RENAME
          // COLUMN <old> TO <new>".
          builder.Append(" ").Append(dialect.QuoteIdentifier(SqlBuilder2.NormalizeName(rename.GetSource().GetName(), dialect)));
          builder.Append(" TO ").Append(dialect.QuoteIdentifier(SqlBuilder2.NormalizeName(rename.GetTarget().GetName(), dialect)));
          return builder.ToString();
        }
      }

      return base.AlterActionToSql(statement);
    }

    /// <summary>
    /// The first token is only peeked, not consumed, so an unrecognized keyword leaves the input
    /// untouched for the base parser.
    /// </summary>
    public override AlterStatement ParseAlterAction (IdentifierInput  input)
    {
      Token token = input.PeekToken();
      if (token.Equals("ADD"))
      {
        Collection<ColumnSpec> columns;
        columns = new Collection<ColumnSpec>();
        input.ReadToken();
        // The COLUMN keyword is optional after ADD.
        if (input.PeekToken().Equals("COLUMN"))
        {
          input.ReadToken();
        }

        columns.Add(ParseColumnDefinition(input));
        return new AddColumnAction(columns, false, false);
      }
      if (token.Equals("ALTER"))
      {
        Collection<ColumnSpec> columns;
        ColumnSpec column;
        TypeSpec type;
        input.ReadToken();
        // After ALTER, the next token is either COLUMN or the column name itself. When it is
        // COLUMN, one more token is read to get the name.
        token = input.ReadToken();
        if (token.Equals("COLUMN"))
        {
          token = input.ReadToken();
        }

        columns = new Collection<ColumnSpec>();
        column = new ColumnSpec();
        column.Name = DialectUtilities.ResolveColumnName(token, this);
        token = input.PeekToken();
        // Both "SET DATA TYPE" and a bare "TYPE" are accepted. SET not followed by DATA returns
        // null, and any tokens already read stay consumed.
        if (token.Equals("SET"))
        {
          input.ReadToken();
          token = input.PeekToken();
          if (!token.Equals("DATA"))
          {
            return null;
          }

          input.ReadToken();
          token = input.PeekToken();
        }

        if (token.Equals("TYPE"))
        {
          input.ReadToken();
          type = DialectUtilities.ParseTypeFormat(input, typeNames);
          column.DataType = type.GetTypeName();
          // Only the first type argument is kept as the column length. For a type with two
          // arguments, the second is dropped.
          if (type.GetArguments().Length >= 1)
          {
            column.Length = type.GetArguments()[0];
          }

          columns.Add(column);
          return new AlterColumnAction(columns);
        }

        // If neither SET DATA TYPE nor TYPE follows the column name, null is returned.
        return null;
      }
      if (token.Equals("DROP"))
      {
        Collection<ColumnSpec> columns;
        ColumnSpec column;
        bool ifExists;
        input.ReadToken();
        token = input.ReadToken();
        if (token.Equals("COLUMN"))
        {
          token = input.ReadToken();
        }

        ifExists = false;
        // IF must be followed by EXISTS, or RequireToken fails. The token after EXISTS is the
        // column name.
        if (token.Equals("IF"))
        {
          input.RequireToken("EXISTS");
          token = input.ReadToken();
          ifExists = true;
        }

        columns = new Collection<ColumnSpec>();
        column = new ColumnSpec();
        column.Name = DialectUtilities.ResolveColumnName(token, this);
        columns.Add(column);
        return new DropColumnAction(columns, ifExists);
      }
      if (token.Equals("RENAME"))
      {
        string[] parts;
        string catalogName, schemaName, tableName, columnName, newName;
        input.ReadToken();
        token = input.PeekToken();
        // RENAME TO is a table rename. The new name is resolved with the column-name helper and
        // wrapped as a TableObject.
        if (token.Equals("TO"))
        {
          input.ReadToken();
          token = input.ReadToken();
          newName = DialectUtilities.ResolveColumnName(token, this);
          return new TableObject(new TableRef(newName));
        }

        catalogName = null;
        schemaName = null;
        tableName = null;
        columnName = null;
        if (input.PeekToken().Equals("COLUMN"))
        {
          input.ReadToken();
        }

        // Name parts map from the right: three parts give schema.table.column, two give
        // table.column, and one gives the column alone. The catalog name stays null in every case.
        parts = IdentifierParser.ParseNameParts(input, this);
        if (parts.Length == 3)
        {
          schemaName = parts[0];
          tableName = parts[1];
          columnName = parts[2];
        }
        else if (parts.Length == 2)
        {
          tableName = parts[0];
          columnName = parts[1];
        }
        else if (parts.Length == 1)
        {
          columnName = parts[0];
        }
        else
        {
          // Any other part count throws, listing the parts joined by commas.
          throw new DataAccessException("PostgreSQLDialect", "Invalid column name : " + NameUtil.Join(",", parts));
        }

        input.RequireToken("TO");
        token = input.ReadToken();
        newName = DialectUtilities.ResolveColumnName(token, this);
        // The source mapping carries the qualified old column, while the target mapping holds only
        // the new name.
        return new ColumnObject(new SourceMapping(new TableRef(catalogName, schemaName, tableName), columnName), new SourceMapping(newName));
      }

      return base.ParseAlterAction(input);
    }

    /// <summary>
    /// Column text is built by the shared helper using this dialect.
    /// </summary>
    public override string FormatColumnDefinition (ColumnSpec  column)
    {
      return DialectUtilities.BuildColumnDefinition(column, dialect);
    }

    /// <summary>
    /// Parsing is delegated to the shared helper, with this class's type list and this instance as
    /// the dialect options.
    /// </summary>
    public override ColumnSpec ParseColumnDefinition (IdentifierInput  input)
    {
      return DialectUtilities.ParseColumnSpec(input, typeNames, this);
    }

  }

}
