/*
 * Parses the tail of an ALTER TABLE statement into one alteration kind, a set of flags and a list
 * of column definitions, and stores the target table in the inherited table fields. The parsing
 * constructor reads TABLE, an optional IF EXISTS and a qualified name, then hands the rest to
 * ParseAlteration, which fills alterOption, items and the remaining flags. Clone builds an empty
 * instance and copies all state through CopyFrom, where the base class copies the shared fields
 * before this class copies its own.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// ALTER TABLE statement: adds, drops or alters columns of a table.
    /// <p>
    /// 继承: {@link ISqlExpression}
    /// </summary>
    internal class AlterTableStatement : ISqlExpression
    {
        /// <summary>
        /// Add, Drop or Alter, chosen by the first keyword after the table name; the
        /// connection-only constructor leaves it unset until CopyFrom assigns it.
        /// </summary>
        private AlterOption alterOption;
        private bool ifExists = false;
        /// <summary>
        /// Set only by ADD ... IF NOT EXISTS, which then allows a single column definition rather
        /// than a parenthesised list.
        /// </summary>
        private bool ifNotExists=false;
        /// <summary>
        /// True only when ADD is followed by the COLUMN keyword; DROP and ALTER require COLUMN but
        /// leave this false.
        /// </summary>
        private bool isColumn = false;
        /// <summary>
        /// Set from IF EXISTS after DROP COLUMN, and kept apart from ifExists, which belongs to the
        /// table.
        /// </summary>
        private bool dropIfExists=false;
        /// <summary>
        /// For ADD and ALTER this holds full definitions; for DROP each entry carries only the
        /// dropped column's name.
        /// </summary>
        private ExpressionList<ColumnDefinition> items=new ExpressionList<ColumnDefinition>() ;

        public AlterTableStatement(IQueryTranslator connection) : base(connection) { }

        /// CTOR.
        ///
        /// @param parser the parsing strand containing the alter table SQL
        ///                 fragment.
        /// @param connection reference to this <code>SQL</code> object's underlying
        ///          database connection.
        public AlterTableStatement(AggregateFormatter parser, IQueryTranslator connection) : base(connection)
        {
            parser.Expect("TABLE");
            ifExists = ParameterKind.ParseIfExists(parser);
            string[] parts = ParameterKind.ParseQualifiedName(parser);
            // The qualified name parser yields three parts: the last is the table name and the
            // first two are its qualifiers. The table name also serves as the alias of the
            // reference.
            tableName = parts[2];
            table = new TableReference2(parts[0], parts[1], tableName, tableName);
            ParseAlteration(parser);
        }

        public override void Accept(IVisitor visitor)
        {
        }

        public AlterOption GetNames()
        {
            return this.alterOption;
        }

        public ExpressionList<ColumnDefinition> GetItems() {
            return this.items;
        }

        public bool HasIfExists()
        {
            return this.ifExists;
        }

        public bool HasIfNotExists()
        {
            return this.ifNotExists;
        }

        public bool IsDropIfExists()
        {
            return this.dropIfExists;
        }

        public bool IsColumn()
        {
            return this.isColumn; 
        }

        public override object Clone()
        {
             // The connection is passed as null here because CopyFrom restores it from the source.
             AlterTableStatement copy = new AlterTableStatement(null ) ;
            copy.CopyFrom(this);
            return copy;
        }

        protected override void CopyFrom(ISqlExpression other)
        {
            base.CopyFrom(other);

            AlterTableStatement source =(AlterTableStatement) other ;

            this.alterOption = source.alterOption;
            this.ifExists = source.ifExists;
            this.ifNotExists = source.ifNotExists;
            this.isColumn = source.isColumn;
            this.dropIfExists = source.dropIfExists;
            // Items are cloned entry by entry, so the copy's list can change without touching the
            // source's; the flags and the option are plain values.
            this.items = source.items == null ? null : (ExpressionList<ColumnDefinition>)source.items.Clone();
        }

        private void ParseAlteration(AggregateFormatter parser)
        {

            SqlToken token = parser.Peek();
            ColumnDefinition column;
            ExpressionList<NamedExpression> dropped;

            if (token.Equals("ADD"))
            {
                this.alterOption = AlterOption.Add;
                parser.Advance();
                token = parser.Peek();
                if (token.Equals("COLUMN"))
                {
                    parser.Advance();
                    token = parser.Peek();
                    this.isColumn = true;
                }
                
                if (token.Equals("IF"))
                {
                    parser.Advance();
                    parser.Expect("NOT");
                    parser.Expect("EXISTS");
                    this.ifNotExists = true;
                    column = ParameterKind.ParseColumnDefinition(parser);
                    this.items.Add(column);
                }
                else if (token.Equals(SqlToken.OpenParen))
                {
                    ParameterKind.ParseColumnDefinitions(parser, this.items);
                }
                else
                {
                    column = ParameterKind.ParseColumnDefinition(parser);
                    this.items.Add(column);
                }
            }
            else if (token.Equals("DROP"))
            {
                this.alterOption = AlterOption.Drop;
                parser.Advance();
                parser.Expect("COLUMN");
                this.dropIfExists = ParameterKind.ParseIfExists(parser);
                token = parser.Peek();
                // A parenthesised list is read between the brackets and must end with a close
                // paren; without one, the columns are read from the current token onward.
                if (token.Equals(SqlToken.OpenParen))
                {
                    parser.Advance();
                    dropped = ParameterKind.ParseColumns(parser, this);
                    parser.Expect(SqlToken.CloseParen.Text);
                }
                else
                {
                    dropped = ParameterKind.ParseColumns(parser, this);
                }
                foreach (NamedExpression item in dropped)
                {
                    // Dropped names are wrapped in bare ColumnDefinition objects, so all three
                    // alteration kinds share one items list.
                    column = new ColumnDefinition();
                    column.name = item.Name();
                    this.items.Add(column);
                }
            }
            else if (token.Equals("ALTER"))
            {
                this.alterOption = AlterOption.Alter;
                parser.Advance();
                parser.Expect("COLUMN");
                column = ParameterKind.ParseColumnDefinition(parser);
                this.items.Add(column);
            }
            else
            {
                /// an invalid object...
                throw parser.Error(ErrorFactory2.Create("Unrecognized keyword: {0}",token.Text));
            }
        }
    }
}
