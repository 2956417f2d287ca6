/*
 * Writes the response text to a file and also keeps a copy of the encoded bytes in the buffer E.
 * The constructor opens the file, either to append or to overwrite, and wraps it in a ckd writer
 * that uses the current encoding. Iu writes each chunk of characters to the file and adds the same
 * chunk to E after encoding it with pO.rL. cg calls writer.G and then closes the stream. The
 * content-type, setup, listener and column hooks do nothing.
 */
using System.IO;
namespace rxo220u
{
	internal class SVA : SVJ
	{
		private ckd writer;
		private System.IO.FileStream fileStream;
		protected internal Bk E = new Bk();
		private bool closed = false;
		private string encoding = "utf-8";
		/// <summary>
		/// With append true the file is opened in Append mode, otherwise in Create mode. An
		/// IOException from opening the file or building the writer is rethrown wrapped in pS.
		/// </summary>
		public SVA(cef context, string path, bool append) : base(context)
		{
			try
			{
				if (append)
				{
					fileStream = new System.IO.FileStream(path, System.IO.FileMode.Append);
				}
				else
				{
					fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create);
				}
				this.writer = new ckd((cIZ)(System.IO.Stream)fileStream, encoding);
			}
			catch (System.IO.IOException ex)
			{
				throw new pS(ex);
			}
		}
		/// <summary>
		/// Only later Iu calls use the new charset when they fill E, and E.d receives it too. The
		/// ckd writer is not rebuilt, so the file keeps the encoding it was opened with.
		/// </summary>
		public void K(string charset)
		{
			encoding = charset;
			E.d(charset);
		}
		public override void JQ(string a)
		{
		}
		public override void Jg(cef a)
		{
		}
		public override void JX(object a)
		{
		}
		public override void cQ()
		{
		}
		public override void Iu(char[] chars, int offset, int count)
		{
			this.writer.p(chars, offset, count);
			E.n(pO.rL(new string(chars, offset, count), encoding));
		}
		/// <summary>
		/// An IOException from flushing or closing is rethrown as an Af with code "500" and the
		/// message from pO.Fh.
		/// </summary>
		public override void cg()
		{
			try
			{
				this.writer.G();
				fileStream.Close();
			}
			catch (System.IO.IOException ex)
			{
				throw new Af("500", pO.Fh(ex), ex);
			}
		}
	}
}
