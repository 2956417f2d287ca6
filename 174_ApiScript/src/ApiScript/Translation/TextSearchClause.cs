/*
 * Writes a $text filter whose fields are taken from the arguments by position.
 */
namespace ApiScript.Translation {
    internal sealed class TextSearchClause : FilterClause {

        public TextSearchClause(DocumentList<Expression> arguments) : base(arguments) {
        }

        internal override void WriteTo(BsonWriter writer) {
            writer.BeginSimpleElement("$text", 3);
            // Arguments fill $search, $language, $caseSensitive and $diacriticSensitive in that
            // order, each only when enough arguments exist. For example, two arguments give
            // $search and $language, zero gives an empty $text, and a fifth or later argument is
            // ignored.
            if (arguments.j() > 0) {
                writer.BeginSimpleElement("$search", 2);
                writer.SetValue(arguments.c(0).Rq().r(""));
                writer.EndElement();
            }
            if (arguments.j() > 1) {
                writer.BeginSimpleElement("$language", 2);
                writer.SetValue(arguments.c(1).Rq().r(""));
                writer.EndElement();
            }
            if (arguments.j() > 2) {
                writer.BeginSimpleElement("$caseSensitive", 8);
                writer.SetValue(arguments.c(2).Rq().r(""));
                writer.EndElement();
            }
            if (arguments.j() > 3) {
                writer.BeginSimpleElement("$diacriticSensitive", 8);
                writer.SetValue(arguments.c(3).Rq().r(""));
                writer.EndElement();
            }
            writer.EndElement();
        }
    }
}
