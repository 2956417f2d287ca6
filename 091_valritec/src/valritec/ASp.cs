/*
 * Keeps the last row passed to fb in G, overwriting any earlier row.
 */
namespace valritec
{
	internal sealed class ASp : eU
	{
		public Ayy G;
		public void fb(Ayy row)
		{
			this.G = row;
		}
	}
}
