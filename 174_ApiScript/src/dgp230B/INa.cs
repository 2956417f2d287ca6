/*
 * Type 11 symmetric preference subpacket. Its text form appends the IRc.GS name of each of the
 * first c() entries.
 */
namespace dgp230B
{
	internal sealed class INa : INv
	{
		public INa()
		{
			this.L(11, 4, false);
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
				this.jmo.U(IRc.GS(algorithms[i]));
				i++;
			}
			string result = this.jmo.b();
			return result;
		}
	}
}
