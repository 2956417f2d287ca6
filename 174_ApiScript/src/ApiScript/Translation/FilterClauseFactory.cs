/*
 * Maps a function name to its filter clause: a name SY matches with "TEXT" gives a
 * TextSearchClause, and any other name gives null, which callers must check.
 */
namespace ApiScript.Translation {
    internal sealed class FilterClauseFactory {

        internal static FilterClause Create(string name, DocumentList<Expression> arguments) {
            FilterClause clause;
            if (StringHelper.SY("TEXT", name)) {
                clause = new TextSearchClause(arguments);
            } else {
                clause = null;
            }
            return clause;
        }
    }
}
