/*
 * Type 22 compression preference subpacket. Its text form appends the IRc.Gj name of each of the
 * first c() entries.
 */
namespace dgp230B
{
	internal sealed class INZ : INv
	{
		public INZ()
		{
			this.L(22, 4, false);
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
				this.jmo.U(IRc.Gj(algorithms[i]));
				i++;
			}
			string result = this.jmo.b();
			return result;
		}
	}
}
