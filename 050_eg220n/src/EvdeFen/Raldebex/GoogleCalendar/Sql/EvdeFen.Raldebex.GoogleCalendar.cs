/*
 * Models parsed SQL statements and expressions as objects that a token-driven parser builds and
 * that later steps clone, evaluate and visit. Most statement classes read their own tokens in a
 * constructor that takes a SqlTokenizer. They use Peek to look ahead without consuming and Next or
 * Expect to consume, and they store their target in the inherited table and tableName fields. Most
 * statements clone by creating an instance with a null ParserContext and then calling CopyFrom,
 * and each CopyFrom override runs the base version before copying its own fields. Expression
 * classes carry a name and alias, and FunctionCall derives a default alias from its name and
 * arguments.
 */
namespace EvdeFen.Raldebex.GoogleCalendar.Sql {
    /// <summary>
    /// Logical NOT over one inner expression; the inner may be any SqlExpression, but
    /// simplification, visiting and deep cloning only reach it when it is a SqlCondition.
    /// </summary>
    internal sealed class NotCondition : SqlCondition {
        private readonly SqlExpression inner;
        public NotCondition(SqlExpression inner) {
            this.inner = inner;
        }
        public override bool IsNegation() {
            return true;
        }
        /// <summary>
        /// Only a condition inner can be simplified; any other expression is left untouched.
        /// </summary>
        public override void Simplify() {
            if (inner is SqlCondition) {
                ((SqlCondition)inner).Simplify();
            }
        }
        public override bool CanEvaluate() {
            return inner.CanEvaluate();
        }
        /// <summary>
        /// Negates only Boolean-typed results: an inner value of TRUE yields FALSE, and anything
        /// else of Boolean type yields TRUE. A non-evaluable inner or a non-Boolean result yields
        /// SQL NULL instead of a Boolean.
        /// </summary>
        public override SqlValue Evaluate() {
            if (inner.CanEvaluate()) {
                SqlValue value = inner.Evaluate();
                if (value.GetDataType() == SqlDataType.Boolean) {
                    bool result = false;
                    // A failed conversion leaves result false, so the negation comes out as TRUE
                    // rather than throwing.
                    try {
                        result = value.ToBoolean(false);
                    } catch (System.Exception) {
                    }
                    if (result) {
                        return new SqlValue(SqlDataType.Boolean, "FALSE");
                    }
                    return new SqlValue(SqlDataType.Boolean, "TRUE");
                }
            }
            return SqlValue.Null();
        }
        /// <summary>
        /// The visitor is passed straight to the inner condition, so the NOT node itself is not
        /// visited; a non-condition inner is skipped.
        /// </summary>
        public override void Accept(ISqlVisitor visitor) {
            if (inner is SqlCondition) {
                ((SqlCondition)inner).Accept(visitor);
            }
        }
        public SqlExpression Inner() {
            return inner;
        }
        /// <summary>
        /// A condition inner is cloned deeply, so the copy can be simplified without touching the
        /// source; any other inner expression object is shared by both.
        /// </summary>
        public override object Clone() {
            SqlExpression copy = this.Inner();
            if (copy is SqlCondition) {
                copy = (SqlExpression)((SqlCondition)copy).Clone();
            }
            return new NotCondition(copy);
        }
    }
    /// <summary>
    /// Select item whose value is a constant literal rather than a table column, e.g. the 1 in
    /// SELECT 1 AS one.
    /// </summary>
    internal sealed class LiteralColumn : SqlColumnExpression, ISelectItem {
        private readonly SqlLiteral literal;
        /// <summary>
        /// Without an alias the base name and alias are both null, so HasAlias reports false.
        /// </summary>
        public LiteralColumn(SqlLiteral literal) : base(null, null) {
            this.literal = literal;
        }
        /// <summary>
        /// The alias doubles as the column name, so an aliased literal is addressed by its alias.
        /// </summary>
        public LiteralColumn(string alias, SqlLiteral literal) : base(alias, alias) {
            this.literal = literal;
        }
        public override SqlExpression GetValue() {
            return literal;
        }
        /// <summary>
        /// Cloning passes the current alias, which may be null, and then CopyFrom carries over base
        /// state; the literal object itself is shared.
        /// </summary>
        public override object Clone() {
            LiteralColumn copy = new LiteralColumn(this.Alias(), literal);
            copy.CopyFrom(this);
            return copy;
        }
        /// <summary>
        /// A literal column never matches a lookup by name, even when the name equals its alias.
        /// </summary>
        public override bool Equals(string name) {
            return false;
        }
        public override bool CanEvaluate() {
            return literal != null;
        }
        /// <summary>
        /// Delegates to the literal; with no literal the result is SQL NULL, matching CanEvaluate
        /// returning false.
        /// </summary>
        public override SqlValue Evaluate() {
            if (literal != null) {
                return literal.Evaluate();
            }
            return SqlValue.Null();
        }
        public override bool HasAlias() {
            return this.Alias() != null;
        }
    }
    /// <summary>
    /// Bulk-load statement whose text form is built once from the table, column list and options
    /// when it is constructed.
    /// </summary>
    internal class CopyStatement : SqlStatement {
        private string format;
        private string options;
        private string commandText;
        private SqlList<SqlColumnExpression> columns;
        public CopyStatement(SqlTable table, SqlList<SqlColumnExpression> columns, string format, string options, ParserContext parserContext) : base(parserContext) {
            this.table = table;
            this.columns = columns;
            this.format = format;
            this.options = options;
            // The text is cached here, so ToString reflects the constructor arguments and is not
            // rebuilt later.
            commandText = BuildCommandText();
        }
        public override void Accept(ISqlVisitor visitor) {
        }
        /// <summary>
        /// Builds a new statement from the same table, columns and options, so the copy shares the
        /// column list and rebuilds the same text.
        /// </summary>
        public override object Clone() {
            return new CopyStatement(table, columns, format, options, context);
        }
        /// <summary>
        /// Produces text such as COPY &lt;quoted table&gt;(a, b) FROM STDIN WITH CSV for columns a
        /// and b with options CSV; the table name is quoted with double quotes through
        /// SqlTable.Quote.
        /// </summary>
        private string BuildCommandText() {
            TextBuilder builder = new TextBuilder();
            builder.Append("COPY ").Append(table.Quote('"'));
            // The column list is written only when at least one column is present and the first is
            // not a star column, so COPY t with a * column list emits no parentheses.
            if (columns != null && columns.Count() > 0 && !(columns.Get(0) is SqlStarColumn)) {
                builder.Append("(");
                for (int index = 0; index < columns.Count(); index++) {
                    SqlColumnExpression column = columns.Get(index);
                    builder.Append(column.Name());
                    // A separator goes after every column except the last, so three columns give
                    // a, b, c.
                    if (index != columns.Count() - 1) {
                        builder.Append(", ");
                    }
                }
                builder.Append(")");
            }
            // Options are appended as given, with no quoting or checks.
            builder.Append(" FROM STDIN WITH " + options);
            return builder.ToString();
        }
        public override SqlList<SqlColumnExpression> GetColumns() {
            return columns;
        }
        public override string ToString() {
            return commandText;
        }
    }
    /// <summary>
    /// CREATE TABLE statement holding modifiers, IF NOT EXISTS, either column definitions or an AS
    /// SELECT source, and an ON COMMIT action.
    /// </summary>
    internal class CreateTableStatement : SqlStatement {
        public bool IfNotExists() {
            return ifNotExists;
        }
        public string Modifiers() {
            return modifiers;
        }
        public void SetModifiers(string value) {
            modifiers = value;
        }
        public void SetOnCommit(string value) {
            onCommit = value;
        }
        public string OnCommit() {
            return onCommit;
        }
        public SqlList<SqlColumnDefinition> Columns() {
            return columns;
        }
        public SqlSelectStatement Select() {
            return select;
        }
        public void SetColumns(SqlList<SqlColumnDefinition> value) {
            columns = value;
        }
        public override void Accept(ISqlVisitor visitor) {
        }
        /// <summary>
        /// Initialised to an empty list so that a parse without AS can fill it directly; the field
        /// initialisers run before either constructor body.
        /// </summary>
        private SqlList<SqlColumnDefinition> columns = new SqlList<SqlColumnDefinition>();
        private bool ifNotExists = false;
        private SqlSelectStatement select = null;
        /// <summary>
        /// Starts empty so that the first modifier token replaces it instead of being appended
        /// after a space.
        /// </summary>
        private string modifiers = "";
        private string onCommit = null;
        public CreateTableStatement(ParserContext parserContext) : base(parserContext) {
        }
        /// <summary>
        /// Parses CREATE [modifiers] TABLE [IF NOT EXISTS] name followed by either AS select or a
        /// column definition list, then an optional ON COMMIT x ROWS.
        /// </summary>
        public CreateTableStatement(SqlTokenizer tokenizer, ParserContext parserContext) : base(parserContext) {
            // Consumes the leading CREATE keyword before scanning for modifiers.
            tokenizer.Next();
            SqlToken token = tokenizer.Peek();
            // Every token up to TABLE is gathered as a modifier, so CREATE GLOBAL TEMPORARY TABLE
            // gives modifiers GLOBAL TEMPORARY; reaching the end stops the loop, and ExpectKeyword
            // then reports the missing TABLE.
            while (!token.Is("TABLE") && !token.IsEnd()) {
                if (modifiers == null || modifiers.Length == 0) {
                    modifiers = token.Text;
                } else {
                    modifiers = modifiers + " " + token.Text;
                }
                tokenizer.Next();
                token = tokenizer.Peek();
            }
            tokenizer.ExpectKeyword("TABLE");
            ParseTarget(tokenizer);
            token = tokenizer.Peek();
            // AS selects the CREATE TABLE AS SELECT form, in which columns stays empty and select
            // holds the source query.
            if (token.Is("AS")) {
                tokenizer.Next();
                select = SqlParserHelper.ParseSelect(tokenizer, parserContext);
            } else {
                SqlParserHelper.ParseColumnDefinitions(tokenizer, columns, context);
            }
            token = tokenizer.Peek();
            // For ON COMMIT DELETE ROWS, onCommit becomes DELETE; the word after COMMIT is taken
            // as is, and ROWS must follow it.
            if (token.Is("ON")) {
                tokenizer.Next();
                tokenizer.ExpectKeyword("COMMIT");
                token = tokenizer.Next();
                onCommit = token.Text;
                tokenizer.ExpectKeyword("ROWS");
            }
        }
        /// <summary>
        /// Reads an optional IF NOT EXISTS and then the table name; the stored table uses its own
        /// name as the alias.
        /// </summary>
        private void ParseTarget(SqlTokenizer tokenizer) {
            SqlToken token = tokenizer.Peek();
            if (token.Is("IF")) {
                tokenizer.Next();
                tokenizer.Expect("NOT");
                tokenizer.Expect("EXISTS");
                ifNotExists = true;
                token = tokenizer.Peek();
            }
            // Checked after the optional IF NOT EXISTS, so CREATE TABLE IF NOT EXISTS with nothing
            // after it fails with the same missing-name error.
            if (token.IsEnd()) {
                throw tokenizer.CreateError(Messages.Format("Expected table name but statement ended prematurely.", new object[0]));
            }
            SqlTable parsed = SqlParserHelper.ParseTableName(tokenizer, GetContext());
            tableName = parsed.Name();
            table = new SqlTable(parsed.Catalog(), parsed.Schema(), tableName, tableName);
        }
        /// <summary>
        /// The copy starts with a null context; CopyFrom then fills both the base state and this
        /// class's fields.
        /// </summary>
        public override object Clone() {
            CreateTableStatement copy = new CreateTableStatement((ParserContext)null);
            copy.CopyFrom(this);
            return copy;
        }
        protected override void CopyFrom(SqlStatement source) {
            base.CopyFrom(source);
            CreateTableStatement other = (CreateTableStatement)source;
            // The column list and select query are cloned, so editing the copy's definitions does
            // not change the source.
            columns = other.columns == null ? null : (SqlList<SqlColumnDefinition>)other.columns.Clone();
            ifNotExists = other.ifNotExists;
            modifiers = other.modifiers;
            onCommit = other.onCommit;
            select = other.Select() == null ? null : (SqlSelectStatement)other.Select().Clone();
        }
    }
    /// <summary>
    /// CREATE [LOCAL] VIEW name [(columns)] AS select statement.
    /// </summary>
    internal class CreateViewStatement : SqlStatement {
        private bool isLocal = false;
        private SqlList<SqlColumnExpression> columns = null;
        private SqlSelectStatement select = null;
        public CreateViewStatement(SqlTokenizer tokenizer, ParserContext parserContext) : base(parserContext) {
            Parse(tokenizer);
        }
        public CreateViewStatement(ParserContext parserContext) : base(parserContext) {
        }
        /// <summary>
        /// Consumes CREATE, an optional LOCAL, the keyword VIEW and the view name, then an optional
        /// parenthesised column list, then AS and the query.
        /// </summary>
        private void Parse(SqlTokenizer tokenizer) {
            tokenizer.Next();
            SqlToken token = tokenizer.Peek();
            if (token.Is("LOCAL")) {
                tokenizer.Next();
                isLocal = true;
            }
            tokenizer.Expect("VIEW");
            table = SqlParserHelper.ParseViewName(tokenizer, context);
            tableName = table.Name();
            token = tokenizer.Peek();
            // The column list is optional; without it columns stays null and GetColumns returns
            // null.
            if (token.Equals(SqlToken.OpenParen)) {
                tokenizer.Next();
                columns = SqlParserHelper.ParseColumnList(tokenizer, this);
                tokenizer.Expect(SqlToken.CloseParen.Text);
            }
            tokenizer.Expect("AS");
            select = SqlParserHelper.ParseSelect(tokenizer, context);
        }
        public override void Accept(ISqlVisitor visitor) {
        }
        public override object Clone() {
            CreateViewStatement copy = new CreateViewStatement((ParserContext)null);
            copy.CopyFrom(this);
            return copy;
        }
        public override SqlList<SqlColumnExpression> GetColumns() {
            return columns;
        }
        public SqlSelectStatement Select() {
            return select;
        }
        public bool IsLocal() {
            return isLocal;
        }
        /// <summary>
        /// Columns and select are assigned by reference, so the copy and the source share the same
        /// column list and query objects.
        /// </summary>
        protected override void CopyFrom(SqlStatement source) {
            base.CopyFrom(source);
            CreateViewStatement other = (CreateViewStatement)source;
            columns = other.GetColumns();
            isLocal = other.IsLocal();
            select = other.Select();
        }
    }
    /// <summary>
    /// Column scope of a table-valued function call under an alias; the scopes link through parent
    /// to form a chain that column lookups can walk outward.
    /// </summary>
    internal sealed class TableScope : ISqlCloneable {
        private readonly FunctionCall function;
        private readonly string alias;
        private readonly SqlList<SqlColumnDefinition> columns;
        private readonly TableScope parent;
        public TableScope(FunctionCall function, string alias, SqlList<SqlColumnDefinition> columns, TableScope parent) {
            this.function = function;
            this.alias = alias;
            this.columns = columns;
            this.parent = parent;
        }
        public FunctionCall Function() {
            return function;
        }
        public string Alias() {
            return alias;
        }
        public TableScope Parent() {
            return parent;
        }
        public SqlList<SqlColumnDefinition> Columns() {
            return columns;
        }
        /// <summary>
        /// Returns the first definition whose name matches ignoring case, or null when none
        /// matches; the iterator is disposed even when a match returns early.
        /// </summary>
        public SqlColumnDefinition FindColumn(string name) {
            SqlIterator<SqlColumnDefinition> iterator = columns.Iterate();
            try {
                while (iterator.MoveNext()) {
                    SqlColumnDefinition column = iterator.Current;
                    if (StringUtil.EqualsIgnoreCase(name, column.ColumnName)) {
                        return column;
                    }
                }
            } finally {
                if (iterator != null) {
                    ((System.IDisposable)iterator).Dispose();
                }
            }
            return null;
        }
        /// <summary>
        /// A column qualified by a table alias resolves here only when that alias equals this
        /// scope's alias ignoring case; an unqualified column is looked up by name alone. For
        /// example t.x resolves in scope t but not in scope u, while x resolves in both if defined.
        /// </summary>
        public SqlColumnDefinition Resolve(SqlColumnExpression column) {
            SqlTable columnTable = column.GetTable();
            string tableAlias = "";
            if (columnTable != null) {
                tableAlias = columnTable.Alias();
            }
            SqlColumnDefinition result = null;
            // A qualified column whose alias differs leaves result null without a name search.
            if (!StringUtil.IsNullOrEmpty(tableAlias)) {
                if (StringUtil.EqualsIgnoreCase(tableAlias, alias)) {
                    result = FindColumn(column.Name());
                }
            } else {
                result = FindColumn(column.Name());
            }
            return result;
        }
        /// <summary>
        /// When searchParents is true a miss here retries in the parent, then its parent, until one
        /// matches or the chain ends; the recursion passes the same flag on.
        /// </summary>
        public bool Contains(SqlColumnExpression column, bool searchParents) {
            SqlColumnDefinition found = this.Resolve(column);
            if (found == null && searchParents && parent != null) {
                return parent.Contains(column, searchParents);
            }
            return found != null;
        }
        /// <summary>
        /// The copy shares the function, column list and parent with this scope.
        /// </summary>
        public object Clone() {
            return new TableScope(function, alias, columns, parent);
        }
        /// <summary>
        /// The alias is parsed as a table reference, so a scope aliased f yields a table named by
        /// that text.
        /// </summary>
        public SqlTable GetTable() {
            return SqlTable.Parse(alias);
        }
    }
    /// <summary>
    /// DELETE [FROM] table statement with either a WHERE condition or a WHERE EXISTS subquery, plus
    /// an optional table source.
    /// </summary>
    internal class DeleteStatement : SqlStatement {
        private SqlSelectStatement existsQuery;
        private SqlCondition criteria;
        private SqlTableSource tableSource;
        public override void Accept(ISqlVisitor visitor) {
            visitor.Visit(table);
            visitor.Visit(criteria);
        }
        public SqlTableSource TableSource() {
            return tableSource;
        }
        public override SqlCondition GetCriteria() {
            return criteria;
        }
        public override void SetCriteria(SqlCondition condition) {
            criteria = condition;
        }
        /// <summary>
        /// A new condition is ANDed onto the existing one, with the older criteria on the left:
        /// adding b = 2 to a = 1 gives a = 1 AND b = 2.
        /// </summary>
        public override void AddCriteria(SqlCondition condition) {
            if (criteria == null) {
                criteria = condition;
            } else {
                criteria = new SqlLogicalCondition(criteria, SqlLogicalOperator.And, condition);
            }
        }
        public DeleteStatement(ParserContext parserContext) : base(parserContext) {
        }
        /// <summary>
        /// Parses DELETE, the target table, then either WHERE EXISTS followed by a query, or an
        /// ordinary WHERE clause and the statement end.
        /// </summary>
        public DeleteStatement(SqlTokenizer tokenizer, ParserContext parserContext) : base(parserContext) {
            tokenizer.ExpectKeyword("DELETE");
            ParseTable(tokenizer);
            // The position is saved because the look-ahead below consumes tokens that an ordinary
            // WHERE clause must read again.
            int position = tokenizer.Position();
            // If the first token is not WHERE, the second Next is skipped by the short-circuit;
            // either way a failed match rewinds to the saved position.
            if (tokenizer.Next().Is("WHERE") && tokenizer.Next().Is("EXISTS")) {
                // In the EXISTS form only the subquery is parsed, and criteria stays null.
                existsQuery = SqlParserHelper.ParseSelect(tokenizer, parserContext);
            } else {
                tokenizer.Seek(position);
                criteria = SqlParserHelper.ParseWhere(tokenizer, this);
                SqlParserHelper.ParseStatementEnd(this, tokenizer);
            }
        }
        public SqlSelectStatement ExistsQuery() {
            return existsQuery;
        }
        public void SetExistsQuery(SqlSelectStatement query) {
            existsQuery = query;
        }
        public override object Clone() {
            DeleteStatement copy = new DeleteStatement((ParserContext)null);
            copy.CopyFrom(this);
            return copy;
        }
        /// <summary>
        /// The EXISTS query, the criteria and the table source are each cloned, so the copy can be
        /// rewritten separately.
        /// </summary>
        protected override void CopyFrom(SqlStatement source) {
            base.CopyFrom(source);
            DeleteStatement other = (DeleteStatement)source;
            existsQuery = other.existsQuery == null ? null : (SqlSelectStatement)other.existsQuery.Clone();
            criteria = other.criteria == null ? null : (SqlCondition)other.criteria.Clone();
            tableSource = other.tableSource == null ? null : (SqlTableSource)other.tableSource.Clone();
        }
        /// <summary>
        /// FROM is optional, so both DELETE FROM t and DELETE t name table t.
        /// </summary>
        private void ParseTable(SqlTokenizer tokenizer) {
            SqlToken token = tokenizer.Peek();
            if (token.Is("FROM")) {
                tokenizer.Expect("FROM");
            }
            SqlTable parsed = SqlParserHelper.ParseTableName(tokenizer, context);
            // Unlike CREATE and DROP, an empty parsed name is the signal for a missing table here,
            // not an end token.
            if (StringUtil.IsNullOrEmpty(parsed.Name())) {
                throw tokenizer.CreateError(Messages.Format("Expected table name but statement ended prematurely.", new object[0]));
            }
            tableName = parsed.Name();
            // The table is stored with its name as its alias, so other code can refer to it by the
            // bare name.
            table = new SqlTable(parsed.Catalog(), parsed.Schema(), tableName, tableName);
            // Anything after the name that forms a table source is parsed here, before the WHERE
            // check in the constructor.
            tableSource = SqlParserHelper.ParseTableSource(tokenizer, this);
        }
    }
    /// <summary>
    /// DROP TABLE, DROP VIEW or DROP LOCAL VIEW statement with an optional IF EXISTS.
    /// </summary>
    internal class DropStatement : SqlStatement {
        private bool ifExists = false;
        /// <summary>
        /// Defaults to TABLE, which an instance made by the context-only constructor keeps until
        /// CopyFrom overwrites it.
        /// </summary>
        private string objectType = "TABLE";
        public DropStatement(ParserContext parserContext) : base(parserContext) {
        }
        public bool IfExists() {
            return ifExists;
        }
        public override void Accept(ISqlVisitor visitor) {
        }
        /// <summary>
        /// Consumes DROP, then picks the object type from the next token: TABLE, LOCAL VIEW, or
        /// otherwise a required VIEW.
        /// </summary>
        public DropStatement(SqlTokenizer tokenizer, ParserContext parserContext) : base(parserContext) {
            tokenizer.Next();
            SqlToken token = tokenizer.Peek();
            if (token.Is("TABLE")) {
                tokenizer.Next();
                objectType = "TABLE";
            } else if (token.Is("LOCAL")) {
                tokenizer.Next();
                tokenizer.Expect("VIEW");
                objectType = "LOCAL VIEW";
            } else {
                tokenizer.Expect("VIEW");
                objectType = "VIEW";
            }
            ParseTarget(tokenizer);
        }
        public override object Clone() {
            DropStatement copy = new DropStatement((ParserContext)null);
            copy.CopyFrom(this);
            return copy;
        }
        public string ObjectType() {
            return objectType;
        }
        protected override void CopyFrom(SqlStatement source) {
            base.CopyFrom(source);
            DropStatement other = (DropStatement)source;
            ifExists = other.ifExists;
            objectType = other.objectType;
        }
        /// <summary>
        /// Reads an optional IF EXISTS and then the object name, which is stored with the name as
        /// its alias.
        /// </summary>
        private void ParseTarget(SqlTokenizer tokenizer) {
            SqlToken token = tokenizer.Peek();
            if (token.Is("IF")) {
                tokenizer.Next();
                tokenizer.Expect("EXISTS");
                ifExists = true;
                token = tokenizer.Peek();
            }
            if (token.IsEnd()) {
                throw tokenizer.CreateError(Messages.Format("Expected table name but statement ended prematurely.", new object[0]));
            }
            SqlTable parsed = SqlParserHelper.ParseTableName(tokenizer, GetContext());
            tableName = parsed.Name();
            table = new SqlTable(parsed.Catalog(), parsed.Schema(), tableName, tableName);
        }
    }
    /// <summary>
    /// EXEC statement naming a stored procedure, held in the table field, with an optional argument
    /// list that may be named or positional.
    /// </summary>
    internal class ExecStatement : SqlStatement {
        private SqlList<SqlColumnExpression> arguments;
        /// <summary>
        /// Consumes the EXEC keyword, then the procedure name, then any arguments.
        /// </summary>
        public ExecStatement(SqlTokenizer tokenizer, ParserContext parserContext) : base(parserContext) {
            tokenizer.Next();
            ParseProcedureName(tokenizer);
            ParseArguments(tokenizer);
        }
        /// <summary>
        /// Builds the statement directly from a procedure reference and its arguments, without
        /// parsing.
        /// </summary>
        public ExecStatement(SqlTable procedure, SqlList<SqlColumnExpression> arguments, ParserContext parserContext) : base(parserContext) {
            this.arguments = arguments;
            table = procedure;
            tableName = procedure.Name();
        }
        public ExecStatement(ParserContext parserContext) : base(parserContext) {
        }
        public override void Accept(ISqlVisitor visitor) {
            table.Accept(visitor);
        }
        /// <summary>
        /// Returns the parsed arguments, or the base columns when none were parsed.
        /// </summary>
        public override SqlList<SqlColumnExpression> GetColumns() {
            if (arguments == null) {
                return base.GetColumns();
            }
            return arguments;
        }
        public override object Clone() {
            ExecStatement copy = new ExecStatement((ParserContext)null);
            copy.CopyFrom(this);
            return copy;
        }
        /// <summary>
        /// Arguments are cloned so the copy's list can be changed without touching the source.
        /// </summary>
        protected override void CopyFrom(SqlStatement source) {
            base.CopyFrom(source);
            ExecStatement other = (ExecStatement)source;
            arguments = other.arguments == null ? null : (SqlList<SqlColumnExpression>)other.arguments.Clone();
        }
        private void ParseProcedureName(SqlTokenizer tokenizer) {
            SqlTable parsed = SqlParserHelper.ParseTableName(tokenizer, context);
            if (StringUtil.IsNullOrEmpty(parsed.Name())) {
                throw tokenizer.CreateError(Messages.Format("Expected stored procedure name but statement ended prematurely.", new object[0]));
            }
            tableName = parsed.Name();
            table = new SqlTable(parsed.Catalog(), parsed.Schema(), tableName, tableName);
        }
        /// <summary>
        /// Returns early when no tokens remain or the next token ends the statement; in the latter
        /// case the end token is consumed. Otherwise it reads comma-separated arguments until a
        /// token other than a comma follows one.
        /// </summary>
        private void ParseArguments(SqlTokenizer tokenizer) {
            if (!tokenizer.HasMore()) {
                return;
            }
            if (tokenizer.Peek().IsEnd()) {
                tokenizer.Next();
                return;
            }
            arguments = new SqlList<SqlColumnExpression>();
            while (tokenizer.HasMore()) {
                SqlExpression name = null;
                SqlExpression value = null;
                SqlToken token = tokenizer.Peek();
                // A bare ? placeholder becomes a parameter expression, while a named parameter or
                // an identifier becomes a literal holding its text as a possible argument name.
                if (token.Kind == SqlTokenKind.Parameter && token.Is("?")) {
                    name = SqlParserHelper.ParseParameter(tokenizer, this);
                } else if (token.Kind == SqlTokenKind.Parameter || token.Kind == SqlTokenKind.Identifier) {
                    name = new SqlLiteral(token.Text);
                    tokenizer.Next();
                }
                token = tokenizer.Peek();
                // In name = value form the value's type follows its token kind: parameter, string,
                // NULL or Boolean, and anything else is taken as a number. For example @id = 5
                // gives name @id and value number 5.
                if (token.Is("=")) {
                    tokenizer.Next();
                    token = tokenizer.Peek();
                    if (token.IsParameter()) {
                        value = SqlParserHelper.ParseParameter(tokenizer, this);
                    } else if (token.Kind == SqlTokenKind.String) {
                        value = new SqlLiteral(SqlDataType.String, token.Text);
                        tokenizer.Next();
                    } else if (token.Kind == SqlTokenKind.Null) {
                        value = new SqlLiteral(SqlValue.Null());
                        tokenizer.Next();
                    } else if (token.Kind == SqlTokenKind.Boolean) {
                        value = new SqlLiteral(SqlDataType.Boolean, token.Text);
                        tokenizer.Next();
                    } else {
                        value = new SqlLiteral(SqlDataType.Number, token.Text);
                        tokenizer.Next();
                    }
                } else if (name == null) {
                    if (token.Kind == SqlTokenKind.String) {
                        value = new SqlLiteral(SqlDataType.String, token.Text);
                    } else if (token.Kind == SqlTokenKind.Boolean) {
                        value = new SqlLiteral(SqlDataType.Boolean, token.Text);
                    } else if (token.Kind == SqlTokenKind.Null) {
                        value = new SqlLiteral(SqlValue.Null());
                    } else {
                        value = new SqlLiteral(SqlDataType.Number, token.Text);
                    }
                    parameters.Add((SqlLiteral)value);
                    tokenizer.Next();
                } else {
                    if (!tokenizer.Previous().Is("?")) {
                        parameters.Add((SqlLiteral)name);
                    }
                    value = name;
                    name = null;
                }
                // Each argument becomes a Column whose name is the argument name, or null for
                // positional arguments, and whose expression is the value.
                Column argument = new Column(name != null ? ((SqlLiteral)name).Name() : null, value);
                arguments.Add(argument);
                token = tokenizer.Peek();
                if (!token.Is(",")) {
                    break;
                }
                tokenizer.Next();
            }
        }
    }
    /// <summary>
    /// Fixed array of expressions, such as the items of a parenthesised list, which cannot itself
    /// be evaluated.
    /// </summary>
    internal sealed class ExpressionList : SqlExpression {
        private readonly SqlExpression[] items;
        public ExpressionList(SqlExpression[] items) {
            this.items = items;
        }
        public SqlExpression[] Items() {
            return items;
        }
        public override bool CanEvaluate() {
            return false;
        }
        public override SqlValue Evaluate() {
            return SqlValue.Null();
        }
        /// <summary>
        /// The copy shares the same array instance, and the empty CopyFrom override means no base
        /// state is carried over.
        /// </summary>
        public override object Clone() {
            ExpressionList copy = new ExpressionList(items);
            copy.CopyFrom(this);
            return copy;
        }
        protected override void CopyFrom(SqlExpression source) {
        }
    }
    /// <summary>
    /// Function call used as a column or select item, with an argument list, optional function
    /// options and an alias that is either given or derived from the name and arguments.
    /// </summary>
    internal sealed class FunctionCall : SqlColumnExpression, ISelectItem {
        private readonly SqlList<SqlExpression> arguments;
        private readonly bool hasAlias;
        private readonly SqlFunctionOptions options;
        /// <summary>
        /// Constructors without an alias derive one through BuildAlias and mark hasAlias false,
        /// while constructors with an alias mark it true.
        /// </summary>
        public FunctionCall(string name, SqlList<SqlExpression> arguments) : this(name, BuildAlias(name, arguments), arguments, false, null) {
        }
        public FunctionCall(string name, SqlList<SqlExpression> arguments, SqlFunctionOptions options) : this(name, BuildAlias(name, arguments), arguments, false, options) {
        }
        public FunctionCall(string name, string alias, SqlList<SqlExpression> arguments) : this(name, alias, arguments, true, null) {
        }
        public FunctionCall(string name, string alias, SqlList<SqlExpression> arguments, SqlFunctionOptions options) : this(name, alias, arguments, true, options) {
        }
        public FunctionCall(string name, string alias, SqlList<SqlExpression> arguments, bool hasAlias, SqlFunctionOptions options) : base(name, alias) {
            this.arguments = arguments;
            this.hasAlias = hasAlias;
            this.options = options;
        }
        /// <summary>
        /// Matches on the function name ignoring case; a null or empty name never matches.
        /// </summary>
        public override bool Equals(string name) {
            if (!StringUtil.IsNullOrEmpty(name)) {
                return TextUtil.EqualsIgnoreCase(name, this.Name());
            }
            return false;
        }
        public SqlList<SqlExpression> Arguments() {
            return arguments;
        }
        public SqlFunctionOptions Options() {
            return options;
        }
        public override bool CanEvaluate() {
            return false;
        }
        public override SqlValue Evaluate() {
            return null;
        }
        /// <summary>
        /// The copy shares the argument list and options with this call and keeps the same alias
        /// and alias flag.
        /// </summary>
        public override object Clone() {
            FunctionCall copy = new FunctionCall(this.Name(), this.Alias(), Arguments(), this.HasAlias(), options);
            copy.CopyFrom(this);
            return copy;
        }
        public override bool HasAlias() {
            return hasAlias;
        }
        /// <summary>
        /// Returns the text before the last dot, such as sys for sys.len, or null for a name
        /// without a dot or an empty name.
        /// </summary>
        public string Prefix() {
            string name = this.Name();
            if (!StringUtil.IsNullOrEmpty(name)) {
                int index = name.LastIndexOf(".");
                if (index > -1) {
                    return TextUtil.Substring(name, 0, index);
                }
            }
            return null;
        }
        /// <summary>
        /// The name must begin with fn followed by a space for the call to count as an ODBC
        /// function.
        /// </summary>
        public bool IsOdbcFunction() {
            string name = this.Name();
            return name.StartsWith("fn ");
        }
        /// <summary>
        /// Joins the name, with dots replaced by underscores, and one part per argument, separated
        /// by underscores; for example a.b(x) with an unqualified column x gives a_b_x. A null name
        /// gives an empty string and the arguments are not read.
        /// </summary>
        private static string BuildAlias(string name, SqlList<SqlExpression> arguments) {
            TextBuilder builder = new TextBuilder();
            if (name != null) {
                builder.Append(StringUtil.Replace(name, ".", "_"));
                SqlIterator<SqlExpression> iterator = arguments.Iterate();
                try {
                    while (iterator.MoveNext()) {
                        SqlExpression argument = iterator.Current;
                        bool include = false;
                        // Literal arguments contribute only for functions listed in
                        // LiteralArgumentFunctions, matched ignoring case; FORMAT(col, 'yyyy')
                        // gives FORMAT_col_yyyy, while other functions leave literals out of the
                        // alias.
                        if (argument is SqlLiteral) {
                            foreach (string function in LiteralArgumentFunctions) {
                                if (StringUtil.EqualsIgnoreCase(function, name)) {
                                    include = true;
                                    break;
                                }
                            }
                        } else {
                            include = true;
                        }
                        if (include) {
                            string part = AliasPart(argument);
                            // Arguments that yield an empty part add nothing, so no doubled
                            // underscore appears for them.
                            if (part != null && part.Length > 0) {
                                builder.Append("_").Append(part);
                            }
                        }
                    }
                } finally {
                    if (iterator != null) {
                        ((System.IDisposable)iterator).Dispose();
                    }
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Gives the alias fragment of one argument: a nested call uses its own alias, and a column
        /// uses its sanitized name, prefixed by its table's full name with dots turned into
        /// underscores.
        /// </summary>
        private static string AliasPart(SqlExpression expression) {
            if (expression is FunctionCall) {
                FunctionCall function = (FunctionCall)expression;
                return function.Alias();
            }
            if (expression is SqlColumnExpression) {
                SqlColumnExpression column = (SqlColumnExpression)expression;
                string prefix = null;
                if (column.GetTable() != null) {
                    // Reuses BuildAlias with an empty list only to turn the table's full name into
                    // its underscore form, for example dbo.Users into dbo_Users.
                    prefix = BuildAlias(column.GetTable().FullName(), new SqlList<SqlExpression>());
                }
                if (prefix != null && prefix.Length > 0) {
                    return prefix + "_" + Sanitize(column.Name());
                }
                return Sanitize(column.Name());
            }
            // Compound, binary and logical expressions recurse on both sides and join them with
            // underscores; binary and logical forms also put the operator in the middle, as in
            // a_+_b.
            if (expression is SqlCompoundExpression) {
                SqlCompoundExpression compound = (SqlCompoundExpression)expression;
                TextBuilder builder = new TextBuilder();
                builder.Append(AliasPart(compound.First())).Append("_").Append(AliasPart(compound.Second()));
                return builder.ToString();
            }
            if (expression is SqlBinaryExpression) {
                SqlBinaryExpression binary = (SqlBinaryExpression)expression;
                TextBuilder builder = new TextBuilder();
                builder.Append(AliasPart(binary.Left())).Append("_").Append(binary.Operator()).Append("_").Append(AliasPart(binary.Right()));
                return builder.ToString();
            }
            if (expression is SqlLogicalCondition) {
                SqlLogicalCondition logical = (SqlLogicalCondition)expression;
                TextBuilder builder = new TextBuilder();
                builder.Append(AliasPart(logical.Left())).Append("_").Append((object)logical.Operator()).Append("_").Append(AliasPart(logical.Right()));
                return builder.ToString();
            }
            // A literal contributes its evaluated value as a string, with an empty fallback; any
            // other expression contributes nothing.
            if (expression is SqlLiteral && expression.CanEvaluate()) {
                return expression.Evaluate().AsString("");
            }
            return "";
        }
        /// <summary>
        /// Letters and digits are kept; any other character is replaced by its code name from
        /// StringUtil.CharCodeName, except while the result built so far is still blank, when it is
        /// kept as is.
        /// </summary>
        private static string Sanitize(string name) {
            string result = "";
            for (int index = 0; index < name.Length; index++) {
                if (StringUtil.IsLetterOrDigit(name[index]) || StringUtil.IsBlank(result)) {
                    result = result + name[index];
                } else {
                    result += StringUtil.CharCodeName((int)name[index]);
                }
            }
            return result;
        }
        /// <summary>
        /// Functions whose literal arguments are included in derived aliases.
        /// </summary>
        private static string[] LiteralArgumentFunctions = new string[]{"EXPR", "FORMAT"};
    }
    /// <summary>
    /// Links a data source with a pair of field descriptors, named left and right.
    /// </summary>
    internal sealed class ColumnBinding {
        private readonly SqlDataSource source;
        private readonly SqlFieldInfo left;
        private readonly SqlFieldInfo right;
        public ColumnBinding(SqlDataSource source, SqlFieldInfo left, SqlFieldInfo right) {
            this.source = source;
            this.left = left;
            this.right = right;
        }
        public SqlFieldInfo Left() {
            return left;
        }
        public SqlFieldInfo Right() {
            return right;
        }
        public SqlDataSource Source() {
            return source;
        }
    }
    /// <summary>
    /// Named column reference, optionally qualified by a table and optionally carrying an
    /// expression, an alias and a label.
    /// </summary>
    internal class Column : SqlColumnExpression, ISelectItem {
        protected readonly SqlTable table;
        private readonly SqlExpression expression;
        private readonly bool hasAlias;
        private readonly string label;
        /// <summary>
        /// Constructors without an alias reuse the name as the alias and mark hasAlias false;
        /// constructors with an alias mark it true.
        /// </summary>
        public Column(string name) : this(null, name, name, null, false) {
        }
        public Column(string name, string alias) : this(null, name, alias, null, true) {
        }
        public Column(string name, SqlExpression expression) : this(null, name, name, expression, false) {
        }
        public Column(string name, string alias, SqlExpression expression) : this(null, name, alias, expression, true) {
        }
        public Column(SqlTable table, string name) : this(table, name, name, null, false) {
        }
        public Column(SqlTable table, string name, string alias) : this(table, name, alias, null, true) {
        }
        public Column(SqlTable table, string name, string alias, SqlExpression expression) : this(table, name, alias, expression, true) {
        }
        public Column(SqlTable table, string name, SqlExpression expression) : this(table, name, name, expression, false) {
        }
        public Column(SqlTable table, string name, string alias, SqlExpression expression, bool hasAlias) : this(table, name, alias, expression, hasAlias, null) {
        }
        public Column(SqlTable table, string name, string alias, SqlExpression expression, bool hasAlias, string label) : base(name, alias) {
            this.table = table;
            this.expression = expression;
            this.hasAlias = hasAlias;
            this.label = label;
        }
        public override SqlExpression GetExpression() {
            return expression;
        }
        /// <summary>
        /// Reports whether the attached expression contains a parameter, as judged by
        /// SqlParserHelper.HasParameter.
        /// </summary>
        public override bool IsParameterized() {
            return SqlParserHelper.HasParameter(expression);
        }
        /// <summary>
        /// True only when the attached expression evaluates to a value of Null type; a missing
        /// expression or an evaluation that throws gives false.
        /// </summary>
        public override bool IsNullValue() {
            try {
                SqlExpression value = GetExpression();
                if (value != null) {
                    return value.Evaluate().GetDataType() == SqlDataType.Null;
                }
            } catch (System.Exception) {
            }
            return false;
        }
        /// <summary>
        /// The copy keeps the table, name, alias, expression and alias flag, sharing the table and
        /// expression objects with this column.
        /// </summary>
        public override object Clone() {
            Column copy = new Column(table, this.Name(), this.Alias(), expression, hasAlias);
            copy.CopyFrom(this);
            return copy;
        }
        /// <summary>
        /// Name comparison ignores case and ignores the table; a null or empty name never matches.
        /// </summary>
        public override bool Equals(string name) {
            if (!StringUtil.IsNullOrEmpty(name)) {
                return TextUtil.EqualsIgnoreCase(name, this.Name());
            }
            return false;
        }
        /// <summary>
        /// A column reference has no value of its own at parse time, so evaluation is refused and
        /// Evaluate gives SQL NULL.
        /// </summary>
        public override bool CanEvaluate() {
            return false;
        }
        public override SqlValue Evaluate() {
            return SqlValue.Null();
        }
        public override SqlTable GetTable() {
            return table;
        }
        public override bool HasAlias() {
            return hasAlias;
        }
    }
    /// <summary>
    /// Statement that reads FROM a table with optional WHERE, ORDER BY and LIMIT/OFFSET clauses,
    /// parsed in that order.
    /// </summary>
    internal class FromTableStatement : SqlStatement {
        private SqlCondition criteria;
        protected SqlExpression limit;
        protected SqlExpression offset;
        protected SqlList<SqlOrderItem> orderBy = new SqlList<SqlOrderItem>();
        /// <summary>
        /// Consumes the leading keyword and FROM, then the table, then WHERE, and only then ORDER
        /// BY and LIMIT, so the clauses must appear in that order in the text.
        /// </summary>
        public FromTableStatement(SqlTokenizer tokenizer, ParserContext parserContext) : base(parserContext) {
            tokenizer.Next();
            tokenizer.Expect("FROM");
            ParseTable(tokenizer);
            criteria = SqlParserHelper.ParseWhere(tokenizer, this);
            // ORDER BY and LIMIT are parsed into a shared modifiers object, and the order list,
            // limit and offset are copied out of it afterwards.
            SqlQueryModifiers modifiers = new SqlQueryModifiers(GetContext());
            SqlParserHelper.ParseOrderBy(modifiers, tokenizer);
            SqlParserHelper.ParseLimit(modifiers, tokenizer);
            this.orderBy = modifiers.GetOrderBy();
            limit = modifiers.GetLimit();
            this.offset = modifiers.GetOffset();
        }
        public FromTableStatement(ParserContext parserContext) : base(parserContext) {
        }
        public override object Clone() {
            FromTableStatement copy = new FromTableStatement((ParserContext)null);
            copy.CopyFrom(this);
            return copy;
        }
        /// <summary>
        /// Criteria, order list, limit and offset are each cloned, so changing the copy's clauses
        /// leaves the source as it was.
        /// </summary>
        protected override void CopyFrom(SqlStatement source) {
            base.CopyFrom(source);
            FromTableStatement other = (FromTableStatement)source;
            criteria = other.criteria == null ? null : (SqlCondition)other.criteria.Clone();
            this.orderBy = other.orderBy == null ? null : (SqlList<SqlOrderItem>)other.orderBy.Clone();
            limit = other.limit == null ? null : (SqlExpression)other.limit.Clone();
            this.offset = other.offset == null ? null : (SqlExpression)other.offset.Clone();
        }
        /// <summary>
        /// Visits the table and then the criteria, skipping either one when it is null.
        /// </summary>
        public override void Accept(ISqlVisitor visitor) {
            if (table != null) {
                table.Accept(visitor);
            }
            if (criteria != null) {
                criteria.Accept(visitor);
            }
        }
        public override SqlCondition GetCriteria() {
            return criteria;
        }
        public override void SetCriteria(SqlCondition condition) {
            criteria = condition;
        }
        /// <summary>
        /// New criteria are ANDed after the existing ones; with no criteria the condition is used
        /// on its own.
        /// </summary>
        public override void AddCriteria(SqlCondition condition) {
            if (criteria == null) {
                criteria = condition;
            } else {
                criteria = new SqlLogicalCondition(criteria, SqlLogicalOperator.And, condition);
            }
        }
        public SqlList<SqlOrderItem> OrderBy() {
            return this.orderBy;
        }
        public SqlExpression Limit() {
            return limit;
        }
        public SqlExpression Offset() {
            return this.offset;
        }
        /// <summary>
        /// Rejects an immediate statement end and a WHERE right after FROM, each with its own
        /// message, before reading the name.
        /// </summary>
        private void ParseTable(SqlTokenizer tokenizer) {
            SqlToken token = tokenizer.Peek();
            if (token.IsEnd()) {
                throw tokenizer.CreateError(Messages.Format("Expected table name but statement ended prematurely.", new object[0]));
            }
            if (token.Is("WHERE")) {
                throw tokenizer.CreateError(Messages.Format("Expected table name before WHERE keyword.", new object[0]));
            }
            SqlTable parsed = SqlParserHelper.ParseTableName(tokenizer, GetContext());
            tableName = parsed.Name();
            // The table is stored with its name as its alias, as in the other statements.
            table = new SqlTable(parsed.Catalog(), parsed.Schema(), tableName, tableName);
        }
    }
}
