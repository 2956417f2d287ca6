/*
 * Writes decoded response characters to a file opened in append or create mode. On fB it calls
 * writer.S() and closes the stream.
 */
namespace dwo240f
{
	internal class JYM : JYA
	{
		private JqM writer;
		private string encoding = "utf-8";
		private System.IO.FileStream stream;

		public JYM(MelmeTro.RSBContext context, string path, bool append) : base(context)
		{
			try
			{
				if (append)
				{
					stream = new System.IO.FileStream(path, System.IO.FileMode.Append);
				}
				else
				{
					stream = new System.IO.FileStream(path, System.IO.FileMode.Create);
				}
				writer = new JqM(stream, encoding);
			}
			catch (System.IO.IOException error)
			{
				// A failure to open the file surfaces as EM; IO failures in fB become an
				// RSBException with code "500".
				throw new EM(error);
			}
		}

		/// <summary>
		/// This only updates the encoding field; JYL calls it whenever it sets up a decoder
		/// charset.
		/// </summary>
		public void H(string charset)
		{
			encoding = charset;
		}

		public override void Ts(string contentType)
		{
		}
		public override void Tg(MelmeTro.RSBContext context)
		{
		}
		public override void TD(object handler)
		{
		}
		public override void fu()
		{
		}
		public override void WV(char[] buffer, int offset, int count)
		{
			writer.S(buffer, offset, count);
		}
		public override void fB()
		{
			try
			{
				writer.S();
				stream.Close();
			}
			catch (System.IO.IOException error)
			{
				throw new MelmeTro.RSBException("500", LA.hx(error), error);
			}
		}
	}
}
