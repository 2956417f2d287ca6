/*
 * Parses CREATE TABLE variants into a kind code, the table name, an optional column list and
 * trailing text, and renders them back as SQL in ToSql. The constructor classifies the statement:
 * CLONE forms get kind 4 and LIKE gets 3; otherwise a USING clause or the replace flag gives 1,
 * the external flag gives 2, and plain creation gives 0. Columns are parsed into columnList
 * (columnMode 0) when ConditionUtil.C succeeds; otherwise the raw text in the parentheses is kept
 * (columnMode 1). ToSql returns the original text for kinds 3 and 4 and rebuilds the SQL for the
 * other kinds.
 */
using System;

using EvdeFen.Thrift;

using EvdeFen.Sql;
using EvdeFen.ODBCm;

namespace DataProviders
{
    using EvdeFen.Sql;

    internal class CreateTableStatement : RowSet {
        private bool orReplace;
        private bool external;
        private bool ifNotExists = false;
        /// <summary>
        /// Kind code set in the constructor: 0 plain, 1 when USING is present or replace is set, 2
        /// when isExternal is set without either, 3 for LIKE and 4 for CLONE; ToSql branches on it.
        /// </summary>
        private int statementKind;
        private string trailingText = "";
        /// <summary>
        /// 0 when columnList holds the parsed columns, 1 when rawColumnText holds the unparsed text
        /// between the parentheses; ToSql takes its column text from the source this selects.
        /// </summary>
        private int columnMode;
        private ExprList<FieldInfo2> columnList = new ExprList<FieldInfo2>();
        /// <summary>
        /// Name read after CONSTRAINT by StripConstraint; BuildColumnDefinitions puts it in front
        /// of PRIMARY KEY.
        /// </summary>
        private string constraintName;
        private string rawColumnText;
        /// <summary>
        /// Written by BuildColumnDefinitions only when columnList is not empty, so an empty list
        /// leaves the earlier value, or null.
        /// </summary>
        private string columnDefinitions;
        /// <summary>
        /// Stays DELTA unless a USING clause supplies the next token, so a replace statement
        /// without USING is rendered with USING DELTA.
        /// </summary>
        private string tableProvider = "DELTA";
        private string location;
        /// <summary>
        /// Original statement text, returned by ToString and returned as is by ToSql for kinds 3
        /// and 4.
        /// </summary>
        private string sqlText;

        public CreateTableStatement(SqlDialect dialect) : 
                base(dialect) {
        }
        
        /// <summary>
        /// The reader must sit at IF or at the table name, because ParseIfNotExists and
        /// ParseTableName both read from the current position.
        /// </summary>
        public CreateTableStatement(TokenReader reader, SqlDialect dialect, bool replace, bool isExternal) : 
                base(dialect) {
            this.sqlText = reader.GetText();
            this.orReplace = replace;
            this.external = isExternal;
            this.ifNotExists = CreateTableStatement.ParseIfNotExists(reader);
            // ceg receives the parsed name and cef receives that name's GetTableName result;
            // CopyFrom copies both, and ToSql renders ceg.
            this.ceg = CreateTableStatement.ParseTableName(reader, dialect);
            this.cef = this.ceg.GetTableName();
            Token token = reader.PeekToken();
            // SHALLOW and DEEP skip ahead to CLONE, and plain CLONE or LIKE consume only the
            // keyword; nothing else is parsed for these kinds, since ToSql returns sqlText for
            // them.
            if ((token.HasText("SHALLOW") || token.HasText("DEEP"))) {
                reader.ReadToken();
                reader.SkipUntil("CLONE");
                this.statementKind = 4;
            }
            else {
                if ((token.HasText("CLONE") == true)) {
                    reader.ReadToken();
                    this.statementKind = 4;
                }
                else {
                    if ((token.HasText("LIKE") == true)) {
                        reader.ReadToken();
                        this.statementKind = 3;
                    }
                    else {
                        // Columns are parsed only when the next token is an opening parenthesis; a
                        // statement such as CREATE TABLE t USING CSV keeps columnMode 0 with an
                        // empty list.
                        if ((token.Equals(Token.OpenParen) == true)) {
                            // The position of the parenthesis is saved so that the fallback can
                            // rescan from it after a failed column parse.
                            int position = reader.GetPosition();
                            // StripConstraint returns either a new reader over text with the
                            // CONSTRAINT keyword and name removed, or the same reader rewound to
                            // this position.
                            TokenReader stripped = this.StripConstraint(reader, dialect);
                            try {
                                // On success the stripped reader replaces the original, so the
                                // steps below read positions and text from the stripped statement.
                                ConditionUtil.C(stripped, this.columnList, this.ced);
                                this.columnMode = 0;
                                reader = stripped;
                            }
                            catch (System.Exception) {
                                this.columnMode = 1;
                                this.rawColumnText = CreateTableStatement.ExtractParenthesizedText(reader, position);
                                // A null result means the parentheses never balanced, and the
                                // statement is rejected with its full text in the message.
                                if ((this.rawColumnText == null)) {
                                    throw new System.Exception(("Failed to parse the CREATE statement: " + reader.GetText()));
                                }
                            }
                        }
                        token = reader.PeekToken();
                        if ((token.HasText("USING") == true)) {
                            reader.ReadToken();
                            this.statementKind = 1;
                            this.tableProvider = reader.ReadToken().text;
                        }
                        else {
                            if ((replace == true)) {
                                this.statementKind = 1;
                            }
                            else {
                                if ((isExternal == true)) {
                                    this.statementKind = 2;
                                }
                                else {
                                    this.statementKind = 0;
                                }
                            }
                        }
                        // Trailing spaces and semicolons are trimmed from the rest of the
                        // statement. For the remainder " COMMENT 'x';  " (15 characters), the two
                        // spaces and the semicolon are dropped, which leaves length 12. Other
                        // whitespace, such as a newline, stops the trimming.
                        string text = reader.GetText();
                        string remainder = SqlFormatter.U(text, reader.GetPosition());
                        int length = remainder.Length;
                        for (
                        ; (length > 0); 
                        ) {
                            char ch = remainder[(length - 1)];
                            if (((ch == ' ') 
                                        || (ch == ';'))) {
                                length = (length - 1);
                                continue;
                            }
                            break;
                        }
                        this.trailingText = SqlFormatter.A(remainder, 0, length);
                        // The remaining tokens are consumed, and the token after the first
                        // LOCATION keyword is stored for GetLocation; that clause also stays
                        // inside trailingText.
                        for (
                        ; (reader.HasNext() == false); 
                        ) {
                            token = reader.ReadToken();
                            if (((this.location == null) 
                                        && (token.HasText("LOCATION") == true))) {
                                this.location = reader.ReadToken().text;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Scans tokens for CONSTRAINT. On a hit it records the next token as constraintName, joins
        /// SqlFormatter.A over the text from the scan start to the keyword with SqlFormatter.U from
        /// after the name, drains the original reader and returns a new reader over the joined
        /// text, using the dialect's SQL mode. Without a hit the reader is rewound to where the
        /// scan began and returned.
        /// </summary>
        private TokenReader StripConstraint(TokenReader reader, SqlDialect dialect) {
            int start = reader.GetPosition();
            Token token = null;
            for (
            ; true; 
            ) {
                int tokenStart = reader.GetPosition();
                token = reader.ReadToken();
                if ((token.HasText("CONSTRAINT") == true)) {
                    this.constraintName = reader.ReadToken().text;
                    int afterName = reader.GetPosition();
                    string text = reader.GetText();
                    string stripped = (SqlFormatter.A(text, start, tokenStart) + SqlFormatter.U(text, afterName));
                    for (
                    ; (reader.HasNext() == false); 
                    ) {
                        reader.ReadToken();
                    }
                    TokenReader result = new TokenReader(stripped, dialect.GetSqlMode());
                    return result;
                }
                // The check follows the read, so the first token is read even when the reader is
                // already at its end.
                if ((reader.HasNext() == true)) {
                    break;
                }
            }
            reader.SetPosition(start);
            return reader;
        }
        
        /// <summary>
        /// Returns the text between the first "(" at or after the position and its matching ")",
        /// and moves the reader past it. It returns null if the parentheses never balance. Depth is
        /// counted over characters, so parentheses inside quoted strings are counted too.
        /// </summary>
        public static string ExtractParenthesizedText(TokenReader reader, int position) {
            reader.SetPosition(position);
            reader.SkipUntil(Token.OpenParen.text);
            position = reader.GetPosition();
            string text = reader.GetText();
            // The characters are scanned by the same string indices that the reader uses.
            int depth = 1;
            int end = -1;
            for (int index = position; (index < text.Length); index = (index + 1)) {
                char current = text[index];
                if ((current == '(')) {
                    depth = (depth + 1);
                }
                else {
                    if ((current == ')')) {
                        depth = (depth - 1);
                    }
                }
                if ((depth == 0)) {
                    end = index;
                    break;
                }
            }
            string inner = null;
            // end stays -1 when the depth never reaches zero, so the result is null and the reader
            // stays where SkipUntil left it.
            if ((end > 0)) {
                inner = SqlFormatter.A(text, position, end);
                reader.SetPosition((end + 1));
            }
            string extracted = inner;
            return extracted;
        }
        
        /// <summary>
        /// Only the first peeked token decides: without IF nothing is consumed and the result is
        /// false; with IF the reader skips to NOT and then to EXISTS.
        /// </summary>
        public static bool ParseIfNotExists(TokenReader reader) {
            Token token = reader.PeekToken();
            if ((token.HasText("IF") == true)) {
                reader.ReadToken();
                reader.SkipUntil("NOT");
                reader.SkipUntil("EXISTS");
                return true;
            }
            else {
                return false;
            }
        }
        
        /// <summary>
        /// The name from ConditionUtil.Z is rebuilt through Mid.ForQualified from its raw text,
        /// alias name and table name, and then rendered; CREATE SCHEMA uses this too, so both
        /// statements share the same name handling.
        /// </summary>
        public static Mid ParseTableName(TokenReader reader, SqlDialect dialect) {
            Token token = reader.PeekToken();
            if ((token.IsEmpty() == true)) {
                throw reader.CreateError(ErrorFactory2.v("Expected table name but statement ended prematurely."));
            }
            Mid parsed = ConditionUtil.Z(reader, dialect);
            Mid name = Mid.ForQualified(parsed.GetRawText(), parsed.GetAliasName(), parsed.GetTableName()).Render();
            return name;
        }
        
        public string GetLocation() {
            string result = this.location;
            return result;
        }
        
        public ExprList<FieldInfo2> GetColumns() {
            ExprList<FieldInfo2> result = this.columnList;
            return result;
        }
        
        /// <summary>
        /// A new list affects output only while columnMode is 0, and it is read again on the next
        /// ToSql call.
        /// </summary>
        public void SetColumns(ExprList<FieldInfo2> list) {
            this.columnList = list;
        }
        
        /// <summary>
        /// Renders columnList into columnDefinitions: each field.k in backticks, then field.V, a
        /// parenthesized field.X, NOT NULL when field.S is false, DEFAULT field.Q when that is not
        /// empty, and UNIQUE when field.F is set. When includePrimaryKey is set, fields with P set
        /// are gathered in column order for a closing PRIMARY KEY clause.
        /// </summary>
        private void BuildColumnDefinitions(bool includePrimaryKey) {
            ExprList<FieldInfo2> list = this.columnList;
            SqlStringBuilder keys = new SqlStringBuilder();
            if ((list.j() > 0)) {
                SqlStringBuilder definitions = new SqlStringBuilder();
                ExprEnumerator<FieldInfo2> enumerator = list.Y();
                try {
                    for (
                    ; enumerator.MoveNext(); 
                    ) {
                        FieldInfo2 field = enumerator.Current;
                        if ((definitions.O() > 0)) {
                            definitions.SL(", ");
                        }
                        definitions.SL("`").SL(field.k).SL("`");
                        if ((KeywordValidator.uh(field.V) == false)) {
                            definitions.SL(" ").SL(field.V);
                        }
                        if ((field.X.Length > 0)) {
                            definitions.SL("(").SL(field.X);
                            // field.b is added after a comma only when KeywordValidator.QO matches
                            // field.V against FLOAT, DOUBLE or DECIMAL; for other types the
                            // parentheses hold field.X alone.
                            if ((KeywordValidator.uh(field.b) == false)) {
                                // generate value with precision and scale for float, double & decimal
                                if ((KeywordValidator.QO("FLOAT", field.V) || KeywordValidator.QO("DOUBLE", field.V) ||  KeywordValidator.QO("DECIMAL", field.V)) == true){
                                    definitions.SL(", ").SL(field.b);
                                }
                            }
                            definitions.SL(")");
                        }
                        // keys is built separately from definitions and is used only in the
                        // closing clause below.
                        if (((includePrimaryKey == true) 
                                    && (field.P == true))) {
                            if ((keys.O() > 0)) {
                                keys.SL(", ");
                            }
                            keys.SL("`").SL(field.k).SL("`");
                        }
                        if ((field.S == false)) {
                            definitions.SL(" NOT NULL");
                        }
                        if ((field.Q.Equals("") == false)) {
                            definitions.SL(" DEFAULT ").SL(field.Q);
                        }
                        if ((field.F == true)) {
                            definitions.SL(" UNIQUE");
                        }
                    }
                }
                finally {
                    if ((enumerator != null)) {
                        ((System.IDisposable)(enumerator)).Dispose();
                    }
                }
                // The clause comes after every column, separated by a comma; CONSTRAINT and its
                // name are included only when StripConstraint found one.
                if (((includePrimaryKey == true) 
                            && (keys.O() > 0))) {
                    definitions.SL(",");
                    if ((this.constraintName != null)) {
                        definitions.SL(" CONSTRAINT ").SL(this.constraintName);
                    }
                    definitions.SL(" PRIMARY KEY (").SL(keys.ToString()).SL(")");
                }
                this.columnDefinitions = definitions.ToString();
            }
        }
        
        public override void Accept(IVisitorSink visitor) {
        }
        
        public override object Clone() {
            // The dialect is null here; CopyFrom then fills the instance, including the base
            // fields.
            CreateTableStatement statement = new CreateTableStatement(null);
            statement.CopyFrom(this);
            return statement;
        }
        
        protected override void CopyFrom(CommandParameters source) {
            base.CopyFrom(source);
            CreateTableStatement other = ((CreateTableStatement)(source));
            this.orReplace = other.orReplace;
            this.external = other.external;
            this.ifNotExists = other.ifNotExists;
            this.ceg = other.ceg;
            this.cef = other.cef;
            this.statementKind = other.statementKind;
            this.trailingText = other.trailingText;
            this.columnMode = other.columnMode;
            // columnList is replaced with the result of Mk rather than assigned directly; the
            // other reference fields are assigned from the source.
            this.columnList = ((other.columnList == null) ? null : ((ExprList<FieldInfo2>)(other.columnList.Mk())));
            this.constraintName = other.constraintName;
            this.rawColumnText = other.rawColumnText;
            this.columnDefinitions = other.columnDefinitions;
            this.tableProvider = other.tableProvider;
            this.location = other.location;
            this.sqlText = other.sqlText;
        }
        
        public override string ToString() {
            return this.sqlText;
        }
        
        /// <summary>
        /// In column mode 0, definitions are rebuilt on every call, so includePrimaryKey can differ
        /// between calls. Mode 1 emits rawColumnText unchanged. The prefix depends on the kind
        /// code, and trailingText always comes last.
        /// </summary>
        public string ToSql(bool includePrimaryKey) {
            string sql;
            if (((statementKind == 4)
                        || (statementKind == 3))) {
                sql = sqlText;
            } else {
            SqlStringBuilder builder = new SqlStringBuilder();
            if ((statementKind == 1)) {
                if ((orReplace == true)) {
                    builder.SL("CREATE OR REPLACE TABLE ");
                } else {
                    builder.SL("CREATE TABLE ");
                    if ((ifNotExists == true)) {
                        builder.SL("IF NOT EXISTS ");
                    }
                }
            } else if ((statementKind == 2)) {
                builder.SL("CREATE ");
                if ((external == true)) {
                    builder.SL("EXTERNAL ");
                }
                builder.SL("TABLE  ");
                if ((ifNotExists == true)) {
                    builder.SL("IF NOT EXISTS ");
                }
            } else if ((statementKind == 0)) {
                builder.SL("CREATE TABLE ");
                if ((ifNotExists == true)) {
                    builder.SL("IF NOT EXISTS ");
                }
            }
            builder.SL(this.ceg.RenderQuoted('`'));
            if ((this.columnMode == 0)) {
                this.BuildColumnDefinitions(includePrimaryKey);
                if ((KeywordValidator.uh(columnDefinitions) == false)) {
                    builder.SL(" (").SL(this.columnDefinitions).SL(")");
                }
            }
            else {
                if ((this.columnMode == 1)) {
                    if ((KeywordValidator.uh(rawColumnText) == false)) {
                        builder.SL(" (").SL(this.rawColumnText).SL(")");
                    }
                }
            }
            // Only kind 1 gets USING, which covers both an explicit USING clause and a replace
            // statement that relies on the DELTA default.
            if ((this.statementKind == 1)) {
                builder.SL(" USING ").SL(this.tableProvider);
            }
            builder.SL(this.trailingText);
            sql = builder.ToString();
            }
            return sql;
        }
    }
}
