/*
 * Pushes a state, position and value entry onto the parser's stack, calling GC instead once depth
 * reaches 100.
 */
namespace dpp200R
{
	internal partial class aUE
	{
		private static void DR(aUE.yn parser, int state, int position, aUE.yk value)
		{
			aUE.yl entry = new aUE.yl();
			// The counter rises before the store, so e indexes the newest entry.
			parser.e++;
			bool flag = parser.e >= 100;
			if (flag)
			{
				GC(parser, value);
			}
			else
			{
				parser.O[parser.e] = entry;
				entry.G = state;
				entry.R = position;
				entry.e = value;
			}
		}
	}
}
