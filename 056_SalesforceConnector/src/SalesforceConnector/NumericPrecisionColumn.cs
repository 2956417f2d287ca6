/*
 * Schema column that exposes a row's NumericPrecision only when the value is non-negative and the
 * row's DataType code is one of eight listed codes; every other row yields null.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal sealed class NumericPrecisionColumn : SchemaColumnBase
	{
		private TypeReference typeRef;

		public override object GetValue(SchemaContext context, MetadataRow row)
		{
			int precision = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "NumericPrecision", 16), -1);
			int dataType = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "DataType", 16), -1);
			object result;
			// A precision at or below -1, the fallback passed to ToInt, returns null before the
			// data type is checked; a precision of 0 passes through.
			if (precision <= -1)
			{
				result = null;
				return result;
			}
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
			if (this.typeRef == null)
			{
				this.typeRef = MetadataHelper.CreateTypeRef(context, 11);
			}
			result = this.typeRef;
			return result;
		}
	}
}
