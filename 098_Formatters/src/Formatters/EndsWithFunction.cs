/*
 * Implements ENDSWITH by requiring exactly two arguments and forwarding the first as the input to
 * a static EndsWithFormatter shared by all instances.
 */
namespace Formatters
{
	internal class EndsWithFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='ENDSWITH(character_expression, character_suffix)' desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_suffix' desc='The character suffix to search for.' req='true'/><output desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.' xs:type='int'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length != 2)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Two parameters are required.");
			}
			// The parameter array carries the suffix followed by the literal strings "1" and "0",
			// which match the 1 and 0 results described in the info text.
			return endsWithFormatter.Evaluate(args[0], new string[]
			{
				args[1],
				"1",
				"0"
			});
		}

		private static EndsWithFormatter endsWithFormatter = new EndsWithFormatter();
	}
}
