/*
 * Holds an error condition under the fixed number 29: a symbol at index 0, a description at index
 * 1 and an info map at index 2. Other frames call ParseErrorCondition to turn one of their entries
 * into an ErrorCondition. It returns null when the entry is null or when its T() check is true.
 */
namespace Compression
{
	internal sealed class ErrorCondition : AmqpValue
	{
		public ErrorCondition()
		{
			this.m(AmqpValue.l(29L));
			this.T(192);
		}

		public ErrorCondition(string condition, string description)
		{
			this.m(AmqpValue.l(29L));
			this.T(192);
			this.SetConditionSymbol(condition);
			this.SetDescriptionText(description);
		}

		public string GetConditionSymbol()
		{
			// A missing symbol reads as null, but a missing description reads as an empty string.
			string text = this.c(this.e(0), null);
			return text;
		}

		public string GetDescription()
		{
			string text = this.X(this.e(1), "");
			return text;
		}

		public System.Collections.Hashtable GetInfo()
		{
			System.Collections.Hashtable hashtable = this.nD(this.e(2));
			return hashtable;
		}

		public bool HasDescription()
		{
			bool flag = this.D(1);
			return flag;
		}

		public bool HasInfo()
		{
			bool flag = this.D(2);
			return flag;
		}

		public void SetConditionSymbol(string value)
		{
			this.w(AmqpValue.o(value), 0);
		}

		public void SetDescriptionText(string value)
		{
			this.w(AmqpValue.i(value), 1);
		}

		public static ErrorCondition ParseErrorCondition(AmqpValue value)
		{
			bool flag = value != null && !value.T();
			ErrorCondition result;
			if (!flag)
			{
				result = null;
			}
			else
			{
				// A new ErrorCondition is filled from value through ns, so the result carries the
				// number 29 set by the constructor.
				ErrorCondition condition = new ErrorCondition();
				condition.ns(value);
				result = condition;
			}
			return result;
		}
	}
}
