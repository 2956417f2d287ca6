/*
 * Creates errors and looks up message text. t builds a gO through YA.A with the shared eak
 * instance and returns it without throwing, so callers write throw VpI.t(code, message, args). f
 * returns the table entry for a message only when language equals YA.s and dN.mo does not hold for
 * the entry; otherwise it returns the message as given. U turns any exception into a gO: an
 * existing gO is rebuilt with its Lc and Li values and itself as inner exception, and any other
 * exception is wrapped in YW.
 */
namespace lordaro
{
	using System;
	using MelmeTroClr;
	
	using EvdeFenClr;

	internal class VpI : N
	{
		/// <summary>
		/// Every entry maps a message template to identical text, {0} and {1} placeholders
		/// included, so a lookup in f returns the template unchanged.
		/// </summary>
		private AKV<string, string> messages = null;

		/// <summary>
		/// Created at type initialization; this is the instance t hands to YA.A.
		/// </summary>
		public static VpI eak = new VpI();

		protected internal VpI()
		{
			messages = new AKV<string, string>();
			messages.g("Column {0} is required", "Column {0} is required");
			messages.g("[{0}] statement with range is not supported", "[{0}] statement with range is not supported");
			messages.g("[{0}] column is required in the WHERE clause in order to perform this operation", "[{0}] column is required in the WHERE clause in order to perform this operation");
			messages.g("Operator {0} not supported", "Operator {0} not supported");
			messages.g("The range format was invalid. Use the format A1:C4 to specify a range.", "The range format was invalid. Use the format A1:C4 to specify a range.");
			messages.g("Range is not supported for defined tables with range. To use this range you should add another define table with proper range or add a new define table without range", "Range is not supported for defined tables with range. To use this range you should add another define table with proper range or add a new define table without range");
			messages.g("A worksheet could not be found that matches the definition of the define table [{0}]", "A worksheet could not be found that matches the definition of the define table [{0}]");
			messages.g("No columns exist on this worksheet.", "No columns exist on this worksheet.");
			messages.g("[{0}] parameter must be an integer greater than 0", "[{0}] parameter must be an integer greater than 0");
			messages.g("[{0}] statement supports only equal(=) operator.", "[{0}] statement supports only equal(=) operator.");
			messages.g("Invalid [{0}] property value", "Invalid [{0}] property value");
			messages.g("'{0}' statement is not supported.", "'{0}' statement is not supported.");
			messages.g("ID out of range. ID must be an integer equal or greater than {0} and equal or lower than {1}", "ID out of range. ID must be an integer equal or greater than {0} and equal or lower than {1}");
			messages.g("ID out of range. ID must be an integer greater than {0}", "ID out of range. ID must be an integer greater than {0}");
			messages.g("[{0}] parameter is required to perform this operation.", "[{0}] parameter is required to perform this operation.");
			messages.g("[Id] column must be an integer value greater than [{0}] when header connection property is set to true.", "[Id] column must be an integer value greater than [{0}] when header connection property is set to true.");
			messages.g("[Id] column must be an integer value greater than [{0}] when header connection property is set to false.", "[Id] column must be an integer value greater than [{0}] when header connection property is set to false.");
			messages.g("If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.", "If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.");
		}

		public static gO t(string code, string message, params object[] args)
		{
			return YA.A(eak, code, message, args);
		}

		/// <summary>
		/// A null language throws at the Equals call.
		/// </summary>
		public string f(string language, string message)
		{
			string text = message;
			if (language.Equals(YA.s))
			{
				string translated = messages.d(message);
				if (!dN.mo(translated))
				{
					text = translated;
				}
			}
			return text;
		}

		/// <summary>
		/// YW is assigned to a gO variable, so it derives from gO and both branches return the same
		/// type.
		/// </summary>
		public static gO U(Exception exception)
		{
			gO result;
			if (exception is gO)
			{
				gO error = (gO)exception;
				result = new gO(error.Lc(), error.Li(), error);
			}
			else
			{
				result = new YW(exception);
			}
			return result;
		}
	}
}
