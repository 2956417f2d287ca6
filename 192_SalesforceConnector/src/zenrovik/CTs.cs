/*
 * Writes the response characters to a file. The constructor opens the path for appending or
 * creation and wraps it in an XQw. XL writes each chunk and also adds its bytes, encoded with
 * encodingName, to w. BO flushes and closes the file, and IO errors become fd on open and dM "500"
 * on close.
 */
using System.IO;

namespace zenrovik
{
	internal class CTs : CTX
	{
		private XQw writer = null;

		private FileStream stream = null;

		protected internal fi w = new fi();

		private string encodingName = "utf-8";

		public CTs(XRV item, string path, bool append)
			: base(item)
		{
			// base(item) runs first and calls the empty jy and Bn, so the file is opened
			// afterwards.
			try
			{
				if (append)
				{
					stream = new FileStream(path, FileMode.Append);
				}
				else
				{
					stream = new FileStream(path, FileMode.Create);
				}
				writer = new XQw(stream, encodingName);
			}
			catch (IOException e)
			{
				throw new fd(e);
			}
		}

		public void C(string charset)
		{
			// The writer was already built with the default utf-8, so this changes only the
			// encoding of bytes added to w.
			encodingName = charset;
			w.i(charset);
		}

		public override void jL(string contentType)
		{
		}

		public override void jy(XRV item)
		{
		}

		public override void jj(object listener)
		{
		}

		public override void Bn()
		{
		}

		public override void XL(char[] buffer, int offset, int count)
		{
			writer.C(buffer, offset, count);
			w.Y(fb.Ch(new string(buffer, offset, count), encodingName));
		}

		public override void BO()
		{
			try
			{
				writer.H();
				stream.Close();
			}
			catch (IOException e)
			{
				throw new dM("500", fb.qu(e), e);
			}
		}
	}
}
