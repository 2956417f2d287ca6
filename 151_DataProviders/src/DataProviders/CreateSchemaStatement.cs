/*
 * Parses a CREATE SCHEMA statement from a token reader into an IF NOT EXISTS flag, a schema name
 * and the statement text that follows the name, and renders it back as SQL with the name quoted in
 * backticks. Parsing reuses the static IF NOT EXISTS and name helpers of CreateTableStatement, so
 * both statements read names the same way. Clone builds an instance with a null dialect and then
 * copies each field through CopyFrom.
 */
using EvdeFen.Sql;

namespace DataProviders
{
    using EvdeFen.Sql;
    using EvdeFen.ODBCm;
    
    internal class CreateSchemaStatement : xEM {
        
        private string sqlText;
        
        private bool ifNotExists;
        
        private Mid schemaName;
        
        private string trailingText;

        public CreateSchemaStatement(SqlDialect dialect) : 
                base(dialect) {
        }
        
        public CreateSchemaStatement(TokenReader reader, SqlDialect dialect) : 
                base(dialect) {
            // The whole statement text is kept so ToString can return it unchanged.
            this.sqlText = reader.GetText();
            this.ifNotExists = CreateTableStatement.ParseIfNotExists(reader);
            Token token = reader.PeekToken();
            // An empty peeked token means the input ended after CREATE SCHEMA or IF NOT EXISTS, so
            // the error is raised before name parsing starts.
            if ((token.IsEmpty() == true)) {
                throw reader.CreateError(ErrorFactory2.v("Expected schema name but statement ended prematurely."));
            }
            this.schemaName = CreateTableStatement.ParseTableName(reader, dialect);
            // The text from the reader's position after the name is kept and appended by ToSql
            // right after the quoted name.
            this.trailingText = SqlFormatter.U(this.sqlText, reader.GetPosition());
            // Reads the remaining tokens until HasNext returns true.
            for (
            ; (reader.HasNext() == false); 
            ) {
                reader.ReadToken();
            }
        }
        
        public override void Accept(IVisitorSink visitor) {
        }
        
        public override object Clone() {
            CreateSchemaStatement statement = new CreateSchemaStatement(null);
            statement.CopyFrom(this);
            return statement;
        }
        
        protected override void CopyFrom(CommandParameters source) {
            base.CopyFrom(source);
            // The cast requires source to be a CreateSchemaStatement; any other CommandParameters
            // type throws InvalidCastException here, after the base copy has already run.
            CreateSchemaStatement other = ((CreateSchemaStatement)(source));
            this.sqlText = other.sqlText;
            this.ifNotExists = other.ifNotExists;
            this.schemaName = other.schemaName;
            this.trailingText = other.trailingText;
        }
        
        public override string ToString() {
            return this.sqlText;
        }
        
        public string ToSql() {
            SqlStringBuilder builder = new SqlStringBuilder();
            builder.SL("CREATE SCHEMA ");
            if ((this.ifNotExists == true)) {
                builder.SL("IF NOT EXISTS ");
            }
            builder.SL(this.schemaName.RenderQuoted('`'));
            // trailingText is appended with no separator added, so any spacing between the name
            // and the rest comes from the stored text.
            builder.SL(this.trailingText);
            string sql = builder.ToString();
            
            return sql;
        }
    }
}
