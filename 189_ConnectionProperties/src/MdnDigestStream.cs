/*
 * Passes an inner stream through while hashing every byte it returns, starting with a separator
 * string that is served and hashed before the inner data. A numeric id picks the hash algorithm,
 * and the digest is finished when the inner stream reports its end. At that point, if
 * SetMdnParameters gave a directory, an XML file with the MIC string, the MDN options and any
 * custom data is written there. Until then, GetDigest returns null and GetMicString returns an
 * empty string.
 */
using System;
using System.IO;

namespace ConnectionProperties;

internal sealed class MdnDigestStream : ByteStream
{
	private int position;

	private int micAlgorithm = 0;

	private int length = 0;

	private bool finished = false;

	private byte[] readBuffer = new byte[65536];

	private byte[] digest = null;

	private string mdnDataDirectory = "";

	private string mdnOptions = "";

	private string mdnDataFileName = "";

	private string customData = "";

	private ByteStream innerStream = null;

	private DigestHelper digester = null;

	public MdnDigestStream(ByteStream fis, string separator, int id)
	{
		innerStream = fis;
		micAlgorithm = id;
		InitDigest();
		// Non-empty separators are made to end in a blank line: 'X' becomes 'X' CRLF CRLF, and 'X'
		// CRLF gets one more CRLF. An empty separator adds nothing.
		if (separator.Length > 0 && !separator.EndsWith("\r\n\r\n", StringComparison.Ordinal))
		{
			separator = ((!separator.EndsWith("\r\n", StringComparison.Ordinal)) ? (separator + "\r\n\r\n") : (separator + "\r\n"));
		}
		byte[] array = StringUtil.kI(separator);
		UpdateDigest(array);
		// The separator bytes are the first content served, so the buffer starts with length set
		// to their count.
		ArrayUtil.xL(array, 0, readBuffer, 0, array.Length);
		length = array.Length;
	}

	public void SetMdnParameters(string directory, string options, string fileName, string data)
	{
		mdnDataDirectory = directory;
		mdnOptions = options;
		mdnDataFileName = fileName;
		customData = data;
	}

	public byte[] GetDigest()
	{
		return digest;
	}

	public byte[] GetDigestCopy()
	{
		byte[] result = ((digest == null) ? null : StringUtil.p(digest, false));
		return result;
	}

	public override int ReadByte()
	{
		int result;
		if (position >= length)
		{
			FillBuffer();
		}
		if (length <= 0)
		{
			result = -1;
		}
		else
		{
			byte[] data = readBuffer;
			int index;
			position = (index = position) + 1;
			result = data[index] & 0xFF;
		}
		return result;
	}

	public override int Read(byte[] buffer)
	{
		int result = Read(buffer, 0, buffer.Length);
		return result;
	}

	/// <summary>
	/// Returns -1 when the first byte is unavailable. Otherwise it copies until count is met or the
	/// stream ends, and returns the number of bytes copied.
	/// </summary>
	public override int Read(byte[] buffer, int offset, int count)
	{
		int first = ReadByte();
		int result;
		if (first == -1)
		{
			result = -1;
		}
		else
		{
			buffer[offset] = (byte)first;
			int copied;
			for (copied = 1; copied < count;)
			{
				if (position >= length)
				{
					FillBuffer();
				}
				if (length <= 0)
				{
					break;
				}
				int chunk = Math.Min(count - copied, length - position);
				CollectionUtil.D(readBuffer, position, buffer, offset + copied, chunk);
				copied += chunk;
				position += chunk;
			}
			result = copied;
		}
		return result;
	}

	public override int Available()
	{
		// Reports only the inner stream, not bytes still waiting in the buffer.
		int result = innerStream.Available();
		return result;
	}

	public override void Close()
	{
		innerStream.Close();
	}

	private void FillBuffer()
	{
		length = innerStream.Read(readBuffer, 0, readBuffer.Length);
		position = 0;
		// A read of 0 or less marks the end and finishes the digest. The finished flag keeps
		// repeated end-of-stream reads from redoing that work.
		if (length <= 0)
		{
			FinishDigest();
		}
		else
		{
			UpdateDigest(readBuffer, 0, length);
		}
	}

	private void InitDigest()
	{
		try
		{
			// The ids map as 1 sha1, 2 md5 (skipped when EmptyBytes.dxl is set), 3 sha-224, 4
			// sha-256, 5 sha-384 and 6 sha-512. Any other id leaves digester null, so nothing is
			// hashed and the digest stays null.
			if (micAlgorithm == 2 && !EmptyBytes.dxl)
			{
				digester = new DigestHelper("md5");
			}
			if (micAlgorithm == 1)
			{
				digester = new DigestHelper("sha1");
			}
			if (micAlgorithm == 4)
			{
				digester = new DigestHelper("sha-256");
			}
			if (micAlgorithm == 5)
			{
				digester = new DigestHelper("sha-384");
			}
			if (micAlgorithm == 6)
			{
				digester = new DigestHelper("sha-512");
			}
			if (micAlgorithm == 3)
			{
				digester = new DigestHelper("sha-224");
			}
			if (digester != null)
			{
				digester.G();
			}
		}
		catch (Exception ex)
		{
			throw new EdiException(10220, "Unknown crypto error: " + EdiException.G(ex));
		}
	}

	private void UpdateDigest(byte[] data)
	{
		if (digester != null)
		{
			digester.k(data);
		}
	}

	private void UpdateDigest(byte[] data, int offset, int count)
	{
		if (digester != null)
		{
			digester.e(data, offset, count);
		}
	}

	private void FinishDigest()
	{
		if (!finished)
		{
			finished = true;
			if (digester != null)
			{
				digest = digester.t();
			}
			// The verification file is written only when a directory was set through
			// SetMdnParameters. Write errors become EdiException 10614, and errors on close are
			// ignored.
			if (!mdnDataDirectory.Equals(""))
			{
				TextBuilder2 builder = new TextBuilder2();
				builder.YLb("<AsyncMDNVerificationData>\n");
				builder.YLb("<OriginalContentMIC>" + GetMicString() + "</OriginalContentMIC>\n");
				builder.YLb("<OriginalMDNOptions>" + mdnOptions + "</OriginalMDNOptions>\n");
				if (!StringUtil.Gp(customData))
				{
					builder.YLb("<CustomData>" + customData + "</CustomData>\n");
				}
				builder.YLb("</AsyncMDNVerificationData>\n");
				FileLocator location = new FileLocator(mdnDataDirectory, mdnDataFileName);
				byte[] array = StringUtil.kI(builder.i());
				FileOutputStream writer = null;
				try
				{
					writer = new FileOutputStream(location);
					writer.MA(array, 0, array.Length);
				}
				catch (IOException ex)
				{
					throw new EdiException(ex, 10614, EdiException.G(ex));
				}
				finally
				{
					try
					{
						if (writer != null)
						{
							writer.Close();
						}
					}
					catch (IOException)
					{
					}
				}
			}
		}
	}

	public string GetMicString()
	{
		string text = "";
		// The MIC is the StringUtil.kM form of a copy of the digest, followed by a comma, a space,
		// the algorithm name and CRLF. An id outside 1 to 6 adds no suffix.
		if (digest != null)
		{
			text += StringUtil.kM(GetDigestCopy());
			if (micAlgorithm == 2)
			{
				text += ", md5\r\n";
			}
			else if (micAlgorithm == 1)
			{
				text += ", sha1\r\n";
			}
			else if (micAlgorithm == 4)
			{
				text += ", sha-256\r\n";
			}
			else if (micAlgorithm == 5)
			{
				text += ", sha-384\r\n";
			}
			else if (micAlgorithm == 6)
			{
				text += ", sha-512\r\n";
			}
			else if (micAlgorithm == 3)
			{
				text += ", sha-224\r\n";
			}
		}
		return text;
	}
}
