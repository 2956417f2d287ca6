/*
 * Splits raw message bytes at the first CR LF CR LF: leading whitespace is skipped, the bytes
 * before the separator give HeaderText and those after it become Body.
 */
using db3;

namespace Archiving
{
    internal sealed class MessageSplitter
	{
		private bool IsWhitespace(byte value)
		{
			return value == 10 || value == 13 || value == 32 || value == 9;
		}

		public string HeaderText = "";

		public byte[] Body = null;

		public MessageSplitter(byte[] data)
		{
			int i;
			for (i = 0; i < data.Length && this.IsWhitespace(data[i]); i++)
			{
			}
			bool flag = false;
			int j;
			for (j = i; j < data.Length; j++)
			{
				if (j + 3 < data.Length && data[j] == 13 && data[j + 2] == 13 && data[j + 1] == 10 && data[j + 3] == 10)
				{
					flag = true;
				}
				if (flag)
				{
					break;
				}
			}
			this.HeaderText = ByteConverter.NW(data, i, j);
			if (flag)
			{
				// Four is the separator's length; e.g. 10 bytes with the separator at index 3 give
				// a 3-byte Body.
				this.Body = new byte[data.Length - j - 4];
				Tab.H(data, j + 4, this.Body, 0, this.Body.Length);
			}
			else
			{
				this.Body = new byte[0];
			}
		}
	}
}
