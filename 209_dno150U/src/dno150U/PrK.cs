/*
 * Extends PvY with one public Pes field, f, created fresh for each instance.
 */
using dno150U;

namespace dno150U
{
	internal class PrK : PvY
	{
		public Pes f = new Pes();
	}

}
