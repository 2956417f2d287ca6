/*
 * Maps a row's NumericScale by DataType: codes 5 and 6 keep a non-negative scale or fall back to
 * 6, code 17 keeps it or falls back to 0, and any other code gives null.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal sealed class NumericScaleFallbackColumn : SchemaColumnBase
	{
		private TypeReference typeRef;

		public override object GetValue(SchemaContext context, MetadataRow row)
		{
			int scale = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "NumericScale", 16), -1);
			int dataType = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "DataType", 16), -1);
			object result;
			switch (dataType)
			{
			default:
				result = null;
				break;
			case 5:
			case 6:
				result = ((scale > -1) ? scale : 6);
				break;
			case 17:
				result = ((scale > -1) ? scale : 0);
				break;
			}
			return result;
		}

		public override TypeReference GetTypeRef(SchemaContext context)
		{
			TypeReference result;
			// The type reference from code 11 is made once and cached.
			if (this.typeRef == null)
			{
				this.typeRef = MetadataHelper.CreateTypeRef(context, 11);
			}
			result = this.typeRef;
			return result;
		}
	}
}
