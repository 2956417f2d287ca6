/*
 * Implements ASCII: returns as a boxed int the UTF-16 code of the first character of the
 * argument's text, for example 65 for "A", or 0 for an empty string.
 */
using QueryEngine;
namespace QueryEngine
{
	internal class AsciiFunction : FixedArityFunction
	{
		public AsciiFunction() : base("ASCII", 11, 1, 1)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			string text = FixedArityFunction.converter.h(parameters[0], "\0");
			object result = (text.Length <= 0) ? 0 : ((int)text[0]);
			return result;
		}
	}
}
