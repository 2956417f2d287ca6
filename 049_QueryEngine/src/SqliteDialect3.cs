/*
 * A second SQLite dialect on top of SqlDialect2 that parses and renders column definitions,
 * primary-key clauses and ALTER COLUMN actions, quoting identifiers through quoteTemplate. ToJoin
 * reads a column name, a type with up to two aliases, and optional PRIMARY and NOT markers into a
 * ColumnDefinition2. RenderColumnDefinition writes such a definition back, and RenderList gathers
 * the columns marked by PRIMARY into one PRIMARY KEY clause. RenderConcat escapes closing quotes
 * inside a name before it is passed to the template.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Sqlite dialect implementation.
    /// </summary>
    internal class SqliteDialect3 : SqlDialect2
    {
        /// <summary>
        /// The first two entries of quoteTemplate.Z() are the quote pair given to RenderConcat, and
        /// quoteTemplate.n() is applied to every escaped name rendered here.
        /// </summary>
        private static ReplacementTemplate quoteTemplate = new ReplacementTemplate("\"{0}\"", "@{0}", true, false, true, true, false);

        /// <summary>
        /// Same rules as NativeSqliteDialect.RenderConcat: each closing-quote character is doubled,
        /// and " is used when either quote is null.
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

open =openQuote[0];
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

        /// <summary>
        /// The action is cast straight to QueryNode, so any other type throws InvalidCastException.
        /// Only Alter is rendered, as " ALTER COLUMN" followed by the first column written with "
        /// SET DATA TYPE". Every other kind returns null.
        /// </summary>
        public override string RenderAlterAction(QueryNodeBase action)
      {
           
          QueryNode node;

            node = (QueryNode)(object)action;
            bool skip = !(ActionKind.Alter == node.GetKind());
            if (!skip)
            {
                 AlterAction alter;
                TextBuilder builder;
                alter=new SqliteDialect3.AlterAction();
                builder=new TextBuilder();
                builder.NV(" ALTER COLUMN");
                alter.Kind=ActionKind.Alter;
                builder.NV(this.RenderColumnDefinition(node.GetItems().t(0), alter));
                return builder.ToString();
            }
            return null;
        }
        public override string RenderJoin(ColumnDefinition2 column)
        {
           string result;
            result=this.RenderColumnDefinition(column, null);
            return result;
        }
        /// <summary>
        /// Writes the name, the optional SET DATA TYPE, the type, then NOT NULL, the k text and
        /// DEFAULT with C. NOT NULL is written when fez is false or G is true, which covers columns
        /// that ToJoin saw with NOT or PRIMARY. column.k must not be null, because Equals is called
        /// on it.
        /// </summary>
        private string RenderColumnDefinition(ColumnDefinition2 column, SqliteDialect3.AlterAction alter)
        {
          string[] quotes;
            TextBuilder builder;
            quotes = quoteTemplate.Z();
            builder = new TextBuilder();
            builder.NV(" ").NV(quoteTemplate.n(this.RenderConcat(column.u, quotes[0], quotes[1])));
            builder.NV(((alter==null||!(alter.Kind== ActionKind.Alter))?"":" SET DATA TYPE"));
            builder.NV(" ").NV(ColumnTypeFormatter.k(column.fey, column.o, column.i));
            
            bool flag=(column.fez&&!column.G);
            if (!flag)
            {
                builder.NV(" NOT NULL");
            }

            flag=column.k.Equals("");
            if (!flag)
            {
                builder.NV(" ").NV(column.k);
            }

            flag=StringUtil.yv(column.C);
            if (!flag)
            {
                builder.NV(" DEFAULT ").NV(column.C);
            }
            return builder.ToString();
}
        /// <summary>
        /// Reads the column name token, then the type name; the type's first alias goes to o and
        /// the second to i. A following PRIMARY sets G and a following NOT sets fez to false. Each
        /// marker token is read, and the reader's Prepend is then called with KEY or NULL.
        /// </summary>
        public override ColumnDefinition2 ToJoin(TokenReader reader)
{SqlToken token;
            ColumnDefinition2 column;
            NameWithAliases typeName;
            token=reader.ReadToken();
            column = new ColumnDefinition2();
            column.u=this.RenderType(token);
            typeName = ColumnTypeFormatter.M(reader, null);
            column.fey=typeName.GetName();
            bool flag = typeName.GetAliases().Length >= 1;
            if (flag)
            {
                column.o = typeName.GetAliases()[0];
            }

            flag = typeName.GetAliases().Length >= 2;
            if (flag)
            {
                column.i = typeName.GetAliases()[1];
            }

            token=reader.PeekToken();
            flag=token.TextEquals("PRIMARY");
            if (flag)
            {
                reader.ReadToken();
                reader.Prepend("KEY");
                column.G=true;
            }

            token=reader.PeekToken();
            flag=token.TextEquals("NOT");
            if (flag)
            {
                reader.ReadToken();
                reader.Prepend("NULL");
                column.fez=false;
            }

            return column;
        }
        /// <summary>
        /// Lists the quoted names of all columns with G set, comma-separated in list order. Columns
        /// id (G), name and region (G) give PRIMARY KEY(id, region), with each name quoted. When no
        /// column has G set, the base class renders the list.
        /// </summary>
        public override string RenderList(ColumnList<ColumnDefinition2> columns)
{
  string[] quotes;
            ItemSequence<ColumnDefinition2> enumerator;
            TextBuilder builder;
            string result;
            quotes = quoteTemplate.Z();
            builder = new TextBuilder();
            enumerator=columns.n();

            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnDefinition2 column = enumerator.Current;

                    if (!column.G)
                    {
                        continue;
                    }

                    if (builder.k() > 0)
                    {
                        builder.NV(", ");
                    }

                    builder.NV(quoteTemplate.n(this.RenderConcat(column.u, quotes[0], quotes[1])));
                }
            }
            finally
            {
            // The enumerator is disposed even when rendering a name throws.
            if (enumerator != null) ((System.IDisposable)enumerator).Dispose();
            }
            result = (builder.k() > 0) ? "PRIMARY KEY(" + builder + ")" : base.RenderList(columns);
            return result;
        }
            /// <summary>
            /// Renders a NEGATE routine through a printer using quoteTemplate; other expressions go
            /// to the base class.
            /// </summary>
            public override string RenderTableRef(ExpressionBase expression)
            {
                RoutineReference routine;
                FormulaPrinter printer;
                string result, text;
                bool skip = !((object)expression is RoutineReference);
                if (!skip)
                {
                    routine = (RoutineReference)(object)expression;
                    skip = !StringUtil.Qn(routine.h(), "NEGATE");
                    if (!skip)
                    {
                       printer = FormulaPrinter.M(this);
                        printer.MM(quoteTemplate);
                        text=ColumnTypeFormatter.h(routine, printer);
                        result = text;
                        return result; 
                    }
}
                return base.RenderTableRef(expression);
        }
        /// <summary>
        /// Carries only the action kind into RenderColumnDefinition, where Alter adds SET DATA
        /// TYPE; RenderJoin passes null instead.
        /// </summary>
        internal sealed class AlterAction
{
  
    public ActionKind  Kind;

    public AlterAction()
    {
    }
        }
    }
}
