/*
 * Writes response text to a file: the constructor gets its writer from SdT.Y(filePath, true) and
 * wraps FileNotFoundException in dQ. dz passes each chunk through dZ.PE with the current charset
 * and gives the result to both the writer and b. bg calls outputWriter.yn and turns an IOException
 * into CQ. The other overrides do nothing.
 */
using System.IO;

namespace ehp200V
{
	internal class SKM : SKd
	{
		private Sdj outputWriter;

		protected internal dp b = new dp();

		private bool closed = false;

		private string charset = "utf-8";

		public SKM(gMn dBParms, string filePath)
			: base(dBParms)
		{
			try
			{
				outputWriter = SdT.Y(filePath, true);
			}
			catch (FileNotFoundException e)
			{
				throw new dQ(e);
			}
		}

		/// <summary>
		/// SKj calls this whenever it settles on a charset, so later chunks use the new value and b
		/// is told of it through J.
		/// </summary>
		public void v(string charset)
		{
			this.charset = charset;
			b.J(charset);
		}

		public override void OP(string savedData)
		{
		}

		public override void Oy(gMn dBParms)
		{
		}

		public override void OA(object curWriter)
		{
		}

		public override void bf()
		{
		}

		public override void dz(char[] queueData, int beginProcessing, int charactersProcessed)
		{
			outputWriter.OO(dZ.PE(new string(queueData, beginProcessing, charactersProcessed), charset));
			b.E(dZ.PE(new string(queueData, beginProcessing, charactersProcessed), charset));
		}

		public override void bg()
		{
			try
			{
				outputWriter.yn();
			}
			catch (IOException ex)
			{
				throw new CQ("500", dZ.AE(ex), ex);
			}
		}
	}
}
