/*
 * Holds the separator character and bracket switch that decide how names split into paths. N
 * formats an element index: index 2 gives "[2]" with brackets, or ".2" with the default dot. o
 * reports whether a name splits into more than one part, and treats any exception as false.
 */
using System;

namespace rcp220p 
{
	internal class FNj
	{
		// User-provided notation character.
		private readonly char notation;

		// Boolean indicating that bracket notation should be used.
		private readonly bool useBrackets;

		public FNj(char notationCharacter, bool brackets) 
		{
			notation    = notationCharacter;
			useBrackets = brackets;
		}

		public char r()
		{
			char result = notation;
			return result;
		}

		public bool k()
		{
			bool result = useBrackets;
			return result;
		}

		public string N(int index)
		{
			string result = k() ? "[" + index + "]" : "" + r() + index;
			return result;
		}

		public bool o(string name)
		{
			try
			{
				object[] parts = null;
				if (k())
				{
					parts = Pg.iK(name, r());
				}
				else
				{
					parts = Pg.iB(name, r());
				}

				return parts != null && parts.Length > 1;
			}
			catch (Exception)
			{
			}

			return false;
		}

		// Default dot notation.
		public static FNj w = new FNj('.', false);
	}
}
