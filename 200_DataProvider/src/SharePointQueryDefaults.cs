/*
 * Extends ColumnListBuilder with private key names and CAML fragments for a non-null ID filter and
 * ordering by ID.
 */
namespace DataProvider
{
	internal class SharePointQueryDefaults : ColumnListBuilder
	{
		private static string SelectColumnsKey = "SPSelectColumns";

		private static string CamlQueryKey = "CAMLQuery";

		private static string NotNullIdCondition = "<IsNotNull><FieldRef Name='ID'/></IsNotNull>";

		private static string OrderByIdClause = "<OrderBy><FieldRef Name=\"ID\" /></OrderBy>";
	}
}
