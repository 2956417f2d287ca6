/*
 * Passes reads through to an inner CLY and copies every byte actually returned to the logger under
 * a suffix such as ".sign". The constructor first writes the stage's headers, so the log holds the
 * headers followed by the body.
 */
using fi240Q;
using System;

namespace fi240Q
{
	internal sealed class KCj : CLY
	{
		private string logSuffix = "";

		private IMG logger = null;

		private CLY inner = null;

		public KCj(CLY source, IMG log, string suffix, string headers)
		{
			inner = source;
			logger = log;
			if (suffix == null)
			{
				suffix = "";
			}
			logSuffix = suffix;
			LogHeaders(headers);
		}

		public override int MJV()
		{
			int result = inner.MJV();
			return result;
		}

		public override int MJS()
		{
			int value = inner.MJS();
			// -1 marks the end of data and is not logged; any other value is logged as one byte.
			if (value != -1)
			{
				LogData(new byte[1]
				{
					(byte)(value & 0xFF)
				}, 0, 1);
			}
			return value;
		}

		public override int Et(byte[] buffer, int offset, int count)
		{
			count = inner.Et(buffer, offset, count);
			// Only the bytes the inner stream actually returned are logged.
			if (count > 0)
			{
				LogData(buffer, offset, count);
			}
			return count;
		}

		public override void MJR()
		{
			inner.MJR();
		}

		private void LogHeaders(string text)
		{
			if (logger != null && logger.Mlf())
			{
				if (text != null && text.Length != 0)
				{
					// Pads the headers to end in a blank line: "A: b" gets "\r\n\r\n", and "A:
					// b\r\n" gets one more "\r\n".
					if (!text.EndsWith("\r\n\r\n", StringComparison.Ordinal))
					{
						if (!text.EndsWith("\r\n", StringComparison.Ordinal))
						{
							text += "\r\n\r\n";
						}
						else
						{
							text += "\r\n";
						}
					}
					byte[] array = KWe.FG(text);
					logger.WZ(logSuffix, array, 0, array.Length);
				}
			}
		}

		private void LogData(byte[] buffer, int offset, int count)
		{
			if (logger != null && logger.Mlf())
			{
				logger.WZ(logSuffix, buffer, offset, count);
			}
		}
	}
}
