/*
 * Error described value, descriptor 29, with a symbol condition at field 0, a string description
 * at 1 and an info map at 2; FromDescribed is the shared way other frames turn a raw field into an
 * Error.
 */
using System.Collections;
namespace ConnectionProperties
{
	internal sealed class Error : DescribedValue
	{
		public Error()
		{
			this.SetDescriptor(DescribedValue.FromULong(29L));
			this.SetFormatCode(192);
		}
		public Error(string statusCode, string statusDescription)
		{
			this.SetDescriptor(DescribedValue.FromULong(29L));
			this.SetFormatCode(192);
			this.SetCondition(statusCode);
			this.SetDescription(statusDescription);
		}
		public string Condition()
		{
			// The condition falls back to null while the description falls back to an empty
			// string.
			string g = ReadSymbol(base.GetField(0), null);
			string result = g;
			return result;
		}
		public string Description()
		{
			string g = ReadString(base.GetField(1), "");
			string result = g;
			return result;
		}
		public Hashtable Info()
		{
			Hashtable g = ReadFieldsMap(base.GetField(2));
			Hashtable result = g;
			return result;
		}
		public bool HasDescription()
		{
			bool g = HasField(1);
			bool result = g;
			return result;
		}
		public bool HasInfo()
		{
			bool g = HasField(2);
			bool result = g;
			return result;
		}
		public void SetCondition(string statusCode)
		{
			base.SetField(DescribedValue.FromSymbol(statusCode), 0);
		}
		public void SetDescription(string statusDescription)
		{
			base.SetField(DescribedValue.FromString(statusDescription), 1);
		}
		public static Error FromDescribed(DescribedValue o)
		{
			// Absent and null-valued fields both yield null, so callers test for null rather than
			// an empty Error; otherwise the raw value is copied into a new Error.
			bool flag = o == null || o.IsNull();
			Error result;
			if (flag)
			{
				result = null;
			}
			else
			{
				Error error = new Error();
				error.CopyFrom(o);
				result = error;
			}
			return result;
		}
	}
}
