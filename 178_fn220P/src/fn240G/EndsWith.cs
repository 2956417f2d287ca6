/*
 * Implements an ENDSWITH function by passing the text and a pattern array to a shared Searching
 * instance and returning its result.
 */
using System;

namespace fn240G
{
	internal class EndsWith : FunctionBase, IDynamic {
		static Searching searcher = new Searching();

		public string Info() {
			string str = "<rsb:info title='ENDSWITH(character_expression, character_suffix)' desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_suffix' desc='The character suffix to search for.' req='true'/><output desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.' xs:type='int'/></rsb:info>";
			return str;
		}

		public override string Execute(string[] parameters) {
			if (parameters.Length != 2) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Two parameters are required.");
			}

			// The pattern holds the suffix followed by 1 and 0, which are the match and no-match
			// results that Info documents; how they are applied is up to Searching.
			String[] pattern = { parameters[1], "1", "0" };
			String ret = searcher.Format(parameters[0], pattern);

			return ret;
		}
	}
}
