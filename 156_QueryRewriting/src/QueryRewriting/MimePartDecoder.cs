/*
 * Decodes one MIME part as bytes are written to it. The constructor reads the part's headers,
 * picks a decoder from the transfer encoding, works out a file name, and chooses the output: the
 * caller's stream, a new file under pendingCmsDir, or an in-memory CmsAttributeSet. Write and
 * WriteByte fill a 64 KB buffer. FlushBuffer decodes each buffered chunk and forwards it to the
 * output and, if set, to the pass-through stream. Close flushes, keeps the in-memory bytes for
 * GetDecodedData, and closes both streams.
 */
using System;
using System.Globalization;
using System.IO;

namespace QueryRewriting
{
	internal sealed class MimePartDecoder : CmsContent
	{
		private CmsContent passThrough = null;

		private CmsContent output = null;

		private int count = 0;

		private byte[] buffer = new byte[65536];

		private string contentType = "";

		private string savedFilePath = "";

		private string fileName = "";

		private GMb base64Decoder = null;

		private GMa quotedPrintableDecoder = null;

		private byte[] decodedData = new byte[0];

		private bool writeDecoded = false;

		public MimePartDecoder(string pendingCmsDir, string entityName, bool isEmail, CmsContent dataIn, CmsContent cmsDataOut, IFlagWriter handler)
			: this(pendingCmsDir, entityName, isEmail, dataIn, cmsDataOut, handler, null)
		{
		}

		public MimePartDecoder(string pendingCmsDir, string entityName, bool isEmail, CmsContent dataIn, CmsContent cmsDataOut, IFlagWriter handler, string fldrId)
			: this(pendingCmsDir, entityName, isEmail, dataIn, cmsDataOut, handler, fldrId, 0)
		{
		}

		public MimePartDecoder(string pendingCmsDir, string entityName, bool isEmail, CmsContent dataIn, CmsContent cmsDataOut, IFlagWriter handler, string fldrId, int encHeaderOption)
		{
			this.passThrough = dataIn;
			ObjectList2 headers = new ObjectList2();
			HeaderParser.p(headers, entityName);
			string transferEncoding = CmsSigner.E(headers, "Content-Transfer-Encoding").ToLower(CultureInfo.InvariantCulture);
			// Only base64, and quoted-printable for email parts, get a decoder. Any other value
			// leaves both decoders null, so FlushBuffer forwards the bytes unchanged.
			if (!transferEncoding.Equals("base64"))
			{
				if (isEmail && transferEncoding.Equals("quoted-printable"))
				{
					quotedPrintableDecoder = new GMa();
				}
			}
			else
			{
				base64Decoder = new GMb();
			}
			contentType = CmsSigner.E(headers, "Content-Type");
			bool noFileName = false;
			bool nameChanged = false;
			bool pathChanged = false;
			string name = filename(CmsSigner.E(headers, "Content-Disposition"));
			noFileName = StringHelper2.Ha(name);
			// First fallback, used only with encHeaderOption 2 or -1: the Content-Type header is
			// tried for filename and then for name. Exceptions here are ignored and leave the
			// earlier result.
			if (noFileName && (encHeaderOption == 2 || encHeaderOption == -1))
			{
				try
				{
					name = filename(CmsSigner.E(headers, "Content-Type"));
					if (StringHelper2.Ha(name))
					{
						name = GetHeaderParameter(CmsSigner.E(headers, "Content-Type"), "name");
					}
					noFileName = StringHelper2.Ha(name);
				}
				catch (Exception)
				{
				}
			}
			// Second fallback, used with encHeaderOption 1 or -1: headers parsed from fldrId are
			// tried, Content-Disposition filename first and then Content-Type name. Errors are
			// swallowed here too.
			if (noFileName && !StringHelper2.Ha(fldrId) && (encHeaderOption == 1 || encHeaderOption == -1))
			{
				try
				{
					ObjectList2 folderHeaders = new ObjectList2();
					HeaderParser.p(folderHeaders, fldrId);
					name = filename(CmsSigner.E(folderHeaders, "Content-Disposition"));
					if (StringHelper2.Ha(name))
					{
						name = GetHeaderParameter(CmsSigner.E(folderHeaders, "Content-Type"), "name");
					}
					noFileName = StringHelper2.Ha(name);
				}
				catch (Exception)
				{
				}
			}
			string originalName = name;
			name = SanitizeFileName(name);
			// nameChanged is reported only when a name was found, so the missing-name case never
			// counts as a change.
			if (!noFileName)
			{
				nameChanged = !originalName.Equals(name);
			}
			if (pendingCmsDir.Length > 0)
			{
				FileHandle directory = new FileHandle(pendingCmsDir);
				directory.GQ();
			}
			string extension = "";
			string basePath = "";
			// The default extension comes from the lower-cased Content-Type, checked in the order
			// x12, edifact, xml. A type containing both x12 and xml therefore gets .x12, and
			// anything else gets .edi.
			if (contentType.ToLower(CultureInfo.InvariantCulture).IndexOf("x12", StringComparison.Ordinal) > -1)
			{
				extension = ".x12";
			}
			else if (contentType.ToLower(CultureInfo.InvariantCulture).IndexOf("edifact", StringComparison.Ordinal) > -1)
			{
				extension = ".edifact";
			}
			else if (contentType.ToLower(CultureInfo.InvariantCulture).IndexOf("xml", StringComparison.Ordinal) > -1)
			{
				extension = ".xml";
			}
			else
			{
				extension = ".edi";
			}
			if (name != null && !name.Equals(""))
			{
				int num = 0;
				// The dot search starts at index 1, so a leading dot is not an extension
				// separator. "invoice.x12" is cut at index 7. ".hidden" keeps the whole name as
				// the base with an empty extension, which also drops the Content-Type default.
				if ((num = name.IndexOf(".", 1, StringComparison.Ordinal)) != -1)
				{
					basePath = System.IO.Path.Combine(pendingCmsDir, StringHelper2.Cg(name, 0, num));
					extension = StringHelper2.Gb(name, num);
				}
				else
				{
					basePath = System.IO.Path.Combine(pendingCmsDir, name);
					extension = "";
				}
			}
			else
			{
				basePath = System.IO.Path.Combine(pendingCmsDir, DateTimeValue.FormatNow(""));
			}
			fileName = name;
			// A certificate-exchange part is never written to a file or reported. Clearing these
			// values forces the in-memory output and skips the handler call, and its bytes are
			// returned later through GetDecodedData.
			if (contentType.ToLower(CultureInfo.InvariantCulture).IndexOf("application/ediint-cert-exchange+xml", StringComparison.Ordinal) > -1)
			{
				fileName = "";
				pendingCmsDir = "";
				handler = null;
				cmsDataOut = null;
			}
			if (cmsDataOut != null)
			{
				output = cmsDataOut;
			}
			else if (!pendingCmsDir.Equals(""))
			{
				try
				{
					savedFilePath = GetUniquePath(basePath, extension);
					output = new CertificateFileWriter(savedFilePath);
					// pathChanged is true when GetUniquePath had to add a -duplicate-N suffix.
					pathChanged = !savedFilePath.Equals(basePath + extension);
				}
				catch (Exception ex2)
				{
					throw new PgpException(304, PgpException.D(ex2));
				}
			}
			else
			{
				output = new CmsAttributeSet();
			}
			try
			{
				if (handler != null && handler is dnP)
				{
					((dnP)handler).WriteExtendedFlags(fileName, contentType, noFileName, nameChanged, pathChanged);
				}
			}
			catch (PgpException ex3)
			{
				// When the handler throws, the output is closed and the saved path (if any) goes
				// through the FileHandle calls, with errors swallowed. The handler's exception is
				// then rethrown.
				try
				{
					output.Close();
				}
				catch (IOException)
				{
				}
				try
				{
					if (!StringHelper2.Ha(savedFilePath))
					{
						FileHandle savedFile = new FileHandle(savedFilePath);
						if (savedFile.c())
						{
							savedFile.W();
						}
					}
				}
				catch (Exception)
				{
				}
				throw ex3;
			}
		}

		/// <summary>
		/// When true, the pass-through stream receives decoded bytes; when false (the default), it
		/// receives the raw bytes as written.
		/// </summary>
		public void SetPassThrough(bool value)
		{
			this.writeDecoded = value;
		}

		public override void WriteByte(int b)
		{
			if (this.count >= this.buffer.Length)
			{
				this.FlushBuffer();
			}
			this.buffer[this.count++] = (byte)b;
		}

		public override void Write(byte[] b)
		{
			Write(b, 0, b.Length);
		}

		public override void Write(byte[] b, int off, int len)
		{
			int num = 0;
			while (num < len)
			{
				if (this.count >= this.buffer.Length)
				{
					this.FlushBuffer();
				}
				// Copies as much as fits, so a write larger than 64 KB is split across several
				// flushes.
				int chunk = System.Math.Min(this.buffer.Length - this.count, len - num);
				System.Array.Copy(b, off, this.buffer, this.count, chunk);
				this.count += chunk;
				off += chunk;
				num += chunk;
			}
		}

		private void FlushBuffer()
		{
			byte[] array = null;
			int num = 0;
			if (this.base64Decoder != null)
			{
				// Each flush decodes only the bytes buffered so far, so decoding works in chunks
				// of at most 64 KB of encoded input.
				array = this.base64Decoder.l(this.buffer, 0, this.count);
				num = array.Length;
			}
			else if (this.quotedPrintableDecoder != null)
			{
				array = this.quotedPrintableDecoder.k(this.buffer, 0, this.count);
				num = array.Length;
			}
			else
			{
				array = this.buffer;
				num = this.count;
			}
			if (this.passThrough != null)
			{
				if (this.writeDecoded)
				{
					this.passThrough.Write(array, 0, num);
				}
				else
				{
					this.passThrough.Write(this.buffer, 0, this.count);
				}
			}
			this.output.Write(array, 0, num);
			this.count = 0;
		}

		public override void Flush()
		{
			this.FlushBuffer();
			if (this.passThrough != null)
			{
				this.passThrough.Flush();
			}
			this.output.Flush();
		}

		public override void Close()
		{
			try
			{
				Flush();
			}
			catch (Exception)
			{
			}
			// The in-memory bytes must be read before output.Close(). For any other output,
			// GetDecodedData stays an empty array.
			if (this.output is CmsAttributeSet)
			{
				this.decodedData = ((CmsAttributeSet)this.output).N();
			}
			if (this.passThrough != null)
			{
				this.passThrough.Close();
			}
			this.output.Close();
		}

		public byte[] GetDecodedData()
		{
			return this.decodedData;
		}

		public string GetContentType()
		{
			return this.contentType;
		}

		public string GetFileName()
		{
			return this.fileName;
		}

		public string GetSavedFilePath()
		{
			return this.savedFilePath;
		}

		private string filename(string contDisp)
		{
			return GetHeaderParameter(contDisp, "filename");
		}

		/// <summary>
		/// Drops everything up to the first semicolon, but only when that semicolon is past index
		/// 0. For "attachment; filename=a.edi", only the text after the semicolon is searched for
		/// key.
		/// </summary>
		private string GetHeaderParameter(string contDisp, string key)
		{
			int num = contDisp.IndexOf(";", StringComparison.Ordinal);
			if (num > 0)
			{
				contDisp = StringHelper2.Gb(contDisp, num + 1);
			}
			ObjectList2 hdrCont = SoapNode.t(contDisp);
			return SoapNode.k(hdrCont, key);
		}

		private string GetUniquePath(string dir, string ext)
		{
			// Tries dir+ext first, then dir-duplicate-1+ext, dir-duplicate-2+ext and so on,
			// returning the first candidate that passes both FileHandle checks. For example, "out"
			// and ".x12" give "out.x12", then "out-duplicate-1.x12".
			string text = dir + ext;
			FileHandle file = new FileHandle(text);
			if (!file.c() && file.GH())
			{
				return text;
			}
			for (int i = 1; i <= int.MaxValue; i++)
			{
				text = dir + "-duplicate-" + i + ext;
				file = new FileHandle(text);
				if (!file.c() && file.GH())
				{
					break;
				}
			}
			return text;
		}

		private string SanitizeFileName(string r)
		{
			TextBuilder2 builder = new TextBuilder2();
			builder.V(r);
			int backslash = builder.yV('\\');
			int slash = builder.yV('/');
			// Takes the larger of the two values found for backslash and slash; a negative result
			// skips the Z call.
			int separator = (backslash <= slash) ? slash : backslash;
			if (separator >= 0)
			{
				builder.Z(separator + 1);
			}
			builder.A("?", "");
			builder.A("<", "");
			builder.A(">", "");
			builder.A(":", "");
			builder.A("*", "");
			builder.A("|", "");
			builder.A("\"", "");
			return builder.b();
		}
	}
}
