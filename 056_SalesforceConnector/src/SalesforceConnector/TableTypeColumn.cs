/*
 * Reports a row's TableType text, renaming TABLE to BASE TABLE and passing every other value
 * through, typed by a cached reference from code 16.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal sealed class TableTypeColumn : SchemaColumnBase
	{
		private TypeReference typeRef;

		public override object GetValue(SchemaContext context, MetadataRow row)
		{
			string tableType = (string)MetadataHelper.GetField(row, "TableType", 16);
			object result;
			if (SafeStringUtil.SafeEquals(tableType, "TABLE"))
			{
				result = "BASE TABLE";
			}
			else
			{
				// Other values, such as VIEW, pass through unchanged.
				result = tableType;
			}
			return result;
		}

		public override TypeReference GetTypeRef(SchemaContext context)
		{
			TypeReference result;
			if (typeRef == null)
			{
				typeRef = MetadataHelper.CreateTypeRef(context, 16);
			}
			result = typeRef;
			return result;
		}
	}
}
