/*
 * Turns SQL text into statements by reading a leading keyword from an sV lexer and handing the
 * lexer to the matching statement type; it also splits dotted table names. ParseAll calls
 * ParseNext until lexer.eO() holds and drops null results, while ParseSingle takes only the first
 * result. Each result keeps the keyword, the text from lexer.m() and the parsed UT object, which
 * AsSelect and AsExec narrow to QTF or UH.
 */
using System;

namespace djo160V
{
    internal class TdsStatement
    {
        private string command;
        private string sql;
        private  UT statement    ;
        /// <summary>
        /// Private, so instances come only from ParseNext and FromSql.
        /// </summary>
        private TdsStatement ( string command   , string sql , UT statement  )
        {
            this.command = command;
            this.sql = sql;
            this.statement = statement;
        }
        public string GetSql()
        {
            string result = this.sql;
            return result;
        }
        public UT GetStatement()
        {
            UT result = this.statement;
            return result;
        }
        /// <summary>
        /// Returns null whenever the statement is not a QTF, including when no statement object was
        /// parsed at all.
        /// </summary>
        internal QTF AsSelect()
        {
            QTF result;
            if (statement is QTF)
            {
                result = (QTF)statement;
            }
            else
            {
                result = null;
            }
            return result;
        }
        public static TdsStatement[] ParseAll ( string sql )
        {
            jXM<TdsStatement> statements = new jXM<TdsStatement>();
            sV lexer = new  sV ( sql);
            while( !lexer.eO() )
            {
                TdsStatement tmp = ParseNext(lexer);
                if (tmp != null)
                {
                    statements.Add(tmp);
                }
            }
            // Input for which every ParseNext call returned null ends here with the error from
            // lexer.l.
            if( statements.c() == 0 )
                throw lexer.l(FT.y("Empty statement.", new object[0]));
            TdsStatement[] result = statements.j(typeof(TdsStatement));
            return result;
        }
        public static TdsStatement ParseSingle( string sql )
        {
            sV lexer = new  sV ( sql);
            TdsStatement parsed = ParseNext(lexer);
            if (parsed == null)
                throw lexer.l("Empty statement.");
            TdsStatement retStmt = parsed;
            return retStmt;
        }
        /// <summary>
        /// Wraps raw text without parsing it, so GetStatement, AsSelect and AsExec all return null
        /// for the result.
        /// </summary>
        public static TdsStatement FromSql( string sql )
        {
            TdsStatement result = new TdsStatement (  null  ,   sql    ,  null    );
            return result;
        }
        /// <summary>
        /// Only the last three parts count: for 'a.b.c.d', b gets 'b', cnt gets 'c' and Y gets 'd'.
        /// Y keeps its raw text, while b and cnt are unquoted. With zero parts, all three keep
        /// their QjT defaults.
        /// </summary>
        public static QjT ParseTableName(string name)
        {
            string[] parts = jnO.Os(name, ".");
            QjT ti = new QjT();
            if (parts.Length >= 3)
            {
                ti.b = Unquote(parts[parts.Length - 3]);
                ti.cnt = Unquote(parts[parts.Length - 2]);
                ti.Y = parts[parts.Length - 1];
            }
            else if (parts.Length >= 2)
            {
                ti.b = null;
                ti.cnt = Unquote(parts[parts.Length - 2]);
                ti.Y = parts[parts.Length - 1];
            }
            else if (parts.Length >= 1)
            {
                ti.b = null;
                ti.cnt = null;
                ti.Y = parts[parts.Length - 1];
            }
            QjT result = ti;
            return result;
        }
        /// <summary>
        /// After trimming, the first delimiter pair that both starts and ends the name sends name,
        /// 1 and name.Length - 1 to jRw.K, and the loop stops. A name without such a pair comes
        /// back only trimmed.
        /// </summary>
        static string Unquote( string name )
        {
            name = name.Trim();
            // Stored as opener, closer pairs, which is why the loop steps by 2.
            char[] list = {'[', ']', '"', '"', '\'', '\'', '`', '`'};
            int i = 0;
            for( ; i < list.Length ; i += 2 )
            {
                char open = list[i];
                char close = list[i + 1];
                if( name.StartsWith(open + "") && name.EndsWith(close + "") )
                {
                    name = jRw.K(name, 1, name.Length - 1);
                    break;
                }
            }

            string result = name;
            return result;
        }
        /// <summary>
        /// lexer.P and QTZ.x run before QTZ.N reads the keyword, and a keyword for which K() holds
        /// gives null. Seven keywords choose a statement type. Any other keyword leaves stmt null
        /// and command empty, but a statement is still returned.
        /// </summary>
        static TdsStatement ParseNext(  sV  lexer )
        {
            UT stmt = null   ;
            string command = "";
            lexer.P();
            QTZ.x(lexer);
            sd keyword = QTZ.N(lexer);
            if (keyword.K())
            {
                return null;
            }
            else if (keyword.Equals("SELECT"))
            {
                stmt = new QTF ( lexer);
                command = "SELECT";
            }
            else if ( keyword.Equals("SET"))
            {
                stmt = new QTU ( lexer);
                command = "SET";
            }
            else if ( keyword.Equals("DECLARE"))
            {
                stmt = new QTs ( lexer);
                command = "DECLARE";
            }
            else if ( keyword.Equals("UPDATE"))
            {
                stmt = new sB ( lexer);
                command = "UPDATE";
            }
            else if ( keyword.Equals("INSERT"))
            {
                stmt = new UM ( lexer);
                command = "INSERT";
            }
            else if ( keyword.Equals("DELETE"))
            {
                stmt = new UO ( lexer);
                command = "DELETE";
            }
            else if ( keyword.Equals("EXEC"))
            {
                stmt =new UH ( lexer);
                command = "EXEC";
            }
            // lexer.m() is read only after the chosen statement type has consumed input from the
            // lexer.
            TdsStatement result =
                new  TdsStatement( command  ,  lexer.m() , stmt )  ;
            return result;
        }
        public UH AsExec()
        {
            UH result = this.statement as UH;
            return result;
        }

    }
}
