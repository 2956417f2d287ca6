/*
 * Renders and parses SQLite-specific parts of SQL on top of SqlDialect2: ALTER TABLE actions,
 * quote escaping, the NEGATE routine and column sources. Adding a column is accepted. Altering or
 * dropping a column throws SinkException, both when parsing in ToOrderBy and when rendering in
 * RenderAlterAction. Printer-based rendering uses the shared static template, and every case not
 * handled here falls through to the base class.
 */
namespace QueryEngine
{
    /// <summary>
    /// Sqlite dialect implementation.
    /// </summary>
    internal class NativeSqliteDialect : SqlDialect2
    {
        /// <summary>
        /// Shared by all instances; installed on each printer made in RenderTableRef and
        /// RenderFunction, and passed to ColumnTypeFormatter.t for ADD.
        /// </summary>
        private static ReplacementTemplate template = ReplacementTemplate.fea;

        public override string RenderAlterAction(QueryNodeBase action)
       {
         QueryNode node;
            ColumnList<ColumnDefinition2> columns;
            TextBuilder builder;
            // Only a QueryNode is examined. Any other action, and a QueryNode whose kind is not
            // Add, Alter or Drop, is rendered by the base class.
            bool skip = !((object)action is QueryNode);
            if (!skip)
            {
                node = (QueryNode)(object)action;
                columns = node.GetItems();
                skip = !(ActionKind.Add == node.GetKind());
                if (!skip)
            {
                
                builder=new TextBuilder();
                builder.NV(" ADD");
                // An ADD renders a single column, so exactly one column definition is required.
                if (columns.C() != 1)
                {
                    throw new SinkException("NativeSqliteDialect", "Add column action must have one column definition.");
                }
                builder.NV(ColumnTypeFormatter.t(columns.t(0), NativeSqliteDialect.template));
                return builder.ToString();
            }

            skip = !(ActionKind.Alter == node.GetKind());
            if (!skip)
            {
                throw new SinkException("NativeSqliteDialect", "The Sqlite does not support alter column action.");
            }

            skip = !(ActionKind.Drop == node.GetKind());
            if (!skip)
            {
                throw new SinkException("NativeSqliteDialect", "The Sqlite does not support drop column action.");
            }
        }
        return base.RenderAlterAction(action);
        }
        /// <summary>
        /// Only peeks at the next token, and only ADD is consumed. After ADD, one column definition
        /// is parsed by ToJoin and wrapped in a ScanNode. ALTER and DROP throw, and any other token
        /// is left unread for the base class.
        /// </summary>
        public override QueryNodeBase ToOrderBy(TokenReader reader)
        {
          SqlToken token;
            ColumnList<ColumnDefinition2> columns;
            QueryNodeBase node;
            token=reader.PeekToken();
            bool skip=!token.TextEquals("ADD");
            if (!skip)
            {
                reader.ReadToken();
                columns = new ColumnList<ColumnDefinition2>();
                columns.Add(this.ToJoin(reader));
                node = new ScanNode(columns, false, false);
                return node;
            }

            skip = !token.TextEquals("ALTER");
            if (!skip)
            {
                throw new SinkException("NativeSqliteDialect", "The Sqlite does not support alter column action.");
            }

            skip = !token.TextEquals("DROP");
            if (!skip)
            {
                throw new SinkException("NativeSqliteDialect", "The Sqlite does not support drop column action.");
            }
            return base.ToOrderBy(reader);
        }
        /// <summary>
        /// Doubles each occurrence of the closing quote's first character and adds no surrounding
        /// quotes: with " as the quote, a"b becomes a""b. When StringUtil.yv holds for the text, or
        /// either quote is an empty string, the text is returned unchanged. If either quote is
        /// null, both become ".
        /// </summary>
        public override string RenderConcat(string text, string openQuote, string closeQuote)
        {
            char open;
            char close;
TextBuilder builder;
            char current;
            bool flag;
            string result;
            flag = !StringUtil.yv(text);
            if (!flag)
            {
                result = text;
                return result;
            }
            flag = ((openQuote == null || openQuote.Length != 0) && (closeQuote == null || !(0 == closeQuote.Length)));
            if (!flag)
            {
                result = text;
                return result;
            }

            flag=(openQuote != null && !(null == closeQuote));
            if (!flag)
            {
                openQuote = "\"";
                closeQuote = "\"";
            }

            // Only the first character of each quote is used, and the opening character is not
            // escaped.
            open=openQuote[0];
            close=closeQuote[0];
            builder = new TextBuilder();

            for (int index = 0; index < text.Length; index++)
            {
            current=text[index];

            flag=(current==close);
            if (flag)
            {
                builder.NV(current);
            }

              builder.NV(current);
            }

            result = builder.ToString();
            return result;
        }

        public override string RenderTableRef(ExpressionBase expression)
        {
            RoutineReference routine;
            FormulaPrinter printer;
            string result;
            string text;
            bool skip = !((object)expression is RoutineReference);
            if (!skip)
            {
                routine = (RoutineReference)(object)expression;
                // Only a routine whose name matches NEGATE via StringUtil.Qn gets the
                // template-based rendering.
                skip = !StringUtil.Qn(routine.h(), "NEGATE");
                if (!skip)
                {
                    printer=FormulaPrinter.M(this);
                    printer.MM(NativeSqliteDialect.template);
                    text=ColumnTypeFormatter.h(routine, printer);
                    result = text;
                    return result;
                }
}
            return base.RenderTableRef(expression);
        }
        /// <summary>
        /// Prints the source through a printer carrying the same template, so quoting matches the
        /// other renderers here.
        /// </summary>
        public override string RenderFunction(ColumnSource source)
{
  FormulaPrinter printer=FormulaPrinter.M(this);
    printer.MM(NativeSqliteDialect.template);
    printer.g(source);
    string sql=printer.p();
    return sql;
}
    }
}
