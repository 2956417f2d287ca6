/*
 * Collects all written bytes in memory and, only on Hp, writes them in one go to the path through
 * the context's file service, opened in "wf" mode. A CodedException from that write is rethrown as
 * an IOException carrying its message.
 */
using System.IO;
namespace dxo150O
{
	internal sealed class LVr : LxZ
	{
		private LkW buffer = null;

		private string name = null;

		private bool memoryOnly = true;

		private LOW context = null;

		private string path = null;

		public LVr(string filePath, LOW owner)
		{
			memoryOnly = false;
			buffer = new LkW();
			context = owner;
			path = filePath;
		}

		public string M()
		{
			string result = path;
			return result;
		}

		public string E()
		{
			string result = name;
			return result;
		}

		public void i(string value)
		{
			path = value;
		}

		public void A(string value)
		{
			name = value;
		}

		public override void Hp()
		{
			byte[] data = buffer.M();
			if (!memoryOnly)
			{
				// A null path, which i can set, skips writing, and the buffered bytes are dropped.
				if (path != null)
				{
					LDA fileService = (LDA)context.E("file.service");
					try
					{
						LxZ stream = (LxZ)fileService.pn(path, "wf", true);
						stream.pC(data, 0, data.Length);
						stream.Hp();
					}
					catch (CodedException ex)
					{
						throw new IOException(ex.N());
					}
				}
			}
		}

		public override void HX(byte[] data)
		{
			buffer.U(data);
		}

		public override void HX(int value)
		{
			buffer.d(value);
		}
	}
}
