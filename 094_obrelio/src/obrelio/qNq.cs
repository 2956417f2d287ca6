/*
 * Supplies a new qHZ each time Rl is called.
 */
using evdefen.ga;

namespace obrelio
{
	sealed class qNq : dL
	{
		public override Ns Rl()
		{
			Ns functions = new qHZ();
			return functions;
		}
	}
}
