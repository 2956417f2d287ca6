/*
 * Labels a metadata row UNICODE when its DataType code is 16 and yields null for every other code,
 * including the -1 fallback passed to ToInt.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal sealed class UnicodeColumn : SchemaColumnBase
	{
		private TypeReference typeRef;

		public override object GetValue(SchemaContext context, MetadataRow row)
		{
			int dataType = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "DataType", 16), -1);
			object result;
			if (dataType == 16)
			{
				result = "UNICODE";
			}
			else
			{
				result = null;
			}
			return result;
		}

		public override TypeReference GetTypeRef(SchemaContext context)
		{
			TypeReference result;
			if (this.typeRef == null)
			{
				// Built on first use and reused afterwards.
				this.typeRef = MetadataHelper.CreateTypeRef(context, 16);
			}
			result = this.typeRef;
			return result;
		}
	}
}
