/*
 * Base for special filter clauses: each keeps the argument expressions it was built with and
 * writes itself into a BSON filter through WriteTo.
 */
namespace ApiScript.Translation {
    internal abstract class FilterClause {
        protected internal readonly DocumentList<Expression> arguments;

        internal abstract void WriteTo(BsonWriter writer);

        protected internal FilterClause(DocumentList<Expression> arguments) {
            this.arguments = arguments;
        }
    }
}
