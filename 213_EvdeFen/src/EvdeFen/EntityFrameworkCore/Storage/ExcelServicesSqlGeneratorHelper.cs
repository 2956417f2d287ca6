using System.Data.Common;
using System.Data.CData.ExcelServices;
using System.Text;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.Storage
{
    /// <summary>
    /// Quotes identifiers with the open and close characters the driver reports in SYS_SQLINFO, so
    /// generated SQL uses the driver's own quoting.
    /// </summary>
    public class ExcelServicesSqlGeneratorHelper : RelationalSqlGenerationHelper
    {
		// We use properties from the connection hence a static constructor
        private static string OpenQuote;
		private static string CloseQuote;
		private static string IdentifierQuotePattern;
		/// <summary>
		/// Runs once per process on a new connection. If either query throws, the type initializer
		/// fails and every later use of this class throws TypeInitializationException.
		/// </summary>
		static ExcelServicesSqlGeneratorHelper()
        {
			DbCommand command = new ExcelServicesConnection().CreateCommand();
			command.CommandText = "SELECT VALUE FROM SYS_SQLINFO WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'";
			OpenQuote = command.ExecuteScalar().ToString();
            command.CommandText = "SELECT VALUE FROM SYS_SQLINFO WHERE NAME = 'IDENTIFIER_QUOTE_CLOSE_CHAR'";
			CloseQuote = command.ExecuteScalar().ToString();
			// With '[' and ']' the pattern is "[{0}]", so "Orders" becomes "[Orders]".
			IdentifierQuotePattern = OpenQuote + "{0}" + CloseQuote;
		}
        /// <summary>
        ///     Initializes a new instance of the <see cref="ExcelServicesSqlGeneratorHelper" /> class.
        /// </summary>
        /// <param name="dependencies"> Parameter object containing dependencies for this service. </param>
        public ExcelServicesSqlGeneratorHelper(
            RelationalSqlGenerationHelperDependencies dependencies)
            : base(dependencies)
        {
        }

        /// <summary>
        ///     Gets the string used to separate batches of SQL statements.
        /// </summary>
        public override string BatchTerminator => string.Empty;

        /// <summary>
        ///     Returns the delimited version of the given identifier.
        /// </summary>
        /// <param name="identifier"> The identifier to be delimited. </param>
        /// <returns> The delimited identifier. </returns>
        public override string DelimitIdentifier(string identifier) => string.Format(IdentifierQuotePattern, identifier);

        public override void DelimitIdentifier(StringBuilder builder, string identifier) => builder.Append(OpenQuote).Append(identifier).Append(CloseQuote);
    }
}
