using System;
using System.Drawing;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace QueryEngine {
/// <summary>
/// SQL Server specific rendering of column definitions and alter table actions.
/// </summary>
internal class SqlServerDialect : SqlDialect2 {
  public SqlServerDialect() : base() { }

  /// <summary>
  /// Doubles every closing delimiter inside the name, so "a]b" becomes "a]]b"; the surrounding
  /// delimiters are added by the caller. A null or empty name comes back unchanged.
  /// </summary>
  public override string RenderConcat(string str, string bDelim, string eDelim) {
    char bd = '[';
    char ed = ']';
    String result;
    if (StringUtil.IsNullOrEmpty(str)) { //if identifier is null or empty
      result = str;
    } else {
      // An empty delimiter on either side turns escaping off and returns the name as is. Null
      // keeps the bracket defaults, and only the first character of a given delimiter is used.
      if ((null == bDelim || 0 != bDelim.Length) && (null == eDelim || 0 != eDelim.Length)) {
        if (null != bDelim  && null != eDelim)  {
             bd = bDelim[0];
             ed = eDelim[0];
        }      
		TextBuilder bldr = new TextBuilder();
		//escape delimiters
		for (int i = 0; i < str.Length; i++)
		{
		  char ch = str[i];
		  if (ch == ed)
		  {
			bldr.Append(ch);
		  }
		  bldr.Append(ch);
		}
		result = bldr.ToString();
      } else {
        result = str;
      }
    }
    return result;
  }

    /// <summary>
    /// Gets a SQL statement that performs the alter table operation       
    /// </summary>
    /// <param name="action">The AlterTableAction or null if the default creation is to be used.</param>
    /// <exception cref="SinkException">If the structure is not in the proper format</exception>
    public override string RenderAlterAction(QueryNodeBase action) {
        // Only QueryNode actions are rendered here; every other action, or a kind other than ADD,
        // ALTER or DROP, goes to the base dialect.
        if (action is QueryNode) {
            QueryNode alterColumnAction = (QueryNode)action;
            ColumnList<ColumnDefinition2> columns = alterColumnAction.GetItems();
            if (alterColumnAction.GetKind() == ActionKind.ADD) {
                // Each action renders exactly one column, so an empty list or a list of several
                // columns is rejected instead of being cut short.
                if (columns.Size() != 1) {
                    throw new SinkException("SqlServerDialect", "Add column action must have one column definition.");
                }
                TextBuilder buffer = new TextBuilder();
                buffer.Append(" ADD ");
                buffer.Append(RenderJoin(columns.Get(0)));
                return buffer.ToString();

            } else if (alterColumnAction.GetKind() == ActionKind.ALTER) {
                if (columns.Size() != 1) {
                    throw new SinkException("SqlServerDialect","Alter column action must have one column definition.");
                }
                TextBuilder buffer = new TextBuilder();

                buffer.Append(" ALTER COLUMN");
                ColumnDefinition2 column = columns.Get(0);
                buffer.Append(" ").Append(QuoteIdentifier(column.Name));
                // ALTER COLUMN carries only the name and type. Nullability, uniqueness and
                // defaults are not emitted, so they are left as they are.
                buffer.Append(" ").Append(ColumnTypeFormatter.FormatDataType(column.DataType, column.Precision, column.Scale));
                return buffer.ToString();

            } else if (alterColumnAction.GetKind() == ActionKind.DROP) {
                if (columns.Size() != 1) {
                    throw new SinkException("SqlServerDialect", "Drop column action must have one column definition.");
                }
                TextBuilder buffer = new TextBuilder();

                buffer.Append(" DROP COLUMN");
                ColumnDefinition2 column = columns.Get(0);
                buffer.Append(" ").Append(QuoteIdentifier(column.Name));
                return buffer.ToString();
            }
        }
        return base.RenderAlterAction(action);
    }

    /// <summary>
    /// Gets an alter table action object from a tokenized string.
    /// </summary>
    /// <param name="tokens">The tokenized string with the index on the <c>ALTER</c>
    /// keyword.</param>
    /// <returns>The alter table object</returns>
    public override QueryNodeBase ToOrderBy(TokenReader tokens)
    {
        // The keyword is only peeked, so the base dialect still sees it if none of the three
        // branches applies.
        SqlToken token = tokens.PeekToken();

        if (token.TextEquals("ADD"))
        {
            tokens.ReadToken();
            ColumnList<ColumnDefinition2> columns = new ColumnList<ColumnDefinition2>();
            columns.Add(ToJoin(tokens));

            return new ScanNode(columns, false, false);
        }
        else if (token.TextEquals("ALTER"))
        {
            ColumnList<ColumnDefinition2> columns = new ColumnList<ColumnDefinition2>();

            tokens.ReadToken();
            // The COLUMN keyword is pushed back in front of the stream, which lets "ALTER x" and
            // "ALTER COLUMN x" be read alike.
            tokens.Prepend("COLUMN");
            token = tokens.ReadToken();
            ColumnDefinition2 column = new ColumnDefinition2();
            column.Name = ColumnTypeFormatter.ReadIdentifier(token, this);
            NameWithAliases pieces = ColumnTypeFormatter.ReadTypeName(tokens, null);
            column.DataType = pieces.GetName();
            // Only the first type parameter is kept as precision, so a scale such as the 2 in
            // DECIMAL(10,2) is dropped here.
            if (pieces.GetAliases().Length >= 1)
            {
                column.Precision = pieces.GetAliases()[0];
            }
            columns.Add(column);

            return new OrderNode(columns);
        }
        else if (token.TextEquals("DROP"))
        {
            ColumnList<ColumnDefinition2> columns = new ColumnList<ColumnDefinition2>();

            tokens.ReadToken();
            tokens.Prepend("COLUMN");
            token = tokens.ReadToken();
            ColumnDefinition2 column = new ColumnDefinition2();
            column.Name = ColumnTypeFormatter.ReadIdentifier(token, this);
            columns.Add(column);

            return new DropColumnSpec(columns, false);
        }
        return base.ToOrderBy(tokens);
    }

    /// <summary>
    /// Gets the SQL "definition" of the column.  Does not include constraints.
    /// </summary>
    public override string RenderJoin(ColumnDefinition2 column)
    {
        TextBuilder buffer = new TextBuilder();

        buffer.Append(QuoteIdentifier(column.Name));
        buffer.Append(" ").Append(ColumnTypeFormatter.FormatDataType(column.DataType, column.Precision, column.Scale));

        if (!column.Nullable)
        {
            buffer.Append(" NOT NULL");
        }
        // Clause order is name, type, NOT NULL, UNIQUE, IDENTITY, DEFAULT. IDENTITY is written
        // without seed or increment whatever text Identity holds.
        if (column.Unique)
        {
            buffer.Append(" UNIQUE");
        }
        if (!StringUtil.IsNullOrEmpty(column.Identity))
        {
            buffer.Append(" IDENTITY");
        }
        if (!StringUtil.IsNullOrEmpty(column.DefaultValue))
        {
            buffer.Append(" DEFAULT ").Append(column.DefaultValue);
        }
        return buffer.ToString();
    }

    /// <summary>
    /// Extracts a column definition from the tokenized string.
    /// </summary>
    /// <param name="tokens">The stream of tokenized items.  Must be positioned
    /// on the first token of the phrase.</param>
    /// <returns>The column definition or <c>null</c> if it was not parsed correctly.</returns>
    public override ColumnDefinition2 ToJoin(TokenReader tokens)
    {
       ColumnDefinition2 column = ColumnTypeFormatter.ReadColumnDefinition(tokens, null, this);

        return column;
    }

    /// <summary>
    /// Creates the SQL statement fragment for a column listing
    /// </summary>
    /// <param name="columns">The available columns</param>
    /// <returns>The SQL statement</returns>
    public override string RenderList(ColumnList<ColumnDefinition2> columns)
    {
        TextBuilder buffer = new TextBuilder();

        foreach (ColumnDefinition2 column in columns)
        {
            //check PrimaryKey status
            if (column.PrimaryKey)
            {
                if (buffer.Length() > 0)
                {
                    buffer.Append(", ");
                }
                buffer.Append(QuoteIdentifier(column.Name));
            }
        }
        // Output is "PRIMARY KEY([a], [b])" in column order. When no column is a key, the base
        // dialect's listing is used; unique columns are not listed here.
        if (buffer.Length() > 0)
        {
            buffer.Insert(0,"PRIMARY KEY(");
            buffer.Append(")");
            return buffer.ToString();
        }
        else
        {
            return base.RenderList(columns);
        }
    }

    /// <summary>
    /// Gets the default for the expression.
    /// </summary>
    /// <param name="tree">The value's expression.</param>
    public override string RenderTableRef(ExpressionBase tree)
    {
        if (tree is ColumnReference2)
        { //unwrap nested expression
            ColumnReference2 nested = (ColumnReference2)tree;
            if (nested.GetTarget() is ColumnRef)
            {
                ColumnRef value = (ColumnRef)nested.GetTarget();
                // Only identifiers starting with "@@" are returned verbatim as the default; other
                // nested values fall through to null.
                if (value.IsIdentifier() && value.GetText().StartsWith("@@"))
                { //System variable
                    return value.GetText();
                }    
            }
        }
        else if (tree is RoutineReference)
        {
            RoutineReference unary = (RoutineReference)tree;
            // A NEGATE call is printed as a full expression, so a default of -1 can be kept.
            if (StringUtil.EqualsIgnoreCase(unary.GetName(), "NEGATE"))
            {
                FormulaPrinter buffer = FormulaPrinter.Create(this);
                buffer.SetFormat(Quoting);
                return ColumnTypeFormatter.FormatExpression(unary, buffer);
            }
        }
        return null;
    }

    /// <summary>
    /// Escapes the closing delimiter in the name and adds the delimiters
    /// so that the name is properly formatted for a SQL statement.
    /// </summary>
    /// <param name="name">Name to be formatted.</param>
    /// <returns>Name, properly formatted with delimiters.</returns>
    private string QuoteIdentifier(string name) {
      // Escapes first and then wraps, so "a]b" becomes "[a]]b]".
      string str = Quoting.Quote(RenderConcat(name, "[", "]"));
      return str;
    } 

    static ReplacementTemplate Quoting = ReplacementTemplate.Brackets;
}
}
