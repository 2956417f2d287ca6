/*
 * Collects character data passed to vq and vg into one buffer, and o parses that buffer into a WkH
 * document. z starts a new buffer; the constructor calls it so the buffer exists before the first
 * write.
 */
namespace alviNor
{
	class Wkj : FA
	{
		private Wee buffer;
		//~ Constructors ---------------------------------------------------------

		public Wkj()
		{
			this.z();
		}

		//~ Methods --------------------------------------------------------------

		public void vq(char[] text)
		{
			buffer.JU(text, 0, text.Length);
		}

		public void vg(char[] text, int start, int length)
		{
			buffer.JU(text, start, length);
		}

		public void z()
		{
			buffer = new Wee();
		}

		public void vN()
		{
		}

		public WkH o()
		{
			WkH document = WkH.B(buffer.ToString());
			return document;
		}
	}
}
