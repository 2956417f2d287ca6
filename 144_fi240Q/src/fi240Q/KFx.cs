/*
 * Subpacket class for type code 22, holding a byte list; ToString appends each entry named through
 * KhA.ki.
 */
namespace fi240Q
{
	internal sealed class KFx : KFF
	{
		public KFx()
		{
			this.v(22, 4, false);
			this.jlj = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] algorithms = this.j();
			for (int i = 0; i < this.p(); i++)
			{
				this.W.B(", ");
				this.W.B(KhA.ki(algorithms[i]));
			}
			return this.W.r();
		}
	}
}
