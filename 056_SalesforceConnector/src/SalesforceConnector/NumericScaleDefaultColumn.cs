/*
 * Supplies a NumericScale for DataType codes 5, 6 and 17 only, substituting a default when the row
 * gives none, and returns null for every other code.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal sealed class NumericScaleDefaultColumn : SchemaColumnBase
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
				// A scale of -1, the ToInt fallback, becomes 6 here; for example, a scale of 3
				// stays 3.
				result = ((scale > -1) ? scale : 6);
				break;
			case 17:
				// Code 17 defaults to 0 instead.
				result = ((scale > -1) ? scale : 0);
				break;
			}
			return result;
		}

		public override TypeReference GetTypeRef(SchemaContext context)
		{
			TypeReference result;
			if (typeRef == null)
			{
				typeRef = MetadataHelper.CreateTypeRef(context, 11);
			}
			result = typeRef;
			return result;
		}
	}
}
