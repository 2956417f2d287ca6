/*
 * Type 21 hash-algorithm preference subpacket. Its text form appends the IRc.Go name of each of
 * the first c() entries.
 */
namespace dgp230B
{
	internal sealed class INF : INv
	{
		public INF()
		{
			this.L(21, 4, false);
			this.e = 3;
		}
		public override string ToString()
		{
			base.ToString();
			byte[] algorithms = this.W();
			int i = 0;
			while (i < this.c())
			{
				this.jmo.U(", ");
				this.jmo.U(IRc.Go(algorithms[i]));
				i++;
			}
			string result = this.jmo.b();
			return result;
		}
	}
}
