/*
 * Base ASN.1 element with an incremental decoder and a hook-based encoder. DecodeFrom can be
 * called again and again as the buffer grows. First DecodeIdentifier reads the tag and length into
 * ReadTag, ContentLength and HeaderLength; if too few bytes are present it returns the starting
 * offset. DecodePrimitive then takes the content once all of it is available and sets Eof.
 * Subclasses override DecodePrimitive for structured content, OnDecoded to interpret bytes once
 * complete, and Encode to write through an Asn1Validator. OidNames maps attribute-type OIDs to the
 * short labels used when names are formatted.
 */
using System.Collections;
using System.IO.Compression;

namespace QueryRewriting
{
	internal class Asn1Object
	{
		/// <summary>
		/// Default tag 5; subclasses replace it in their constructors.
		/// </summary>
		internal int Tag = 5;
		internal byte[] Content = new byte[0];
		internal bool ValidateTag = true;
		internal bool Definite = true;
		internal int HeaderLength = 0;
		/// <summary>
		/// The identifier byte found in the input; CheckTag compares it with Tag and UseReadTag
		/// copies it into Tag.
		/// </summary>
		internal int ReadTag = 0;
		internal int ContentLength = 0;
		internal bool Indefinite = false;
		internal bool HeaderDone = false;
		/// <summary>
		/// Marks a finished element; DecodeIdentifier also sets it when the header is an
		/// end-of-contents pair of zero bytes.
		/// </summary>
		internal bool Eof = false;
		/// <summary>
		/// headerStart and contentEnd bound the element's whole encoding for ExtractContent;
		/// contentEnd is set only in DecodeEndOfContents.
		/// </summary>
		private int headerStart = 0;
		private int contentEnd = 0;

		public static Hashtable OidNames;
		static Asn1Object()
		{
			OidNames = new Hashtable();
			OidNames.Add("1.2.840.113549.1.9.1", "E");
			OidNames.Add("2.5.4.3", "CN");
			OidNames.Add("2.5.4.6", "C");
			OidNames.Add("2.5.4.7", "L");
			OidNames.Add("2.5.4.8", "S");
			OidNames.Add("2.5.4.9", "STREET");
			OidNames.Add("2.5.4.10", "O");
			OidNames.Add("2.5.4.11", "OU");
			OidNames.Add("2.5.4.12", "T");
			OidNames.Add("2.5.4.17", "PostalCode");
			OidNames.Add("2.5.4.20", "Phone");
			OidNames.Add("2.5.4.4", "SN");
			OidNames.Add("2.5.4.42", "G");
			OidNames.Add("2.5.4.43", "I");
			OidNames.Add("0.9.2342.19200300.100.1.25", "DC");
			OidNames.Add("0.9.2342.19200300.100.1.1", "UID");
			OidNames.Add("2.5.4.5", "SERIALNUMBER");
		}

		public static string LookupOidName(string e)
		{
			string g = (string)OidNames[e];
			return g;
		}

		/// <summary>
		/// Decodes a single TLV in one step, without the incremental state. A length byte below 128
		/// is short form. Otherwise its low 7 bits count the length bytes to skip: for 04 81 05
		/// ..., h is 1 and content starts at offset 3. W receives offset 2 + h and count e.Length -
		/// 2 - h, so the value in the length bytes is never used.
		/// </summary>
		public void DecodeTlv(byte[] e)
		{
			SetDefinite(true);
			SetTag(e[0] & 0xFF);
			int g = e[1] & 0xFF;
			if (g < 128)
			{
				Content = StringHelper2.W(e, 2, e.Length - 2);
			}
			else
			{
				int h = g & 0x7F;
				Content = StringHelper2.W(e, 2 + h, e.Length - 2 - h);
			}
		}

		public void SetTag(int e)
		{
			Tag = e;
		}

		public void SetValidateTag(bool e)
		{
			this.ValidateTag = e;
		}

		public void SetDefinite(bool e)
		{
			Definite = e;
		}

		public bool IsDefinite()
		{
			bool e = Definite;
			return e;
		}

		public virtual void Encode(Asn1Validator e)
		{
			e.I(Content, Tag);
		}

		/// <summary>
		/// Expects the whole element in e from offset 0; a partial buffer leaves Eof false and
		/// throws.
		/// </summary>
		public void DecodeAll(byte[] e)
		{
			DecodeFrom(e, 0);
			if (!Eof)
			{
				throw new PgpException(447, "No more data.");
			}
		}

		/// <summary>
		/// Returns the offset just past what was consumed. While the header is incomplete it
		/// returns the offset unchanged, so the caller can retry with more bytes. A definite zero
		/// length finishes at once and skips both CheckTag and OnDecoded.
		/// </summary>
		public virtual int DecodeFrom(byte[] e, int g)
		{
			int h;
			if (Eof)
			{
				h = g;
			}
			else
			{
				if (!HeaderDone)
				{
					headerStart = g;
					g = DecodeIdentifier(e, g);
					if (!HeaderDone)
					{
						return g;
					}
					if (!Indefinite && ContentLength == 0)
					{
						Eof = true;
						return g;
					}
					// The tag check runs once, right after the header, and not at all for elements
					// with ValidateTag false, such as sequence children.
					if (ValidateTag) CheckTag();
				}
				g = DecodePrimitive(e, g);
				// OnDecoded runs only on the call that completed the element.
				if (Eof) OnDecoded();
				h = g;
			}
			return h;
		}

		/// <summary>
		/// Takes ContentLength bytes from g only when all of them are present; otherwise returns g
		/// with nothing consumed, so a later call can try again.
		/// </summary>
		protected internal virtual int DecodePrimitive(byte[] e, int g)
		{
			int h;
			if (Indefinite)
			{
				throw new PgpException(702, "Not implemented.");
			}
			if (HeaderDone && g + ContentLength <= e.Length)
			{
				Content = StringHelper2.W(e, g, this.ContentLength);
				g += ContentLength;
				Eof = true;
			}
			else
			{
				return g;
			}
			// For definite lengths this only records contentEnd and sets Eof.
			g = DecodeEndOfContents(e, g);
			h = g;
			return h;
		}

		protected internal virtual void OnDecoded()
		{
		}

		/// <summary>
		/// Replaces Content with a new array h bytes longer, filled by ArrayUtil.U from the old
		/// content and then from e starting at offset g.
		/// </summary>
		protected internal void AppendContent(byte[] e, int g, int h)
		{
			byte[] i = new byte[Content.Length + h];
			ArrayUtil.U(Content, 0, i, 0, Content.Length);
			ArrayUtil.U(e, g, i, Content.Length, h);
			Content = i;
		}

		/// <summary>
		/// Passes headerStart and the span up to contentEnd to StringHelper2.W. Both offsets are
		/// set only while decoding, so this is meaningful only after DecodeFrom has run over the
		/// same buffer.
		/// </summary>
		public byte[] ExtractContent(byte[] e)
		{
			byte[] g = StringHelper2.W(e, this.headerStart, this.contentEnd - this.headerStart);
			return g;
		}

		/// <summary>
		/// Needs at least two bytes and returns g unchanged with fewer. High-tag-number
		/// identifiers, whose low five bits are all set, are rejected.
		/// </summary>
		public int DecodeIdentifier(byte[] e, int g)
		{
			int m;
			if (e.Length - g < 2)
			{
				m = g;
			}
			else
			{
				this.ReadTag = ReadUnsignedByte(e, g++);
				int h = 1;
				if ((this.ReadTag & 0x1F) == 0x1F)
				{
					throw new PgpException(305, "Unsupported version.");
				}
				int i = ReadUnsignedByte(e, g++);
				h++;
				// A tag and length both zero, apart from the constructed bit, form an
				// end-of-contents marker.
				this.Eof = (this.ReadTag & ~0x20) == 0x00 && (i & ~0x20) == 0x00;
				if (Eof)
				{
					m = g;
				}
				else
				{
					// Long form: the low seven bits count the length bytes that follow, at most
					// four, and zero means indefinite length. For example, 82 01 F4 gives
					// ContentLength 0x01F4 = 500 and HeaderLength 4.
					if ((i &  0x80) > 0)
					{
						i = (byte)(i & ~0x80);
						this.Indefinite = i == 0;
						if (Indefinite)
						{
							this.HeaderDone = true;
							return g;
						}
						if (i > 4)
						{
							throw new PgpException(446, "Error decoding.");
						}
						this.ContentLength = 0;
						// If not every length byte is in the buffer, the offset rewinds past the
						// tag and first length byte, so the whole header is read again next time.
						if (g + i > e.Length)
						{
							return g - 2;
						}
						for (int l = 0; l < i; l++)
						{
							this.ContentLength = this.ContentLength << 8 | ReadUnsignedByte(e, g++);
							h++;
						}
					}
					else
					{
						this.ContentLength = i;
					}
					this.HeaderDone = true;
					this.HeaderLength = h;
					m = g;
				}
			}
			return m;
		}

		protected internal int ReadUnsignedByte(byte[] e, int g)
		{
			int h = e[g] & 0xFF;
			return h;
		}

		public virtual byte[] GetEncoded()
		{
			EncodedOutput e = BuildEncoding();
			byte[] g = e.W;
			return g;
		}

		/// <summary>
		/// Each call encodes into a new Asn1Validator, so repeated calls share no encoder state.
		/// </summary>
		public EncodedOutput BuildEncoding()
		{
			Asn1Validator e = new Asn1Validator();
			Encode(e);
			EncodedOutput g = e.qS();
			return g;
		}

		protected internal void CheckTag()
		{
			// Tags are compared with the constructed bit 0x20 masked off, so a read 0x30 matches a
			// Tag of 0x10, and 0x04 matches 0x24.
			int e = ReadTag & ~0x20;
			if (e != (Tag & ~0x20))
			{
				throw new PgpException(222, "ASN type mismatch. Expected: " + Tag + " Found: " + ReadTag);
			}
		}

		public void UseReadTag()
		{
			Tag = ReadTag;
		}

		/// <summary>
		/// For indefinite lengths, two zero bytes must sit at g. With at most one byte left it
		/// returns g without setting Eof; any other pair of bytes throws.
		/// </summary>
		public int DecodeEndOfContents(byte[] e, int g)
		{
			int h;
			if (Indefinite)
			{
				if (g + 1 >= e.Length)
				{
					return g;
				}

				if (ReadUnsignedByte(e, g) == 0x00 && ReadUnsignedByte(e, g + 1) == 0x00)
				{
					g += 2;
				}
				else
				{
					throw new PgpException(446, "Error decoding.");
				}
			}
			Eof = true;
			contentEnd = g;
			h = g;
			return h;
		}

		/// <summary>
		/// For indefinite lengths this is true when an end-of-contents pair sits at g. For definite
		/// lengths it is true while g lies before headerStart + HeaderLength + ContentLength.
		/// </summary>
		public bool IsWithinContent(byte[] e, int g)
		{
			bool h;
			if (Indefinite)
			{
				h = (g + 1 < e.Length && (e[g] & 0xFF) == 0x00 && (e[g + 1] & 0xFF) == 0x00);
			}
			else
			{
				h = (g < headerStart + HeaderLength + ContentLength);
			}
			return h;
		}
	}
}
