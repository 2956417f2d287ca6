/*
 * Yields the row's NumericScale only when it is non-negative and the DataType code is 2, 7, 8, 10,
 * 11, 12, 15 or 21; unlike the defaulting columns, it never supplies a scale of its own.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal sealed class NumericScaleOnlyColumn : SchemaColumnBase
	{
		private TypeReference typeRef;

		public override object GetValue(SchemaContext context, MetadataRow row)
		{
			int scale = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "NumericScale", 16), -1);
			int dataType = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "DataType", 16), -1);
			object result;
			// A scale of 0 is kept; only -1 and below are dropped.
			if (scale <= -1)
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
				result = scale;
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
