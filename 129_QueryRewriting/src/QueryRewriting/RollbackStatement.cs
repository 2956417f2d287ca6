/*
 * Parses a ROLLBACK statement and keeps an optional name taken from the token after the keyword.
 * It gives visitors nothing, and Clone copies the name into a new instance built with a null
 * owner.
 */
namespace QueryRewriting
{
    ///<summary>ROLLBACK</summary>
    public class RollbackStatement : TableStatement
    {
        ///<summary>Transaction or savepoint name</summary>
        private string savepointName;

        public RollbackStatement(ConnectionOwner owner)
          : base(owner)
        {
            // Nothing more to do.
        }

        /// <summary>
        /// ROLLBACK [scope]
        /// scope ::= { TRANSACTION [name] | SAVEPOINT savepointName }
        /// </summary>
        public RollbackStatement(NativeSqlText sql, ConnectionOwner owner)
          : base(owner)
        {
            sql.x("ROLLBACK");
            SqlToken token = sql.W();
            // When y() is true on the token after ROLLBACK the name stays null; otherwise that
            // token's text is stored, and the next token must have y() true, else an
            // unexpected-token error is raised.
            if (!token.y())
            {
                // [TRANSACTION] / [SAVEPOINT]
                savepointName = token.crr;
                token = sql.W();
                if (!token.y())
                { // terminating semicolon
                    throw ErrorFactory.c("QueryException", "Unexpected token encountered: [{0}].", token.crr);
                }
            }
        }

        public string GetSavepointName()
        {
            return savepointName;
        }

        public override void Accept(SqlVisitor visitor)
        {
        }

        public override object Clone()
        {
            RollbackStatement copy = new RollbackStatement(null);
            copy.CopyFrom(this);
            return copy;
        }

        protected override void CopyFrom(TableStatement source)
        {
            base.CopyFrom(source);
            RollbackStatement other = (RollbackStatement)source;
            savepointName = other.GetSavepointName();
        }
    }
}
