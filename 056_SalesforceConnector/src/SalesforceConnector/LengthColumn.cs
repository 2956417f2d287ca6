/*
 * Schema column that reports a row's Length only when the row's DataType code is 16 or 1, and null
 * otherwise, typed by a reference built from code 11.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal sealed class LengthColumn : SchemaColumnBase
	{
		private TypeReference typeRef;

		public override object GetValue(SchemaContext context, MetadataRow row)
		{
			int length = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "Length", 16), -1);
			int dataType = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "DataType", 16), -1);
			object result;
			switch (dataType)
			{
			default:
				result = null;
				break;
			case 16:
			case 1:
				result = length;
				break;
			}
			return result;
		}

		public override TypeReference GetTypeRef(SchemaContext context)
		{
			TypeReference result;
			if (this.typeRef == null)
			{
				// Built on the first call and reused afterwards, so the context passed on later
				// calls is not used.
				this.typeRef = MetadataHelper.CreateTypeRef(context, 11);
			}
			result = this.typeRef;
			return result;
		}
	}
}
