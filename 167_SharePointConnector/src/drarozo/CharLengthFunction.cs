/*
 * Returns the length of a string argument directly; any other argument goes to a new Asr created
 * on each call, whose result is returned.
 */
using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for CharLenFunction.
	/// </summary>
	internal class CharLengthFunction : ud
	{
		public CharLengthFunction()
			: base("CHAR_LENGTH", 11, 1, 1)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);

			if (args[0] is string)
			{
				return ((string)args[0]).Length;
			}
			else
			{
				Asr lenFunc = new Asr();
				return lenFunc.Ha(driver, args);
			}
		}
	}
}
