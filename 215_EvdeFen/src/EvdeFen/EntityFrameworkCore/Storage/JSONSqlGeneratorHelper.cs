/*
 * Identifier quoting for the JSON driver. The static constructor reads the opening and closing
 * quote characters from SYS_SQLINFO once, on first use of the type, and keeps them in static
 * fields shared by every instance. Both DelimitIdentifier overloads wrap the identifier in those
 * characters.
 */
using System.Text;
using Microsoft.EntityFrameworkCore.Storage;
using System.Data.Common;
using System.Data.CData.JSON;

namespace EvdeFen.EntityFrameworkCore.Storage
{
    public class JSONSqlGeneratorHelper : RelationalSqlGenerationHelper
    {
        private static string OpenQuote, CloseQuote, IdentifierQuotePattern;

        static JSONSqlGeneratorHelper()
        {
            DbCommand command = (DbCommand) new JSONConnection().CreateCommand();
            command.CommandText = "SELECT VALUE FROM SYS_SQLINFO WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'";
            OpenQuote = command.ExecuteScalar().ToString();
            command.CommandText = "SELECT VALUE FROM SYS_SQLINFO WHERE NAME = 'IDENTIFIER_QUOTE_CLOSE_CHAR'";
            CloseQuote = command.ExecuteScalar().ToString();
            // Example: with [ and ] as quote characters the pattern is "[{0}]", so Name becomes
            // [Name].
            IdentifierQuotePattern = OpenQuote + "{0}" + CloseQuote;
        }

        public JSONSqlGeneratorHelper(RelationalSqlGenerationHelperDependencies dependencies) : base(dependencies)
        {
        }

        public override string BatchTerminator
        {
            // An empty terminator means no separator text is written between statements in
            // generated scripts.
            get { return string.Empty; }
        }

        public override string DelimitIdentifier(string identifier)
        {
            // The identifier is inserted as given, producing the same text as the StringBuilder
            // overload.
            return string.Format(IdentifierQuotePattern, identifier);
        }

        public override void DelimitIdentifier(StringBuilder builder, string identifier)
        {
            builder.Append(OpenQuote).Append(identifier).Append(CloseQuote);
        }
    }
}
