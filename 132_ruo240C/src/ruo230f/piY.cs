/*
 * Supplies table-type lists: Eu returns TABLE and SYNONYM, EL returns VIEW, as a new array on each
 * call.
 */
using EvdeFen.Core;

namespace ruo230f
{
	internal sealed class piY : XYq
	{
		public override string[] Eu()
		{
			string[] result = new string[]
			{
				"TABLE",
				"SYNONYM"
			};
			return result;
		}

		public override string[] EL()
		{
			string[] result = new string[]
			{
				"VIEW"
			};
			return result;
		}
	}
}
