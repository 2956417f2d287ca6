/*
 * Dialect layer for parsing and rendering SQL. SqlDialect2 is an abstract base whose virtual hooks
 * return null unless a subclass overrides them. The exceptions are EscapeChar, which returns a
 * backslash, and ApplyFilter, which hands back the field it was given. SqlAnywhereDialect
 * overrides two hooks. RenderAlterAction turns alter-table actions into clause fragments such as "
 * ALTER [col] type". RenderLimit turns limit and offset into a TOP ... START AT prefix. Both go
 * through the static BracketFormat template, which SqlAnywhereProvider also exposes as its quote
 * options.
 */
using QueryEngine;

namespace QueryEngine
{
	internal abstract class SqlDialect2
	{
		public virtual IQueryNode ExprOf(TokenReader reader)
        {
            IQueryNode result = null;
            return result;
        }


        public virtual ExpressionBase TableRefOf(TokenReader reader)
		{
		ExpressionBase result = null;
		return result;
		}


		public virtual string RenderExpr(IQueryNode node)
		{
		string result = null;
		return result;
		}


		public virtual string RenderTableRef(ExpressionBase expression)
		{
		string result = null;
		return result;
		}


		public virtual string ColumnName(TokenReader reader)
		{
		string result = null;
		return result;
		}


		public virtual string QuotedName(QueryField field)
		{
		string result = null;
		return result;
		}


		public virtual string RenderSelect(ColumnBase column)
		{
		string result = null;
		return result;
		}


		public virtual string SchemaName(QueryField field)
		{
		string result = null;
		return result;
		}


		public virtual string RenderType(SqlToken token)
		{
		string result = null;
		return result;
		}


		public virtual string RenderLimit(ExpressionBase limit, ExpressionBase offset)
		{
		string result = null;
		return result;
		}


		public virtual string RenderFunction(ColumnSource source)
		{
		string result = null;
		return result;
		}


		public virtual QueryNodeBase ToOrderBy(TokenReader reader)
		{
		QueryNodeBase result = null;
		return result;
		}


		public virtual string RenderAlterAction(QueryNodeBase action)
		{
		string result = null;
		return result;
		}


		public virtual ColumnDefinition2 ToJoin(TokenReader reader)
		{
		ColumnDefinition2 result = null;
		return result;
		}


		public virtual string RenderJoin(ColumnDefinition2 column)
		{
		string result = null;
		return result;
		}


		public virtual string RenderAlias(ColumnDefinition2 column, string name, string alias)
		{
		string result = null;
		return result;
		}


		public virtual string RenderConcat(string left, string separator, string right)
		{
		string result = null;
		return result;
		}


		public virtual string RenderList(ColumnList<ColumnDefinition2> columns)
		{
		string result = null;
		return result;
		}


		public virtual ExpressionBase ToRef(TokenReader reader)
		{
		ExpressionBase result = null;
		return result;
		}


		public virtual string RenderRef(ExpressionBase expression)
		{
		string result = null;
		return result;
		}


		public virtual ReplacementTemplate GetFormat()
		{
		ReplacementTemplate result = null;
		return result;
		}


		public virtual char EscapeChar()
		{
		char result = '\\';
		return result;
		}


		public virtual string Escape(string value)
		{
		string result = null;
		return result;
		}


		public virtual string[] GetKeywords()
		{
		string[] result = null;
		return result;
		}


		public virtual QueryField ToFilter(TokenReader reader)
		{
		QueryField result = null;
		return result;
		}


		public virtual QueryField ApplyFilter(TokenReader reader, QueryField field)
		{
		// The given field comes back unchanged, so a subclass that does not override this leaves
		// the caller's field as it was.
		QueryField result = field;
		return result;
		}


		public virtual string RenderParam(IQueryNode node)
		{
		string result = null;
		return result;
		}
    }

    internal sealed class SqlAnywhereDialect : SqlDialect2
	{
        /// <summary>
        /// Only QueryNode actions are rendered here, and only four kinds: alter column, drop
        /// column, rename table and rename column. Anything else falls through to the base, which
        /// returns null. Names go through IdentifierQuoter2.Unquote and then
        /// BracketFormat.FormatName, so they come out in bracket form.
        /// </summary>
        public override string RenderAlterAction(QueryNodeBase action)
        {
            QueryNode node;
            ActionKind kind;
            ColumnList<ColumnDefinition2> items;
            string result;
            bool flag = !(action is QueryNode);
            if (flag)
            {
                result = base.RenderAlterAction(action);
            }
            else
            {
                node = (QueryNode)action;
                kind = node.GetKind();
                items = node.GetItems();
                flag = !(kind == ActionKind.AlterColumn);
                if (flag)
                {
                    flag = !(kind == ActionKind.DropColumn);
                    if (flag)
                    {
                        flag = !(kind == ActionKind.RenameTable);
                        if (flag)
                        {
                            flag = !(kind == ActionKind.RenameColumn);
                            if (flag)
                            {
                                result = base.RenderAlterAction(action);
                            }
                            else
                            {
                                // The action is cast to RenameColumnSpec; a rename-column node of
                                // any other type throws InvalidCastException. The output has the
                                // form " RENAME old TO new", with both names bracket-formatted.
                                RenameColumnSpec renameSpec = (RenameColumnSpec)action;
                                TextBuilder text = new TextBuilder();
                                text.Append(" RENAME");
                                text.Append(" ").Append(BracketFormat.FormatName(IdentifierQuoter2.Unquote(renameSpec.GetOldColumn().GetName(), BracketFormat)));
                                text.Append(" TO ").Append(BracketFormat.FormatName(IdentifierQuoter2.Unquote(renameSpec.GetNewColumn().GetName(), BracketFormat)));
                                result = text.ToString();
                            }
                        }
                        else
                        {
                            // For a table rename, only the new table is printed after " RENAME ",
                            // through PrintField with the bracket template.
                            ColumnCondition renameTable = (ColumnCondition)action;
                            TextBuilder text2 = new TextBuilder();
                            text2.Append(" RENAME ");
                            text2.Append(this.PrintField(renameTable.GetTable()));
                            result = text2.ToString();
                        }
                    }
                    else
                    {
                        // A drop must carry exactly one column; zero or several columns raise
                        // SinkException before any text is built.
                        if (items.GetCount() != 1)
                        {
                            throw new SinkException("SQLAnywhere", "Drop column action must have one column definition.");
                        }
                        TextBuilder text3 = new TextBuilder();
                        text3.Append(" DROP");
                        ColumnDefinition2 column = items.GetAt(0);
                        text3.Append(" ").Append(BracketFormat.FormatName(IdentifierQuoter2.Unquote(column.Name, BracketFormat)));
                        result = text3.ToString();
                    }
                }
                else
                {
                    // An alter must also carry exactly one column definition.
                    if (items.GetCount() != 1)
                    {
                        throw new SinkException("SQLAnywhere", "Alter column action must have one column definition.");
                    }
                    TextBuilder text4 = new TextBuilder();
                    text4.Append(" ALTER");
                    ColumnDefinition2 column2 = items.GetAt(0);
                    text4.Append(" ").Append(BracketFormat.FormatName(IdentifierQuoter2.Unquote(column2.Name, BracketFormat)));
                    // The type text comes from the column's data type, length and scale; for
                    // example " ALTER [price] " followed by that formatted type.
                    text4.Append(" ").Append(ColumnTypeFormatter.FormatType(column2.DataType, column2.Length, column2.Scale));
                    result = text4.ToString();
                }
            }
            return result;
        }


        /// <summary>
        /// Without a limit the result is an empty string and any offset is ignored. The offset is
        /// parsed as an int with default 0 and shifted to a 1-based start: limit 10 with offset 20
        /// gives "TOP 10 START AT 21 ", while offset 0 gives just "TOP 10".
        /// </summary>
        public override string RenderLimit(ExpressionBase limit, ExpressionBase offset)
        {
            TextBuilder text = new TextBuilder();
            bool flag = limit != null;
            if (flag)
            {
                text.Append("TOP ").Append(limit.Evaluate().AsString(""));
                flag = (offset != null);
                if (flag)
                {
                    int start = StringUtil.ParseInt(offset.Evaluate().AsString(""), 0);
                    flag = (start > 0);
                    if (flag)
                    {
                        start++;
                        text.Append(" START AT ").Append((object)start).Append(" ");
                    }
                }
            }
            string result = text.ToString();
            return result;
        }


        private string PrintField(QueryField field)
        {
            // A fresh printer is created on each call and given the bracket template, so table
            // names print in the same bracket form as column names.
            FormulaPrinter printer = FormulaPrinter.Create();
            printer.SetTemplate(BracketFormat);
            string printed = printer.Print(field);
            return printed;
        }


        /// <summary>
        /// Shared "[{0}]" template. SqlAnywhereProvider.QuoteFormat copies this reference when that
        /// class is initialized.
        /// </summary>
        public static ReplacementTemplate BracketFormat = new ReplacementTemplate("[{0}]", "?", false, true, false, false, false);


    }
}
