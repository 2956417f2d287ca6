/*
 * Parses a CREATE VIEW statement from a token reader into option flags and a name, keeps the raw
 * statement text, and can rebuild CREATE SQL from those parts. The constructor takes the reader's
 * text first, then reads IF NOT EXISTS and the name through CreateTableStatement helpers, and
 * derives the body from that text and the reader position. Clone makes an instance with a null
 * dialect and fills it through CopyFrom. ToString returns the stored raw text, while ToCreateSql
 * assembles new SQL from the parsed parts.
 */
using System;

namespace DataProviders
{
    class ViewDefinition : DbObjectBase
    {
        private bool orReplace = false;
        private bool isTemporary = false;
        private bool isGlobal = false;
        private bool ifNotExists = false;
        private String definitionText;
        
        private String bodyText = "";

        public ViewDefinition(SqlDialect dialect):base(dialect)
        {

        }

        /// <summary>
        /// The replace, temporary and global flags come from the caller rather than the reader;
        /// only IF NOT EXISTS and the name are parsed here.
        /// </summary>
        public ViewDefinition(TokenReader reader, SqlDialect dialect, bool replace, bool temporary, bool global)
            : base(dialect)
        {
            // The text is captured before any further reads, and ToString returns it unchanged.
            definitionText = reader.GetText();
			orReplace = replace;
			isTemporary = temporary;
			isGlobal = global;
            ifNotExists =CreateTableStatement.ParseIfNotExists(reader);
            ceg = CreateTableStatement.ParseTableName(reader, dialect);
			cef = ceg.v();
            // bodyText depends on the position reached after the name is parsed, so this step must
            // follow the name parsing.
            bodyText = SqlFormatter.U(definitionText, reader.GetPosition());
			while (!reader.HasNext())
			{
			    reader.ReadToken();
			}
        }


        public override void Visit(IVisitorSink sink)
        {
        }

        public override Object Clone()
        {
            ViewDefinition copy = new ViewDefinition(null);
            copy.CopyFrom(this);
            return copy;
        }

        protected override void CopyFrom(CommandParameters source)
        {
            base.CopyFrom(source);
            ViewDefinition other = (ViewDefinition)source;
            orReplace = other.orReplace;
            isTemporary = other.isTemporary;
            isGlobal = other.isGlobal;
            ifNotExists = other.ifNotExists;
            ceg = other.ceg;
            cef = other.cef;
            bodyText = other.bodyText;
            this.definitionText = other.definitionText;
        }

        public override String ToString()
        {
            String text = this.definitionText;
            return text;

        }

        public String ToCreateSql()
        {
            SqlStringBuilder b = new SqlStringBuilder();
            b.SL("CREATE ");
            if (orReplace)
            {
                b.SL("OR REPLACE ");
            }
            if (isTemporary)
            {
                // GLOBAL is written only together with TEMPORARY, so isGlobal alone adds nothing;
                // temporary plus global gives "CREATE GLOBAL TEMPORARY VIEW ".
                if (isGlobal)
                {
                    b.SL("GLOBAL ");
                }
                b.SL("TEMPORARY ");
            }
            b.SL("VIEW ");
		    if(ifNotExists){
			    b.SL("IF NOT EXISTS ");
		    }
		    b.SL(ceg.X('`'));
		    // bodyText is appended straight after the name, with no separator added here.
		    b.SL(bodyText);
            String sql = b.ToString();
            return sql;
        }
    }
}
