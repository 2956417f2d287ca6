namespace QueryEngine
{
	using System;

	/// <summary>
	/// Represents the attachment information read from a list of headers.
	/// </summary>
	internal sealed class MimeAttachment
	{
		/// <summary>
		/// The content-type of the attachment.
		/// </summary>
		public string ContentType;

		/// <summary>
		/// The file name of the attachment.
		/// </summary>
		public string FileName;

		/// <summary>
		/// True if the content-transfer-encoding is base64.
		/// </summary>
		public bool IsBase64Encoded = false;

		/// <summary>
		/// True if the content-type is an application type.
		/// </summary>
		public bool IsAttachment = false;

		/// <summary>
		/// No argument constructor.
		/// </summary>
		private MimeAttachment()
		{
		}

		/// <summary>
		/// Returns the attachment information from the given list of headers.
		/// </summary>
		public static MimeAttachment Parse(ImapConnection headers)
		{
			MimeAttachment header = new MimeAttachment();
			for (int i = 0; i < headers.IM(); i++)
			{
				string text = headers.co(i);
				string text2 = headers.ca(i);
				if (text.Equals("Content-Transfer-Encoding") && text2.Equals("base64"))
				{
					header.IsBase64Encoded = true;
				}
				else if (text.Equals("Content-Type") && text2.StartsWith("application/"))
				{
					header.IsAttachment = true;
					header.ContentType = text2;
					string[] array = StringUtil.FV(text2, true, ";");
					foreach (string text3 in array)
					{
						if (StringUtil.FS(text3, "name=", true))
						{
							string[] array3 = StringUtil.FV(text3, true, "=");
							if (array3.Length == 2)
							{
								if (array3[1][0] == '"' && array3[1][array3[1].Length - 1] == '"')
								{
									string text4 = array3[1];
									array3[1] = StringUtil2.C(text4, 1, text4.Length - 1);
								}
								header.FileName = array3[1];
							}
						}
					}
				}
				else if (text.Equals("Content-Description") && header.FileName == null)
				{
					header.FileName = text2;
				}
			}
			return header;
		}
	}
}
