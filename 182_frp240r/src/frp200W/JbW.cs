/*
 * Returns the length limit for each step of a growing statement. It shrinks the limit at fixed
 * iterations when the text encodes to more bytes than it has characters.
 */
using System.Text;

namespace frp200W
{
	internal class JbW
	{
		/// <summary>
		/// These are the iterations at which the byte size is measured again.
		/// </summary>
		private static int[] checkpoints = new int[] { 100, 500, 1000 };

		private int limit;

		private int shrunkLimit;

		private string encodingName;

		public JbW(int maxLength, string encoding)
		{
			this.limit = maxLength;
			this.shrunkLimit = maxLength;
			this.encodingName = encoding;
		}

		public int n(PHR builder, int iteration)
		{
			int result = this.limit;
			bool isCheckpoint = false;
			foreach (int checkpoint in JbW.checkpoints)
			{
				if (checkpoint == iteration)
				{
					isCheckpoint = true;
					break;
				}
			}
			if (isCheckpoint)
			{
				byte[] bytes = Encoding.GetEncoding(this.encodingName).GetBytes(builder.ToString());
				// Example: a limit of 1000 and 200 characters that encode to 250 bytes give a
				// ratio of 0.25 and a limit of 750. Each checkpoint starts again from the original
				// limit.
				float ratio = (float)(bytes.Length - builder.F()) / (float)builder.F();
				if (ratio > 0f)
				{
					result = (int)(result - result * ratio);
				}
				this.shrunkLimit = result;
			}
			else if (iteration > JbW.checkpoints[0])
			{
				result = this.shrunkLimit;
			}
			return result;
		}
	}
}
