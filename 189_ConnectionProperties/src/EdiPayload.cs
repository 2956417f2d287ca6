/*
 * Carries an EDI message body and its MIME-style metadata: content bytes, content type with its
 * charset, file name, source, description, message id, encodings and attached PropertyEntry items.
 * Most setters raise the dirty flag, which IsDirty reports and SetDirty can clear.
 */
using System;

namespace ConnectionProperties
{
	sealed class EdiPayload : CertificateItemBase
	{
		private byte[] content = BinaryDefaults.Y;
		private System.String contentType = "application/edi-x12";
		private System.String source = "";
		private System.String fileName = "rfc1767.edi";
		private System.String description = "";
		private System.String charset = null;
		private System.String messageId = null;
		private System.String contentEncoding = "";
		/// <summary>
		/// Starts true, so a new payload reports dirty before any setter runs. SetTransferEncoding
		/// is the one setter that leaves it unchanged.
		/// </summary>
		private bool dirty = true;
		private System.String transferEncoding = "";

		private ByteStream bodyStream = null;
		private ByteStream encodedBody = null;

		private bool encoded = false;

		public EdiPayload()
		{
		}

		public void SetContent(byte[] data)
		{
			this.SetDirty(true);
			content = data;
		}

		/// <summary>
		/// The full string is kept as contentType and its parameters are scanned. charset takes the
		/// value of every parameter for which node.G("charset") holds, so the last match wins; with
		/// no match, the earlier charset stays.
		/// </summary>
		public void SetContentType(System.String ContentType)
		{
			this.SetDirty(true);
			contentType = ContentType;
			NodeList mList = IMediaTypeParameter.k(ContentType);
			int i = 0;
			while (i < mList.Count)
			{
				IMediaTypeParameter node = (IMediaTypeParameter) mList[i];
				if (node.G("charset"))
				{
					charset = node.r();
				}
				i++;
			}
		}

		public string GetTransferEncoding()
		{
			string result = transferEncoding;
			return result;
		}

		public void SetTransferEncoding(string value)
		{
			transferEncoding = value;
		}

		public string GetContentEncoding()
		{
			string result = contentEncoding;
			return result;
		}

		public void SetContentEncoding(string value)
		{
			this.SetDirty(true);
			contentEncoding = value;
		}

		/// <summary>
		/// source is shared with SetContentIdentifier, so whichever runs last sets it. Only this
		/// method also replaces the file name, using FileLocator's a().
		/// </summary>
		public void SetContentLocation(System.String file)
		{
			this.SetDirty(true);
			source = file;
			this.SetFileName(new FileLocator(file).a());
		}

		public void SetContentIdentifier(System.String data)
		{
			this.SetDirty(true);
			source = data;
		}

		public void SetDescription(System.String name)
		{
			this.SetDirty(true);
			description = name;
		}

		public ByteStream GetEncodedBody()
		{
			ByteStream result = encodedBody;
			return result;
		}

		public System.String GetFileName()
		{
			System.String Filename_Renamed = this.fileName;
			return Filename_Renamed;
		}

		/// <summary>
		/// Null or empty input keeps the current name but still marks dirty. Otherwise leading and
		/// trailing double quotes are skipped: for "\"a.edi\"" i becomes 1 and n becomes 6. For a
		/// name made only of quotes, n stops at i, giving equal bounds.
		/// </summary>
		public void SetFileName(System.String Filename_Renamed)
		{
			this.SetDirty(true);
			if (Filename_Renamed != null && !Filename_Renamed.Equals(""))
			{
				int i = 0;
				int n = Filename_Renamed.Length;
				while (i < Filename_Renamed.Length && Filename_Renamed[i] == '"')
				{
					i++;
				}
				while (n > i && Filename_Renamed[n - 1] == '"')
				{
					n--;
				}
				this.fileName = StringUtil.k(Filename_Renamed, i, n);
			}
		}

		public override string GetCharset()
		{
			string result = charset;
			return result;
		}

		public System.String GetMessageId()
		{
			System.String id = messageId;
			return id;
		}
		
		public void SetMessageId(System.String id)
		{
			this.SetDirty(true);
			messageId = id;
		}

		public void AddAttachment(PropertyEntry attribute)
		{
			this.SetDirty(true);
			attachments.Add(attribute);
		}

		public void SetDirty(bool value)
		{
			dirty = value;
		}

		public bool IsDirty()
		{
			bool Write = dirty;
			return Write;
		}

		/// <summary>
		/// Filled by AddAttachment, which also sets dirty; other code in the assembly can reach
		/// this list directly without setting it.
		/// </summary>
		protected internal NodeList attachments = new NodeList();
	}
}
