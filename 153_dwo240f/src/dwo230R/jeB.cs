/*
 * Writes response characters straight to a file, which is opened in the constructor and closed in
 * nc.
 */
using MelmeTro;
using dwo230R;
using cwh230R;
namespace dwo230R
{
	internal class jeB : jFp
	{
		private jjB writer = null;
		private System.IO.FileStream fileStream = null;
		private string encoding = "utf-8";

		/// <summary>
		/// Append mode uses FileMode.Append, which creates a missing file; otherwise
		/// FileMode.Create truncates it. Open failures become ye. The writer gets the encoding
		/// field's value at this point, which defaults to utf-8.
		/// </summary>
		public jeB(MelmeTro.RSBContext context, string path, bool append) : base(context)
		{
			try
			{
				bool skip = !append;
				if (!skip)
				{
					fileStream = new System.IO.FileStream(path, System.IO.FileMode.Append);
				}
				else
				{
					fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create);
				}

				writer = new jjB(fileStream, encoding);
			}
			catch (System.IO.IOException ex)
			{
				throw new ye(ex);
			}
		}

		public void X(string value)
		{
			encoding = value;
		}

		public override void sl(string text)
		{
		}

		public override void sj(MelmeTro.RSBContext context)
		{
		}

		public override void sy(object target)
		{
		}

		public override void nn()
		{
		}

		public override void Of(char[] buffer, int offset, int count)
		{
			writer.I(buffer, offset, count);
		}

		/// <summary>
		/// Calls writer.X and then closes the stream. IO failures here surface as RSBException with
		/// code 500.
		/// </summary>
		public override void nc()
		{
			try
			{
				writer.X();
				fileStream.Close();
			}
			catch (System.IO.IOException ex)
			{
				throw new MelmeTro.RSBException("500", KK.BG(ex), ex);
			}
		}
	}

}
