/*
 * Immutable pairing of a batch entry index k with its table w, which may be null.
 */
namespace djo220Y
{
	internal sealed class Irq
	{
		public readonly IYF w;
		public readonly int k;

		internal Irq(int index, IYF table)
		{
			this.k = index;
			this.w = table;
		}
	}
}
