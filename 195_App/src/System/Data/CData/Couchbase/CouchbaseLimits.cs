/*
 * Supplies backtick identifier quoting ("`{0}`") for Couchbase query text.
 */
namespace System.Data.CData.Couchbase {
    using System.Data.CData.Common;

	internal class CouchbaseLimits : Limits {
		public override FieldQuoting IdentifierQuotingProvider () {
			FieldQuoting quotes = new FieldQuoting ("`{0}`", FieldQuoting.Style.Default(), true, false, true, false, false, true);
			return quotes;
		}
		
	}

}
