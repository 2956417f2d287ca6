/*
 * Turns a row's numeric Direction code into a parameter direction word, typed with a reference
 * built once from code 16.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal sealed class ParameterDirectionColumn : SchemaColumnBase
	{
		private TypeReference typeRef;

		public override object GetValue(SchemaContext context, MetadataRow row)
		{
			int direction = SafeStringUtil.ToInt((string)MetadataHelper.GetField(row, "Direction", 16), -1);
			object result;
			// Codes 0 and 2 give INOUT, 3 and 4 give OUT, and 5 gives RETURN; code 1 and any other
			// value, including the -1 fallback, give IN.
			switch (direction)
			{
			case 0:
				result = "INOUT";
				break;
			case 1:
				result = "IN";
				break;
			case 2:
				result = "INOUT";
				break;
			case 3:
				result = "OUT";
				break;
			case 4:
				result = "OUT";
				break;
			case 5:
				result = "RETURN";
				break;
			default:
				result = "IN";
				break;
			}
			return result;
		}

		public override TypeReference GetTypeRef(SchemaContext context)
		{
			TypeReference result;
			if (this.typeRef == null)
			{
				this.typeRef = MetadataHelper.CreateTypeRef(context, 16);
			}
			result = this.typeRef;
			return result;
		}
	}
}
