/*
 * Holds three text buffers that the constructor clears; nothing else in the class uses them.
 */
namespace rys220G
{
	internal class Hds
	{
		private HgW text1 = new HgW();

		private HgW text2 = new HgW();

		private HgW text3 = new HgW();

		public Hds()
		{
			this.D();
		}

		private void D()
		{
			this.text1.gx();
			this.text2.gx();
			this.text3.gx();
		}
	}
}
