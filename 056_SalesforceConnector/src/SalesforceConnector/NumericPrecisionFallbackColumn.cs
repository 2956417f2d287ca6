/*
 * Returns a row's NumericPrecision as an int when it is zero or more and the DataType code is 2,
 * 7, 8, 10, 11, 12, 15 or 21, and null otherwise; its type reference comes from code 11.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal sealed class NumericPrecisionFallbackColumn : SchemaColumnBase
	{
		private TypeReference typeRef;

		public override object GetValue(SchemaContext context, MetadataRow row)
		{
			int precision = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "NumericPrecision", 16), -1);
			int dataType = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "DataType", 16), -1);
			object result;
			if (precision <= -1)
			{
				result = null;
				return result;
			}
			// Example: precision 18 with DataType 7 gives 18, while the same precision with
			// DataType 5 gives null.
			switch (dataType)
			{
			case 2:
			case 7:
			case 8:
			case 10:
			case 11:
			case 12:
			case 15:
			case 21:
				result = precision;
				return result;
			}
			result = null;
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
