/*
 * Subpacket class for type code 11, holding a byte list; ToString appends each entry named through
 * KhA.kT.
 */
namespace fi240Q
{
	internal sealed class KFY : KFF
	{
		public KFY()
		{
			this.v(11, 4, false);
			this.jlj = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] algorithms = this.j();
			for (int i = 0; i < this.p(); i++)
			{
				this.W.B(", ");
				this.W.B(KhA.kT(algorithms[i]));
			}
			return this.W.r();
		}
	}
}
