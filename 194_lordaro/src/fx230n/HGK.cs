using System;
using MelmeTro;

namespace fx230n
{
	internal class HGK : W
	{
		public static tt n(string code, string message, params object[] args)
		{
			return RC.h(HGK.Y, code, message, args);
		}

		public string I(string kind, string message)
		{
			string result = message;
			// Only a kind equal to RC.S is looked up. Other kinds, and entries whose lookup
			// satisfies OO.Bg, return message unchanged. A null kind throws, since Equals is
			// called on it.
			bool flag = kind.Equals(RC.S);
			if (flag)
			{
				string text = this.messages.i(message);
				flag = !OO.Bg(text);
				if (flag)
				{
					result = text;
				}
			}
			return result;
		}

		public static tt C(Exception exception)
		{
			// A non-tt exception becomes an RL. A tt is rebuilt from its M() and e() values, with
			// the original passed as the third argument.
			bool flag = !(exception is tt);
			tt result;
			if (flag)
			{
				result = new RL(exception);
			}
			else
			{
				tt ex = (tt)exception;
				result = new tt(ex.M(), ex.e(), ex);
			}
			return result;
		}

		protected internal HGK()
		{
			this.messages = new avF<string, string>();
			this.messages.i("Column {0} is required", "Column {0} is required");
			this.messages.i("[{0}] statement with range is not supported", "[{0}] statement with range is not supported");
			this.messages.i("[{0}] column is required in the WHERE clause in order to perform this operation", "[{0}] column is required in the WHERE clause in order to perform this operation");
			this.messages.i("Operator {0} not supported", "Operator {0} not supported");
			this.messages.i("The range format was invalid. Use the format A1:C4 to specify a range.", "The range format was invalid. Use the format A1:C4 to specify a range.");
			this.messages.i("Range is not supported for defined tables with range. To use this range you should add another define table with proper range or add a new define table without range", "Range is not supported for defined tables with range. To use this range you should add another define table with proper range or add a new define table without range");
			this.messages.i("A worksheet could not be found that matches the definition of the define table [{0}]", "A worksheet could not be found that matches the definition of the define table [{0}]");
			this.messages.i("No columns exist on this worksheet.", "No columns exist on this worksheet.");
			this.messages.i("[{0}] parameter must be an integer greater than 0", "[{0}] parameter must be an integer greater than 0");
			this.messages.i("[{0}] statement supports only equal(=) operator.", "[{0}] statement supports only equal(=) operator.");
			this.messages.i("Invalid [{0}] property value", "Invalid [{0}] property value");
			this.messages.i("'{0}' statement is not supported.", "'{0}' statement is not supported.");
			this.messages.i("ID out of range. ID must be an integer equal or greater than {0} and equal or lower than {1}", "ID out of range. ID must be an integer equal or greater than {0} and equal or lower than {1}");
			this.messages.i("ID out of range. ID must be an integer greater than {0}", "ID out of range. ID must be an integer greater than {0}");
			this.messages.i("[{0}] parameter is required to perform this operation.", "[{0}] parameter is required to perform this operation.");
			this.messages.i("[Id] column must be an integer value greater than [{0}] when header connection property is set to true.", "[Id] column must be an integer value greater than [{0}] when header connection property is set to true.");
			this.messages.i("[Id] column must be an integer value greater than [{0}] when header connection property is set to false.", "[Id] column must be an integer value greater than [{0}] when header connection property is set to false.");
			this.messages.i("If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.", "If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.");
		}

		private avF<string, string> messages;

		/// <summary>
		/// Y is the instance that n passes to RC.h. As a static field it is created once, when HGK
		/// is first used, so the message table is built only then.
		/// </summary>
		public static HGK Y = new HGK();
	}
}
