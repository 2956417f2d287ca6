/*
 * Holds one message part: its bytes, content type, media type, file name, description and charset,
 * plus two streams exposed by getters. Setting the content type also takes a charset from its
 * parameters, and setting the media type also derives a file name, so the constructor that takes a
 * file applies it after the media type and overrides the derived name.
 */
using System;
namespace ConnectionProperties
{
	internal class MessageContent : CertificateItemBase
	{
		private byte[] binaryData = BinaryDefaults.Y;
		private string mimeType = "application/edi-x12";
		private string sMIMEType = "";
		private string filename = "rfc1767.edi";
		private string headername = "";
		private string contentid = null;
		private ByteStream headersTo = null;
		private ByteStream headersCC = null;
		public MessageContent()
		{
		}

		public MessageContent(string mediaType, string contentType)
		{
			SetMediaType(mediaType);
			SetContentType(contentType);
		}

		public MessageContent(string mediaType, string contentType, string file) : this(mediaType, contentType)
		{
			SetFileName(file);
		}

		public byte[] GetContent()
		{
			byte[] retVal = binaryData;
			return retVal;
		}

		public void SetContent(byte[] bytes)
		{
			// A null argument falls back to the BinaryDefaults.Y default instead of storing null.
			binaryData = bytes == null ? BinaryDefaults.Y : bytes;
		}

		public string GetContentType()
		{
			string retVal = mimeType;
			return retVal;
		}

		public void SetContentType(string m)
		{
			mimeType = m;
			// Each parameter for which p.G("charset") holds overwrites the charset, so the last
			// such parameter wins; with none, the previous charset stays.
			NodeList tokens = IMediaTypeParameter.k(m);
			int j = 0;
			while (j < tokens.Count)
			{
				IMediaTypeParameter p = (IMediaTypeParameter)tokens[j];
				if (p.G("charset"))
				{
					contentid = p.r();
				}
				j++;
			}
		}

		public string GetMediaType()
		{
			string retVal = sMIMEType;
			return retVal;
		}

		public void SetMediaType(string m)
		{
			sMIMEType = m;
			// The derived name goes through SetFileName, so a null or empty result keeps the
			// current file name and surrounding quotes are removed.
			SetFileName(new FileLocator(m).a());
		}

		public void SetMediaTypeOnly(string f)
		{
			sMIMEType = f;
		}

		public void SetDescription(string c)
		{
			headername = c;
		}

		public ByteStream GetPrimaryStream()
		{
			ByteStream retVal;
			retVal = headersTo;
			return retVal;
		}

		public ByteStream GetSecondaryStream()
		{
			ByteStream retVal;
			retVal = headersCC;
			return retVal;
		}

		public string GetFileName()
		{
			string retVal = filename;
			return retVal;
		}

		public void SetFileName(string newfilename)
		{
			// strip out leading and trailing quotes
			int start, end;
			// Null or empty input leaves the previous file name in place.
			if (newfilename != null && !newfilename.Equals(""))
			{
				start = 0;
				end = newfilename.Length;
				// For x.edi wrapped in quotes (7 characters), start becomes 1 and end 6; an
				// all-quote string leaves start equal to end.
				while (start < newfilename.Length && newfilename[start] == '\"')
				{
					start += 1;
				}
				while (end > start && newfilename[end - 1] == '\"')
				{
					end -= 1;
				}
				filename = StringUtil.k(newfilename, start, end);
			}
		}

		public void SetCharset(string cid)
		{
			contentid = cid;
		}
		public override string GetCharset()
		{
			string retVal = contentid;
			return retVal;
		}

	}
}
