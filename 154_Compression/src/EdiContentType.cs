/*
 * Holds an EDI payload together with its content type, source name, file name and charset.
 * SetContentType scans the parameters of the type to set the charset that LZ returns.
 * SetSourceName also derives a file name, which SetFileName stores after stripping the surrounding
 * quotes.
 */
using System;
using System.Net.Mail;
using System.Runtime.CompilerServices;


#pragma warning disable RCS1036

namespace Compression
{
	internal class EdiContentType : AmqpEndpoint
	{
		private byte[] content = DefaultBytes.W;

		private string contentType = "application/edi-x12";

		private string sourceName = "";

		private string fileName = "rfc1767.edi";

		private string documentTitle = "";

		private string charset = null;

		private ByteStream contentTypeHeader = null;

		private ByteStream contentDisposition = null;

		public EdiContentType()
		{
		}

		public EdiContentType(string source, string type)
		{
			SetSourceName(source);
			SetContentType(type);
		}

		public EdiContentType(string source, string type, string name)
			: this(source, type)
		{
			// The explicit name is applied after SetSourceName has derived one, so a non-empty
			// name wins, while a null or empty name keeps the derived one.
			SetFileName(name);
		}

		public byte[] GetContent()
		{
			byte[] result = content;
			return result;
		}

		public void SetContent(byte[] value)
		{
			// A null argument falls back to DefaultBytes.W, the same value the field starts with.
			content = ((value == null) ? DefaultBytes.W : value);
		}

		public string GetContentType()
		{
			string result = contentType;
			return result;
		}

		public void SetContentType(string value)
		{
			contentType = value;
			HeaderCollection parameters = ContentTypeParameter.m(value);
			// Every parameter for which P("charset") holds overwrites charset, so the last one
			// wins; with no match the earlier charset is kept.
			for (int i = 0; i < parameters.Count; i++)
			{
				ContentTypeParameter parameter = (ContentTypeParameter)parameters[i];
				if (parameter.P("charset"))
				{
					charset = parameter.P();
				}
			}
		}

		public string GetSourceName()
		{
			string result = sourceName;
			return result;
		}

		public void SetSourceName(string value)
		{
			sourceName = value;
			// Unlike SetSourceNameRaw, this also replaces the file name, unless the value from
			// FileHelper is null or empty.
			SetFileName(new FileHelper(value).c());
		}

		public void SetSourceNameRaw(string value)
		{
			sourceName = value;
		}

		public void SetDocumentTitle(string value)
		{
			documentTitle = value;
		}

		public ByteStream GetContentTypeHeader()
		{
			ByteStream result = contentTypeHeader;
			return result;
		}

		public ByteStream GetContentDisposition()
		{
			ByteStream result = contentDisposition;
			return result;
		}

		public string GetFileName()
		{
			string result = fileName;
			return result;
		}

		public void SetFileName(string value)
		{
			// Null or empty input leaves the current file name unchanged.
			if (value != null && !value.Equals(""))
			{
				int start = 0;
				int end = value.Length;
				// Leading and trailing double quotes are skipped: for "\"a.edi\"" (length 7) start
				// becomes 1 and end becomes 6, bracketing a.edi, and an all-quote value ends with
				// start equal to end.
				while (start < value.Length && value[start] == '"')
				{
					start++;
				}
				while (end > start && value[end - 1] == '"')
				{
					end--;
				}
				fileName = ArrayUtilities.k(value, start, end);
			}
		}

		public void SetCharset(string value)
		{
			charset = value;
		}

		public override string LZ()
		{
			string result = charset;
			return result;
		}
	}
}
