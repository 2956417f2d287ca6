/*
 * Writes byte blocks into a series of files named basePath~N.part, starting a new one whenever the
 * next block would push the current part past maxPartBytes; vj closes the current writer, and the
 * other callbacks do nothing.
 */
using System.IO;

namespace owo230N
{
	internal class hXY : hXS
	{
		public void rq(int a, bool[] b)
		{
		}

		public void vj(int a)
		{
			try
			{
				writer.gq();
			}
			catch (IOException)
			{
			}
		}

		public void z(string a, int b, int e, string h, bool[] i)
		{
		}

		public void rr(string[] a, bool[] b)
		{
		}

		public void ht(byte[] a, string b, long e, int h)
		{
			totalBytes += a.Length;

			// With maxPartBytes 100 and 80 bytes written, a 30-byte block opens the next part and
			// leaves partBytes at 30; a block larger than the limit is still written whole.
			if (partBytes + a.Length > maxPartBytes)
			{
				partIndex++;
				partBytes = 0;
				try
				{
					writer.gq();

					string partPath = basePath + "~" + partIndex + ".part";
					writer = new hhU(partPath, false);

					partFiles.Add(partPath);
				}
				catch (IOException)
				{
					throw;
				}
			}

			try
			{
				writer.sM(a);

				partBytes += a.Length;
			}
			catch (IOException)
			{
				throw;
			}
		}

		private int partIndex;

		private string basePath;

		private int totalBytes, partBytes, maxPartBytes;

		private hhU writer;

		private gCg<string> partFiles;
	}
}
