/*
 * Statement for a bare COMMIT: parsing accepts the keyword and nothing after it.
 */
using System.IO;
using System.Web;
using System.Security.Cryptography;
namespace QueryEngine {
    internal
    class CommitStatement: DbObject {
        public CommitStatement(EmptyDialect dialect): base(dialect) {
        }

        public override void Accept(IVisitor visitor) {
        }

        /// <summary>
        /// Any token after COMMIT other than the end marker raises a query error quoting that
        /// token's text.
        /// </summary>
        public CommitStatement(SqlText text, EmptyDialect dialect): base(dialect) {
            text.Expect("COMMIT");
            ParameterToken token = text.NextToken();
            if (!(token.IsEnd())) {
        throw ExceptionFactory3.Create("QueryException", "Unexpected token encountered: [{0}].", new[] {
            token.Text
        });
    }
        }

        public override object Clone() {
            // The copy starts with a null dialect and takes its state from this statement through
            // CopyFrom.
            CommitStatement copy = new CommitStatement((EmptyDialect)null);
            copy.CopyFrom(this);
            return copy;
        }

        protected override void CopyFrom(DbObject source) {
            base.CopyFrom(source);
        }
    }
}
