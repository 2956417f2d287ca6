/*
 * Subpacket class for type code 21, holding a byte list; ToString appends each entry, named
 * through KhA.kh and separated by commas.
 */
namespace fi240Q
{
	internal sealed class KFL : KFF
	{
		public KFL()
		{
			this.v(21, 4, false);
			this.jlj = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] algorithms = this.j();
			for (int i = 0; i < this.p(); i++)
			{
				this.W.B(", ");
				this.W.B(KhA.kh(algorithms[i]));
			}
			return this.W.r();
		}
	}
}
