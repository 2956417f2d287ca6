/*
 * Returns the character count of a string argument and hands every other value, null included, to
 * a new OctetLengthFunction with the same context and arguments.
 */
namespace QueryEngine
{
	internal class CharLengthFunction : FunctionBase
	{
		public CharLengthFunction() : base("CHAR_LENGTH", 11, 1, 1)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			if (args[0] is string)
			{
				return ((string)args[0]).Length;
			}
			OctetLengthFunction octetLength = new OctetLengthFunction();
			return octetLength.Evaluate(context, args);
		}
	}
}
