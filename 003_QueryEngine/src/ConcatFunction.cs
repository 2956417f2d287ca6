/*
 * Implements CONCAT: each argument becomes text through converter.h, with "" as second argument.
 * The texts are passed in argument order to MetadataHelper.Hl, with "" as its first argument, and
 * its result is returned.
 */
using QueryEngine;
namespace QueryEngine
{
	internal class ConcatFunction : FixedArityFunction
	{
		public ConcatFunction() : base("CONCAT", 16, 2, -1)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			string[] array = new string[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				object obj = parameters[i];
				array[i] = FixedArityFunction.converter.h(obj, "");
			}
			return MetadataHelper.Hl("", array);
		}
	}
}
