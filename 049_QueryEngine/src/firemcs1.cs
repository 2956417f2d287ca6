/*
 * Parses the tail of an ALTER TABLE statement and of a VIEW definition into statement nodes. Each
 * constructor takes a TokenReader and a dialect and sets the inherited schema and table fields
 * from the parsed name. For ALTER TABLE, the dialect's ToOrderBy gets the first try at the
 * operation. The built-in ParseOperation is used when the dialect is null or gives back nothing
 * usable. Both classes clone through GetValue, which builds a bare instance and fills it with
 * CopyFrom.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Holds one ALTER TABLE statement. The target name goes into the inherited schema and table
    /// fields, and the single change to apply is kept in operation as one of several node types.
    /// </summary>
    internal class AlterTableStatement2 : IQueryNode
    {
        /// <summary>
        /// Holds whatever NodeParser.Y returned right after the table keyword. It is unrelated to
        /// the per-column IF NOT EXISTS flag that ParseOperation passes to ScanNode.
        /// </summary>
        private bool hasIfNotExists = false;
        /// <summary>
        /// The parsed change. ParseOperation returns JoinNode, ExpressionNode, ScanNode,
        /// DropColumnSpec, ReferenceDefinition, OrderNode, RenameColumnSpec or RenameTableAction,
        /// and a dialect may supply its own type.
        /// </summary>
        private QueryNode operation;

        public AlterTableStatement2(SqlDialect2 db) : base(db)
        {
        }

        /// <summary>
        /// Builds a node directly from a flag and an operation, with no dialect and no table or
        /// schema set.
        /// </summary>
        public AlterTableStatement2(bool isTemp, QueryNode type) : base(null)
        {
            this.hasIfNotExists = isTemp;
            this.operation = type;
        }
        
        /// <summary>
        /// Parses the name first, then the operation, so the tokenizer must be positioned at the
        /// table name when this runs.
        /// </summary>
        public AlterTableStatement2(TokenReader tokenizer, SqlDialect2 db) : base(db)
        {
            tokenizer.Prepend("TABLE");
            this.hasIfNotExists = NodeParser.Y(tokenizer);
            QueryField l_tName = NodeParser.qB(tokenizer, base.dialect);
            // The last part of the qualified name becomes schema and is used for both trailing
            // arguments of the rebuilt QueryField.
            this.schema = l_tName.GetColumnName();
            this.table = new QueryField(l_tName.GetSchemaName(), l_tName.GetTableName(), this.schema, this.schema);
        
            // First let the dialect parse its own operation.
            if (db != null)
            {
                // The `as` cast turns any non-QueryNode result into null, so an unrelated dialect
                // result also falls through to ParseOperation.
                this.operation = db.ToOrderBy(tokenizer) as QueryNode;
            }
            
            // Otherwise parse one of the standard operations.
            if (null == this.operation)
            {
                this.operation = this.ParseOperation(tokenizer);
            }
        }
        
        public override void Accept(IVisitor visitor)
        {
        }
        
        public bool HasIfNotExists()
        {
            return this.hasIfNotExists;
        }
        
        public QueryNode GetOperation()
        {
            return this.operation;
        }
        
        public void SetOperation(QueryNode value)
        {
            this.operation = value;
        }
        
        /// <summary>
        /// The copy is built with a null dialect, so any dialect state comes only from
        /// base.CopyFrom.
        /// </summary>
        public override object GetValue()
        {
            AlterTableStatement2 l_result = new AlterTableStatement2(null);
            l_result.CopyFrom(this);
            return l_result;
        }
        
        protected override void CopyFrom(IQueryNode template)
        {
            base.CopyFrom(template);
            
            AlterTableStatement2 l_template = (AlterTableStatement2)template;
            this.hasIfNotExists = l_template.hasIfNotExists;
            this.operation = l_template.operation;
        }
        
        /// <summary>
        /// Looks at the leading keyword without consuming it and branches on ADD, DROP, ALTER or
        /// RENAME. Any other keyword reaches the final throw with that token still unread.
        /// </summary>
        private QueryNode ParseOperation(TokenReader tokenizer)
        {
            bool l_hasIfNotExists = false;
            bool l_isAlterColumnFirst = false;
            bool l_isAlterDropColumn = false;
            ColumnList<ColumnDefinition2> l_columns = new ColumnList<ColumnDefinition2>();
            SqlToken l_keyword = tokenizer.PeekToken();
            if (l_keyword.TextEquals("ADD"))
            {
                tokenizer.ReadToken();  // Expecting the ADD keyword
                l_keyword = tokenizer.PeekToken();
                if (l_keyword.TextEquals("COLUMN"))
                {
                    tokenizer.ReadToken();  // Expecting the COLUMN keyword
                    l_keyword = tokenizer.PeekToken();
                    // Set only when the optional COLUMN keyword follows ADD. The branches below
                    // form one else-if chain, so after ADD COLUMN the FOREIGN, CONSTRAINT,
                    // PRIMARY, UNIQUE and CHECK keywords are not tested and the next token goes to
                    // the column path.
                    l_isAlterColumnFirst = true;
                }
                else if (l_keyword.TextEquals("FOREIGN"))
                {
                    tokenizer.ReadToken();  // Expecting the FOREIGN keyword
                    tokenizer.Prepend("KEY");
                    tokenizer.Prepend(SqlToken.OpenParen.text);
                    // NodeParser.t reads both column lists. The JoinNode pairs the local columns,
                    // the referenced table from NodeParser.Z and the referenced columns.
                    ColumnList<ColumnBase> l_columnNames = NodeParser.t(tokenizer, this);
                    tokenizer.Prepend(SqlToken.CloseParen.text);
                    tokenizer.Prepend("REFERENCES");
                    QueryField l_tableName = NodeParser.Z(tokenizer, base.dialect);
                    tokenizer.Prepend(SqlToken.OpenParen.text);
                    ColumnList<ColumnBase> l_referentColumns = NodeParser.t(tokenizer, this);
                    tokenizer.Prepend(SqlToken.CloseParen.text);
                    return new JoinNode(l_columnNames, l_tableName, l_referentColumns);
                }
                else if (l_keyword.TextEquals("CONSTRAINT"))
                {
                    tokenizer.ReadToken();  // Expecting the CONSTRAINT keyword
                    // A named constraint keeps its name in the ExpressionNode. The unnamed
                    // PRIMARY, UNIQUE and CHECK forms below build an ExpressionNode from the
                    // constraint alone, without consuming their keyword first.
                    QueryField l_constraintName = NodeParser.Z(tokenizer, base.dialect);
                    NodeOperation l_constraint = NodeParser.qV(tokenizer, this);
                    return new ExpressionNode(l_constraintName, l_constraint);
                }
                else if (l_keyword.TextEquals("PRIMARY") || l_keyword.TextEquals("UNIQUE") || l_keyword.TextEquals("CHECK"))
                {
                    NodeOperation l_constraint = NodeParser.qV(tokenizer, this);
                    return new ExpressionNode(l_constraint);
                }
                
                // ALTER TABLE <table-name> ADD [COLUMN] (<type>, ...)
                if (l_keyword.Equals(SqlToken.OpenParen))
                {
                    // NodeParser.Y fills l_columns with the whole parenthesized list. IF NOT
                    // EXISTS is only checked in the single-column branch, so this form always
                    // passes false for it.
                    NodeParser.Y(tokenizer, l_columns, base.dialect);
                }
                else
                {
                    // Only here, for a single column, is l_hasIfNotExists set, after IF is
                    // consumed.
                    if (l_keyword.TextEquals("IF"))
                    {
                        tokenizer.ReadToken();  // Expecting the IF keyword
                        tokenizer.Prepend("NOT");
                        tokenizer.Prepend("EXISTS");
                        l_hasIfNotExists = true;
                    }
                    
                    // Pull out first column specification
                    ColumnDefinition2 columnType = base.dialect != null ? 
                            base.dialect.ToJoin(tokenizer) : null;
                    // This is the same dialect-first pattern as the constructor: the built-in
                    // NodeParser.qS runs only when the dialect is null or ToJoin returns null.
                    if (null == columnType)
                    {
                        columnType = NodeParser.qS(tokenizer, base.dialect);
                    }
                    l_columns.Add(columnType);
                }
                
                // ScanNode receives one or more columns, whether COLUMN was written, and the IF
                // NOT EXISTS flag. For example, ADD COLUMN IF NOT EXISTS x INT gives one column,
                // true and true.
                return new ScanNode(l_columns, l_isAlterColumnFirst, l_hasIfNotExists);
            }
            else if (l_keyword.TextEquals("DROP"))
            {
                tokenizer.ReadToken();  // Expecting the DROP keyword
                // The token after DROP is consumed here, so the error below reports that token,
                // not DROP.
                SqlToken l_dropType = tokenizer.ReadToken();
                if (l_dropType.TextEquals("COLUMN"))
                {
                    // The result of NodeParser.Y is what DropColumnSpec receives as its flag.
                    l_isAlterDropColumn = NodeParser.Y(tokenizer);
                    
                    // Pull out the column names to drop
                    l_keyword = tokenizer.PeekToken();
                    ColumnList<ColumnBase> l_columnNames;
                    // Both the parenthesized and the bare forms read names through NodeParser.t.
                    // Only the opening parenthesis is consumed here by ReadToken.
                    if (l_keyword.Equals(SqlToken.OpenParen))
                    {
                        tokenizer.ReadToken();
                        l_columnNames = NodeParser.t(tokenizer, this);
                        tokenizer.Prepend(SqlToken.CloseParen.text);
                    }
                    else
                    {
                        l_columnNames = NodeParser.t(tokenizer, this);
                    }
                    foreach (ColumnBase l_columnName in l_columnNames)
                    {
                        // Each dropped column becomes an otherwise empty ColumnDefinition2 that
                        // carries only the name's alias in qualifier.
                        ColumnDefinition2 l_column = new ColumnDefinition2();
                        l_column.qualifier = l_columnName.GetAlias();
                        l_columns.Add(l_column);
                    }
                    
                    return new DropColumnSpec(l_columns, l_isAlterDropColumn);
                }
                else if (l_dropType.TextEquals("CONSTRAINT"))
                {
                    QueryField l_constraintName = NodeParser.Z(tokenizer, base.dialect);
                    // DROP CONSTRAINT carries only the constraint name.
                    return new ReferenceDefinition(l_constraintName);
                }
                throw tokenizer.CreateError(ErrorFactory2.h("Unrecognized keyword: {0}", new object[] { l_dropType.text }));
            }
            else if (l_keyword.TextEquals("ALTER"))
            {
                tokenizer.ReadToken();  // Expecting the ALTER keyword
                tokenizer.Prepend("COLUMN");
                // ALTER parses exactly one column definition with NodeParser.qS and wraps it in a
                // one-element list for OrderNode.
                ColumnDefinition2 l_column = NodeParser.qS(tokenizer, base.dialect);
                l_columns.Add(l_column);
                return new OrderNode(l_columns);
            }
            else if (l_keyword.TextEquals("RENAME"))
            {
                tokenizer.ReadToken();  // Expecting the RENAME keyword
                l_keyword = tokenizer.PeekToken();
                // COLUMN is only peeked here. The source and target names are then taken as the
                // raw text of single tokens, so a qualified column name is not supported in this
                // form.
                if (l_keyword.TextEquals("COLUMN"))
                {
                    tokenizer.Prepend("COLUMN");
                    string l_from = tokenizer.ReadToken().text;
                    tokenizer.Prepend("TO");
                    string l_to = tokenizer.ReadToken().text;
                    return new RenameColumnSpec(new ResultColumn(l_from), new ResultColumn(l_to));
                }
                else
                {
                    // Any other word after RENAME is treated as a table rename. The new name is
                    // rebuilt with the three-part QueryField constructor.
                    tokenizer.Prepend("TO");
                    QueryField l_tableName = NodeParser.qB(tokenizer, base.dialect);
                    return new RenameTableAction(new QueryField(l_tableName.GetSchemaName(), l_tableName.GetTableName(),
                            l_tableName.GetColumnName()));
                }
            }
            throw tokenizer.CreateError(ErrorFactory2.h("Unrecognized keyword: {0}", new object[] { l_keyword.text }));
        }
    }

    /// <summary>
    /// Holds a view definition: an optional LOCAL flag, the view name in the inherited table and
    /// schema, an optional column list and the defining select query.
    /// </summary>
    internal class ViewStatement : IQueryNode
    {
        private bool isLocal = false;
        private ColumnList<ColumnBase> columns = null;
        private ColumnSource selectQuery = null;

        /// <summary>
        /// Private so that only GetValue creates an instance that skips parsing.
        /// </summary>
        private ViewStatement(SqlDialect2 db) : base(db)
        {
        }
        
        public ViewStatement(TokenReader tokenizer, SqlDialect2 db) : base(db)
        {
            this.ParseView(tokenizer);
        }
        
        private void ParseView(TokenReader tokenizer)
        {
            SqlToken l_keyword = tokenizer.PeekToken();
            // LOCAL is optional and must come before the view name.
            if (l_keyword.TextEquals("LOCAL"))
            {
                this.isLocal = true;
                tokenizer.ReadToken();  // Expecting the LOCAL keyword
            }
            
            tokenizer.Prepend("VIEW");
            this.table = NodeParser.Z(tokenizer, base.dialect);
            // schema is the last part of the name returned by NodeParser.Z.
            this.schema = this.table.GetColumnName();

            l_keyword = tokenizer.PeekToken();
            // The column list is optional. When present, its opening parenthesis is consumed and
            // NodeParser.R reads the names.
            if (l_keyword.Equals(SqlToken.OpenParen))
            {
                tokenizer.ReadToken();
                this.columns = NodeParser.R(tokenizer, this);
                tokenizer.Prepend(SqlToken.CloseParen.text);
            }
            
            tokenizer.Prepend("AS");
            // Everything after AS is handed to NodeParser.qy as the view's query.
            this.selectQuery = NodeParser.qy(tokenizer, base.dialect);
        }
        
        public override void Accept(IVisitor visitor)
        {
        }
        
        public override object GetValue()
        {
            // Unlike AlterTableStatement2, the copy keeps this instance's dialect.
            ViewStatement l_result = new ViewStatement(base.dialect);
            l_result.CopyFrom(this);
            return l_result;
        }
        
        protected override void CopyFrom(IQueryNode template)
        {
            base.CopyFrom(template);
            ViewStatement l_template = (ViewStatement)template;
            // The copy takes the template's column list and query through the getters, so both
            // nodes refer to the same objects.
            this.columns = l_template.GetColumns();
            this.isLocal = l_template.IsLocal();
            this.selectQuery = l_template.GetSelectQuery();
        }
        
        public override ColumnList<ColumnBase> GetColumns()
        {
            return this.columns;
        }
        
        public bool IsLocal()
        {
            return this.isLocal;
        }
        
        public ColumnSource GetSelectQuery()
        {
            return this.selectQuery;
        }
    }

}
