/*
 * Wraps section 115, which MessageTransfer uses as its properties section. Index 0 holds the
 * initial data, and indices 6 and 7 hold the response data and context. Each setter writes null to
 * its index when ArrayUtilities.iV returns true for the input.
 */
namespace Compression
{
	internal sealed class SaslResponseSection : AmqpValue
	{
		public SaslResponseSection()
		{
			this.m(AmqpValue.l(115L));
			this.T(192);
		}

		/// <summary>
		/// Returns empty when index 0 is absent or its h() is 64. For 161 or 177 it returns yG()
		/// directly; otherwise it returns nX(settled).
		/// </summary>
		public string GetEncodedValue(bool settled)
		{
			AmqpValue value = this.e(0);
			string result;
			bool flag = value != null && value.h() != 64;
			if (!flag)
			{
				result = "";
			}
			else
			{
				flag = (value.h() != 161 && value.h() != 177);
				if (!flag)
				{
					result = value.yG();
				}
				else
				{
					result = value.nX(settled);
				}
			}
			return result;
		}

		public string GetResponseData()
		{
			string result = this.c(this.e(6), "");
			return result;
		}

		public string GetResponseContext()
		{
			string result = this.c(this.e(7), "");
			return result;
		}

		public void SetInitialData(string value)
		{
			this.w(ArrayUtilities.iV(value) ? null : AmqpValue.i(value), 0);
		}

		public void SetResponseData(string value)
		{
			this.w(ArrayUtilities.iV(value) ? null : AmqpValue.o(value), 6);
		}

		public void SetResponseContextValue(string value)
		{
			this.w(ArrayUtilities.iV(value) ? null : AmqpValue.o(value), 7);
		}
	}
}
