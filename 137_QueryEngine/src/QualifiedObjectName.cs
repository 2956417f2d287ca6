/*
 * Three public name fields with no behaviour; any of them may be null.
 */
namespace QueryEngine
{
	internal class QualifiedObjectName
	{
		public string CatalogName;

		public string SchemaName;

		public string TableName;
	}
}
