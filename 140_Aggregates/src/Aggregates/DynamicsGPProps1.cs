/*
 * Defines ASN.1 element types that encode into an Asn1Writer and decode incrementally from byte
 * arrays, covering content-info, signer, certificate, algorithm-parameter and public key
 * structures. Most composite types encode by writing their children into a fresh writer, wrapping
 * that with their own tag and appending the result to the caller's writer. Their DecodeBody
 * methods decode children in a fixed order and return the current offset as soon as a child is not
 * Complete, so a later call with more data can resume; CompleteDecode runs only after every
 * required child has finished. ContentInfo2 reads a content type identifier and picks the content
 * class from it. Content classes built with an Asn1InputStream pass it down, so octet-string
 * bodies are written to that stream instead of being kept in memory. Optional context-tagged
 * fields are found by peeking at the next tag once, and a flag keeps that result across resumed
 * calls.
 */
using System;
using System.Linq;
using System.Text;

namespace Aggregates
{
	/// <summary>
	/// A SET whose children must all be NameAttribute elements; CreateChild supplies a new
	/// NameAttribute as the child type.
	/// </summary>
	internal sealed class RdnSequence : ConstructedElement
	{
		public RdnSequence(): base()
		{
			// 49 is the constructed SET tag (0x31).
			this.Tag = 49;
		}

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            for (int index = 0; index < this.children.Count; index++) {
				// A child of any other type throws error 222. Children already encoded stay in the
				// local writer, so nothing reaches output in that case.
				if (!(this.children[index] is NameAttribute)) throw new Asn1Exception(222, "Type validation error in RDNSequence.");
				((NameAttribute)this.children[index]).Encode(writer);
			}
			// The SET header is added only after every child is written, so its length covers all
			// of them.
			writer.WrapInTag(this.Tag);
			output.Append(writer.ToArray());
		}

		protected internal override Asn1Element CreateChild()
		{
			Asn1Element child = new NameAttribute();
			return child;
		}
	}

	/// <summary>
	/// A SEQUENCE of Version, Algorithms and Payload, encoded and decoded in that order.
	/// </summary>
	internal sealed class CertificateBody : Asn1Element
	{
		internal DataContent Payload;
		internal IntegerNode Version;
		internal OidNode Algorithms;
		public CertificateBody(): base()
		{
			this.Tag = 48;
			this.Payload = new DataContent();
			// Without a stream, the payload carries tag 128, the primitive form of context tag
			// [0].
			this.Payload.SetTag(128);
            Version = new IntegerNode();
            Algorithms = new OidNode();
        }

        /// <summary>
        /// With a stream, the payload gets the stream, so its bytes go there, and it is tagged 160,
        /// the constructed form of [0].
        /// </summary>
        public CertificateBody(Asn1InputStream stream): base()
		{
			this.Tag = 48;
            Version = new IntegerNode();
            Algorithms = new OidNode();
            this.Payload = new DataContent(stream);
			this.Payload.SetTag(160);
		}

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            this.Version.Encode(writer);
            Algorithms.Encode(writer);
            this.Payload.Encode(writer);
			writer.WrapInTag(this.Tag);
			output.Append(writer.ToArray());
		}

        /// <summary>
        /// Each child resumes the decode in turn. If Version stops partway through the data, the
        /// offset where it stopped is returned at once, and Algorithms and Payload are not touched
        /// until a later call.
        /// </summary>
        protected internal override int DecodeBody(byte[] data, int offset)
        {
            offset = Version.Decode(data, offset);
			if (!Version.Complete) return offset;
			offset = Algorithms.Decode(data, offset);
			if (!Algorithms.Complete) return offset;
			offset = this.Payload.Decode(data, offset);
			if (!this.Payload.Complete) return offset;
			offset = CompleteDecode(data, offset);
			return offset;
		}
	}

	/// <summary>
	/// A SEQUENCE of Preamble, Issuer and Body. It is not sealed, because EncryptedDataContent
	/// extends it with more fields.
	/// </summary>
	internal class EnvelopedDataContent : Asn1Element
	{
		internal CertificateBody Body;
        internal Asn1Version Preamble;
        internal RdnSequence Issuer;
		public EnvelopedDataContent(): base()
		{
            this.Tag = 48;
            Preamble = new Asn1Version();
            Issuer = new RdnSequence();
            this.Body = new CertificateBody();
        }

		public EnvelopedDataContent(Asn1InputStream stream): base()
		{
            this.Tag = 48;
            Preamble = new Asn1Version();
            Issuer = new RdnSequence();
            // Only Body receives the stream. Through CertificateBody, the stream reaches the inner
            // DataContent.
            this.Body = new CertificateBody(stream);
		}

		public override void Encode(Asn1Writer output)
		{
            Asn1Writer writer = new Asn1Writer();
            this.Preamble.Encode(writer);
            Issuer.Encode(writer);
			this.Body.Encode(writer);
			writer.WrapInTag(this.Tag);
			output.Append(writer.ToArray());
		}

		protected internal override int DecodeBody(byte[] data, int offset)
		{
			offset = Preamble.Decode(data, offset);
			if (!Preamble.Complete) return offset;
			offset = Issuer.Decode(data, offset);
			if (!Issuer.Complete) return offset;
			offset = this.Body.Decode(data, offset);
			if (!this.Body.Complete) return offset;
			offset = CompleteDecode(data, offset);
			return offset;
		}
	}

	/// <summary>
	/// Adds an optional [1] Options field, a required Payload and an optional [2] Extras field
	/// after the inherited three fields.
	/// </summary>
	internal sealed class EncryptedDataContent : EnvelopedDataContent
	{
        internal Asn1TaggedValue Options;
        internal OctetStringElement Payload;
        internal Asn1TaggedBool Extras;
		/// <summary>
		/// These flags make each optional tag be peeked once. After a check, presence is not
		/// re-evaluated on resumed calls.
		/// </summary>
		private bool firstTagChecked = false;
		private bool secondTagChecked = false;
		public EncryptedDataContent()
		{
            Options = new Asn1TaggedValue();
            Payload = new OctetStringElement();
            Extras = new Asn1TaggedBool();
            // Both optional fields start absent, so an object encoded without further setup writes
            // neither of them.
            Options.SetPresent(false);
			Options.Tag = 161;
			this.Extras.SetPresent(false);
			this.Extras.Tag = 162;
		}

        public EncryptedDataContent(Asn1InputStream stream) : base(stream)
        {
            Options = new Asn1TaggedValue();
            Payload = new OctetStringElement();
            Extras = new Asn1TaggedBool();
            Options.SetPresent(false);
            Options.Tag = 161;
            Extras.SetPresent(false);
            Extras.Tag = 162;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            base.Preamble.Encode(writer);
            Issuer.Encode(writer);
            Body.Encode(writer);
			// The tag is set again just before encoding, so the field is written as 161 even if
			// Tag was changed elsewhere.
			if (((Asn1Element)(this.Options)).IsPresent())
			{
				Options.SetTag(161);
				Options.Encode(writer);
			}
			this.Payload.Encode(writer);
			if (this.Extras.IsPresent())
			{
				Extras.SetTag(162);
				Extras.Encode(writer);
			}
			writer.WrapInTag(this.Tag);
			output.Append(writer.ToArray());
		}

		protected internal override int DecodeBody(byte[] data, int offset)
		{
			offset = base.Preamble.Decode(data, offset);
			if (!base.Preamble.Complete) return offset;
			offset = Issuer.Decode(data, offset);
			if (!Issuer.Complete) return offset;
			offset = Body.Decode(data, offset);
			if (!Body.Complete) return offset;
			if (!this.firstTagChecked)
			{
				// ReadFirstTag needs a byte at offset. If the data ends right after Body, the
				// method returns, and the peek happens on the next call.
				if (offset >= data.Length) return offset;
				ReadFirstTag(data, offset);
			}
			if (((Asn1Element)(this.Options)).IsPresent())
			{
				offset = Options.Decode(data, offset);
			}
			offset = Payload.Decode(data, offset);
			if (!Payload.Complete) return offset;
			// Extras is considered only when bytes remain after Payload. If the data ends there,
			// Extras is not peeked and the element completes without it.
			if (offset < data.Length)
			{
				if (!secondTagChecked)
				{
					ReadSecondTag(data, offset);
				}
				if (this.Extras.IsPresent())
				{
					offset = Extras.Decode(data, offset);
				}
			}
			offset = CompleteDecode(data, offset);
			return offset;
		}

		/// <summary>
		/// Decides whether Options is present from the next tag. A tag of 161 marks it present, and
		/// any other tag marks it absent.
		/// </summary>
		protected internal void ReadFirstTag(byte[] data, int offset)
		{
			if (PeekTag(data, offset) == 161)
			{
				Options.SetPresent(true);
			}
			else
			{
				Options.SetPresent(false);
			}
			this.firstTagChecked = true;
		}

		/// <summary>
		/// The same check for Extras against tag 162. It also sets secondTagChecked so that a
		/// resumed call does not peek again.
		/// </summary>
		protected internal void ReadSecondTag(byte[] data, int offset)
		{
			if (PeekTag(data, offset) == 162)
			{
				this.Extras.SetPresent(true);
			}
			else
			{
				this.Extras.SetPresent(false);
			}
			this.secondTagChecked = true;
		}
	}

	/// <summary>
	/// An explicit context tag wrapping one Inner element. The default constructor uses 160, the
	/// constructed [0] tag.
	/// </summary>
	internal sealed class ContextTaggedNode : Asn1Element
	{
		internal Asn1Element Inner;
		public ContextTaggedNode(): base()
		{
			this.Inner = null;
			this.Tag = 160;
		}

		public ContextTaggedNode(int tag): base()
		{
			this.Inner = null;
			this.Tag = tag;
		}

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            // Inner must be set before encoding, because a null Inner throws
            // NullReferenceException here.
            this.Inner.Encode(writer);
            writer.WrapInTag(this.Tag);
			output.Append(writer.ToArray());
		}

		/// <summary>
		/// Reads this node's header through base.Decode, then decodes Inner. If no Inner was set, a
		/// generic Asn1Element is used for it.
		/// </summary>
		public override int Decode(byte[] data, int offset)
		{
			// A completed node consumes nothing, so repeated calls after completion return the
			// same offset.
			if (Complete) return offset;
			offset = base.Decode(data, offset);
			if (this.Inner == null)
			{
				this.Inner = new Asn1Element();
			}
			offset = this.Inner.Decode(data, offset);
			if (!this.Inner.Complete) return offset;
			offset = CompleteDecode(data, offset);
			return offset;
		}

		/// <summary>
		/// Lets the caller choose the inner type. The supplied inner is used only while Inner is
		/// null, so on resumed calls the first object given keeps its partial state. An inner that
		/// is already complete is not decoded again.
		/// </summary>
		public int DecodeTagged(byte[] data, int offset, Asn1Element inner)
		{
			offset = base.Decode(data, offset);
			if (this.Inner == null)
			{
				this.Inner = inner;
			}
			if (!this.Inner.Complete)
			{
				offset = this.Inner.Decode(data, offset);
				if (!this.Inner.Complete) return offset;
			}
			offset = CompleteDecode(data, offset);
			return offset;
		}

		/// <summary>
		/// The body is consumed through Inner in Decode or DecodeTagged, so this returns the offset
		/// unchanged.
		/// </summary>
		protected internal override int DecodeBody(byte[] data, int offset)
		{
			int num = offset;
			return num;
		}
	}

	/// <summary>
	/// An octet string that may be primitive or constructed, and of definite or indefinite length.
	/// When Sink is set, content bytes are written to it; otherwise they accumulate in RawValue.
	/// </summary>
	internal sealed class DataContent : OctetStringElement
	{
        internal Asn1InputStream Sink;
        /// <summary>
        /// The number of bytes of a primitive value already written to Sink by earlier partial
        /// calls.
        /// </summary>
        internal int BufferedCount;
        public DataContent(): base()
		{
            Sink = null;
            BufferedCount = 0;
			this.Tag = 4;
		}

        public DataContent(Asn1InputStream stream): base()
		{
            this.Tag = 4;
			this.Sink = stream;
			BufferedCount = 0;
		}

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer;
            // An empty value is written with the constructed bit (32) added to the tag, giving
            // 0x24 for tag 4, rather than through the base encoding.
            if (this.RawValue.Length == 0)
            {
                writer = new Asn1Writer();
                writer.WriteEmpty(false);
                writer.WrapInTag(this.Tag | 32);
                output.Append(writer.ToArray());
            }
            else
            {
                base.Encode(output);
            }
        }

        protected internal override int DecodeBody(byte[] data, int offset)
        {
            int num;
            // Indefinite length: each pass reads one chunk header with ReadHeader. That call
            // overwrites this element's own header state (HeaderParsed, ParsedTag, Length), which
            // is why IndefiniteLength is set back to true afterwards.
            if (this.IndefiniteLength)
            {
                while (!Complete)
                {
                    // Clearing the flag makes ReadHeader parse the next chunk header instead of
                    // treating the header as already read.
                    this.HeaderParsed = false;
                    num = ReadHeader(data, offset);
                    this.IndefiniteLength = true;
                    if (Complete) break;
                    // The chunk header is not yet in the data. The offset before the chunk is
                    // returned, so a later call rereads it.
                    if (!this.HeaderParsed)
                    {
                        this.HeaderParsed = true;
                        return offset;
                    }
                    if (Complete) break;
                    // A chunk is taken only when its content ends before the last byte of data.
                    // Otherwise the offset before its header is returned, and the whole chunk is
                    // read again later.
                    if (this.ParsedTag > 0 && (num + this.Length) < data.Length)
                    {
                        if (this.Sink != null)
                        {
                            this.Sink.Write(data, num, this.Length);
                        }
                        else
                        {
                            // Without a sink, RawValue grows by copying. For example, 3 stored
                            // bytes plus a 4-byte chunk give a new 7-byte array with the chunk
                            // placed at index 3.
                            byte[] previous = Asn1Utils.Copy(this.RawValue);
                            this.RawValue = new byte[previous.Length + this.Length];
                            Asn1Arrays.Copy(previous, 0, this.RawValue, 0, previous.Length);
                            Asn1Arrays.Copy(data, num, this.RawValue, previous.Length, this.Length);
                        }
                        // Moves past the chunk content. The loop then ends only when Complete is
                        // set or data runs short.
                        offset = num + this.Length;
                        continue;
                    }
                    else
                    {
                        return offset;
                    }
                }
            }
            else if (this.HeaderParsed && (offset + this.Length) <= data.Length)
            {
                // Definite-length constructed form: the chunks must lie between offset and the end
                // of this element's body.
                if ((this.ParsedTag & 32) == 32)
                {
                    // The end is fixed before the loop, because ReadHeader replaces this.Length
                    // with each chunk's length.
                    int end = offset + this.Length;
                    while ((!Complete) && (offset < end))
                    {
                        this.HeaderParsed = false;
                        num = ReadHeader(data, offset);
                        // Stops when a chunk header would run past the element's end.
                        if (Complete || num > end) break;
                        if (!this.HeaderParsed)
                        {
                            this.HeaderParsed = true;
                            break;
                        }
                        if (this.ParsedTag > 0 && (num + this.Length) <= data.Length)
                        {
                            if (this.Sink != null)
                            {
                                this.Sink.Write(data, num, this.Length);
                            }
                            else
                            {
                                byte[] previous = Asn1Utils.Copy(this.RawValue);
                                this.RawValue = new byte[previous.Length + this.Length];
                                Asn1Arrays.Copy(previous, 0, this.RawValue, 0, previous.Length);
                                Asn1Arrays.Copy(data, num, this.RawValue, previous.Length, this.Length);
                            }
                            offset = num + this.Length;
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // However the loop stopped, the element is marked complete and the position
                    // jumps to the end of its body.
                    this.Complete = true;
                    return end;
                }
                // Primitive value with the rest of its body present: the bytes not yet streamed
                // are written out in one write, or the value is copied as a slice.
                if (this.Sink != null)
                {
                    // For example, with Length 100 and 60 bytes buffered in earlier calls, 40
                    // bytes are written now.
                    this.Sink.Write(data, offset, this.Length - BufferedCount);
                }
                else
                {
                    // Without a sink, the whole value is copied as one slice of Length bytes.
                    this.RawValue = Asn1Utils.Slice(data, offset, this.Length);
                }
                // Moves past only the bytes not buffered earlier, which matches the amount written
                // to the sink.
                offset += this.Length - BufferedCount;
            }
            else if (this.HeaderParsed && this.Sink != null)
            {
                // A primitive value is only partly present and a sink exists, so whatever is
                // available is streamed now. For example, with Length 100, nothing buffered and 30
                // bytes left, 30 bytes are written, BufferedCount becomes 30 and the method
                // returns.
                if ((this.ParsedTag & 32) != 32)
                {
                    int count = System.Math.Min(this.Length - BufferedCount, data.Length - offset);
                    this.Sink.Write(data, offset, count);
                    offset += count;
                    BufferedCount += count;
                    if (BufferedCount < this.Length) return offset;
                }
                else
                {
                    // A constructed value whose body is not fully present is left untouched until
                    // more data arrives.
                    return offset;
                }
            }
            else
            {
                // With no parsed header, or a partial primitive value and no sink, nothing is
                // consumed.
                return offset;
            }
            // Reached only once a primitive value has been fully consumed.
            offset = CompleteDecode(data, offset);
            return offset;
        }
    }

    /// <summary>
    /// Reads its own header with BerReader and streams each content chunk to Output, keeping a
    /// running TotalLength. It supports decoding only.
    /// </summary>
    internal sealed class CompressedDataContent : OctetStringElement
	{
        internal Asn1InputStream Output;
        internal int TotalLength;
        /// <summary>
        /// -2 means the header has not been read yet. A declared length of -1 selects the branch
        /// that reads until AtEndOfContents; any other value is a byte count to consume.
        /// </summary>
        private long declaredLength = -2;
        private long consumedLength = 0;
		public CompressedDataContent(Asn1InputStream stream): base()
		{
			this.Tag = 4;
			this.Output = stream;
			this.TotalLength = 0;
        }

        public override int Decode(byte[] data, int offset)
        {
            if (Complete) return offset;
            // A new reader starts at offset on every call. After the first call the header is not
            // read again, so the reader begins at the next chunk.
            BerReader reader = new BerReader(data, offset);
            if (declaredLength == -2)
            {
                try
                {
                    reader.ReadHeader();
                    declaredLength = reader.GetLength();
                }
                catch (System.Exception)
                {
                    // If the header cannot be read, nothing is consumed and declaredLength stays
                    // -2, so the next call tries again.
                    return offset;
                }
            }
            if (declaredLength == -1)
            {
                do
                {
                    try
                    {
                        // The offset is set to the start of each chunk before that chunk is read.
                        // A failed read then returns that point, and chunks already written are
                        // not written again.
                        offset = reader.GetPosition();
                        byte[] chunk = reader.ReadChunk();
                        this.TotalLength += chunk.Length;
                        this.Output.Write(chunk, 0, chunk.Length);
                    }
                    catch (System.Exception)
                    {
                        return offset;
                    }
                }
                while (!reader.AtEndOfContents());
                Complete = true;
                // The extra 2 steps past the two end-of-contents bytes that follow the last chunk.
                return reader.GetPosition() + 2;
            }
            else
            {
                while (consumedLength < declaredLength)
                {
                    try
                    {
                        offset = reader.GetPosition();
                        byte[] chunk = reader.ReadChunk();
                        // consumedLength counts encoded bytes, chunk headers included, because
                        // declaredLength counts them too. TotalLength counts content bytes only.
                        consumedLength += (reader.GetPosition() - offset);
                        this.TotalLength += chunk.Length;
                        this.Output.Write(chunk, 0, chunk.Length);
                    }
                    catch (System.Exception)
                    {
                        return offset;
                    }
                }
                Complete = true;
                return reader.GetPosition();
            }
        }

        public override void Encode(Asn1Writer output)
        {
            // Always throws error 702, so this type cannot be re-encoded.
            throw new Asn1Exception(702, "CompressedDataContent.append() is not supported.");
        }
    }

	/// <summary>
	/// A SEQUENCE of a content type identifier followed by optional content under explicit tag [0].
	/// The class used for that content is chosen from the identifier's value.
	/// </summary>
	internal sealed class ContentInfo2 : Asn1Element
	{
        /// <summary>
        /// Handed to the content constructors that accept a stream, so large content can be
        /// streamed instead of buffered.
        /// </summary>
        Asn1InputStream inputStream;
        internal IntegerNode ContentTypeId;
        internal ContextTaggedNode ContentTag;
        internal Asn1Element Content = null;
		public ContentInfo2(): base()
		{
            this.Tag = 48;
            ContentTypeId = new IntegerNode();
            ContentTag = new ContextTaggedNode(160);
        }

        public ContentInfo2(Asn1InputStream stream)
            : base()
        {
            this.inputStream = stream;
            this.Tag = 48;
            ContentTypeId = new IntegerNode();
            ContentTag = new ContextTaggedNode(160);
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            ContentTypeId.Encode(writer);
            if (ContentTag.IsPresent())
            {
                ContentTag.Encode(writer);
            }
            writer.WrapInTag(Tag);
            output.Append(writer.ToArray());
        }

        protected internal override int DecodeBody(byte[] data, int offset)
        {
            int consumed;
            if (!ContentTypeId.Complete)
            {
                offset = ContentTypeId.Decode(data, offset);
                if (!ContentTypeId.Complete) return offset;
            }
            // Bytes used by the identifier element. For example, with a body Length of 11, a
            // 2-byte header and 9 content bytes give 11, so there is no room left for content.
            consumed = ContentTypeId.HeaderLength + ContentTypeId.Length;
            if (this.IndefiniteLength)
            {
                // Two bytes are needed to check for an end-of-contents marker, so with fewer the
                // method waits for more data.
                if (offset + 1 >= data.Length) return offset;
                // Two zero tags right after the identifier end the body, so the content is marked
                // absent. This test is made only before a content object is created.
                if (Content == null && PeekTag(data, offset) == 0 && PeekTag(data, offset + 1) == 0)
                {
                    ContentTag.SetPresent(false);
                }
            }
            else if (consumed >= this.Length)
            {
                ContentTag.SetPresent(false);
            }
            if (ContentTag.IsPresent())
            {
                if (Content == null)
                {
                    // The content object is created only on the first pass. Resumed calls reuse
                    // it, with its partial decoding state.
                    if (ContentTypeId.Value.Equals("1.2.840.113549.1.7.3"))
                    {
                        Content = new EnvelopedDataContent(inputStream);
                    }
                    else if (ContentTypeId.Value.Equals("1.2.840.113549.1.7.2"))
                    {
                        Content = new SignedData(inputStream);
                    }
                    else if (ContentTypeId.Value.Equals("1.2.840.113549.1.7.1"))
                    {
                        Content = new DataContent(inputStream);
                    }
                    else if (ContentTypeId.Value.Equals("1.2.840.113549.1.9.16.1.9"))
                    {
                        Content = new AttributeEntry(inputStream);
                    }
                    else if (ContentTypeId.Value.Equals("1.2.840.113549.1.9.16.0.11"))
                    {
                        Content = new CompressedDataContent(inputStream);
                    }
                    else if (ContentTypeId.Value.Equals("1.2.840.113549.1.7.6"))
                    {
                        Content = new VersionedPair();
                    }
                    else if (ContentTypeId.Value.Equals("1.2.840.113549.1.9.16.1.4"))
                    {
                        Content = new CertificateWrapper();
                    }
                    else if (ContentTypeId.Value.Equals("1.3.6.1.5.5.7.12.3"))
                    {
                        Content = new OpaqueBlock();
                    }
                    else if (ContentTypeId.Value.Equals("1.2.840.113549.1.9.16.1.23"))
                    {
                        Content = new EncryptedDataContent(inputStream);
                    }
                    else
                    {
                        // An identifier with no matching entry fails with error 224, and the value
                        // is included in the message.
                        throw new Asn1Exception(224, "Unrecognized Content-Type object identifier " + ContentTypeId.Value);
                    }
                }
                if (!ContentTag.Complete)
                {
                    // ContentTag keeps the first Content passed in and continues decoding it on
                    // later calls.
                    offset = ContentTag.DecodeTagged(data, offset, Content);
                    if (!ContentTag.Complete) return offset;
                }
            }
            // The element completes when the content is absent or fully decoded.
            if (!ContentTag.IsPresent() || ContentTag.Complete)
            {
                offset = CompleteDecode(data, offset);
            }
            return offset;
        }
    }

    /// <summary>
    /// A SEQUENCE holding SignerInfo2 entries in Elements.
    /// </summary>
    internal sealed class ContentSequence : Asn1Element
    {
        internal ElementList Elements;
        public ContentSequence(): base()
        {
            Tag = 48;
            Elements = new ElementList();
        }

        protected internal override int DecodeBody(byte[] data, int offset)
        {
            // Reads signer entries until the end of the sequence. An entry that is not complete
            // is not added, and the offset before it is returned so it is read again later.
            int end = this.IndefiniteLength ? data.Length : offset + this.Length;
            // For definite length, the whole sequence must be present before any entry is read. In
            // indefinite mode end equals data.Length, so this never returns.
            if (end > data.Length) return offset;
            while (offset < end)
            {
                // In indefinite mode, two zero tags end the list.
                if (this.IndefiniteLength && offset + 1 < data.Length && PeekTag(data, offset) == 0 && PeekTag(data, offset + 1) == 0) break;
                SignerInfo2 info = new SignerInfo2();
                int next = info.Decode(data, offset);
                // Each attempt uses a new SignerInfo2, and an incomplete one is discarded. Partial
                // work on an entry is therefore redone from its start on the next call.
                if (!info.Complete) return offset;
                offset = next;
                Elements.Add(info);
            }
            offset = CompleteDecode(data, offset);
            return offset;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            for (int index = 0; index < Elements.Count; index++)
            {
                // Each element is cast to SignerInfo2, so any other element type in Elements
                // throws InvalidCastException.
                SignerInfo2 info = (SignerInfo2)Elements[index];
                info.Encode(writer);
            }
            writer.WrapInTag(Tag);
            output.Append(writer.ToArray());
        }
    }

    /// <summary>
    /// A SEQUENCE of two integers, Modulus then Exponent, decoded in that order.
    /// </summary>
    internal sealed class RsaPublicKey : Asn1Element
    {
        internal RawIntegerElement Modulus;
        internal RawIntegerElement Exponent;
        public RsaPublicKey() : base()
        {
            Tag = 48;
            Modulus = new RawIntegerElement();
            Exponent = new RawIntegerElement();
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            Modulus.Encode(writer);
            Exponent.Encode(writer);
            writer.WrapInTag(Tag);
            output.Append(writer.ToArray());
        }

        protected internal override int DecodeBody(byte[] data, int offset)
        {
            offset = Modulus.Decode(data, offset);
            if (!Modulus.Complete) return offset;
            offset = Exponent.Decode(data, offset);
            if (!Exponent.Complete) return offset;
            offset = CompleteDecode(data, offset);
            return offset;
        }
    }

    /// <summary>
    /// Encode builds its bytes with BeginSequence calls instead of WrapInTag, so the Tag set here
    /// is not used there. The fixed identifier is written first and AlgorithmOid second. No
    /// DecodeBody is defined.
    /// </summary>
    internal sealed class EcPublicKeyInfo2 : Asn1Element
    {
        internal string AlgorithmOid;
        internal byte[] PublicKeyBytes;
        public EcPublicKeyInfo2() : base()
        {
            Tag = 48;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            writer.BeginSequence();
            writer.WriteOid("1.2.840.10045.2.1");
            writer.WriteOid(AlgorithmOid);
            Asn1Writer outer = new Asn1Writer();
            outer.BeginSequence();
            outer.Append(writer.ToArray());
            // PublicKeyBytes go into the outer writer under tag 3, after the inner identifier
            // block.
            outer.WriteTagged(PublicKeyBytes, 3);
            output.Append(outer.ToArray());
        }
    }

    /// <summary>
    /// Encodes an outer sequence holding an inner sequence with Oid, followed by Parameters under
    /// tag 3. Each OpenSequence is paired with a CloseSequence.
    /// </summary>
    internal sealed class AlgorithmParameters : Asn1Element
    {
        internal string Oid;
        internal byte[] Parameters;
        public AlgorithmParameters() : base()
        {
            Tag = 48;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            writer.OpenSequence();
            writer.OpenSequence();
            writer.WriteOid(this.Oid);
            writer.CloseSequence();
            writer.WriteTagged(this.Parameters, 3);
            writer.CloseSequence();
            output.Append(writer.ToArray());
        }
    }

    /// <summary>
    /// A SEQUENCE of two TimeElement fields, Issuer then Serial.
    /// </summary>
    internal sealed class IssuerSerial : Asn1Element
    {
        internal TimeElement Issuer;
        internal TimeElement Serial;
        public IssuerSerial() : base()
        {
            Tag = 48;
            Issuer = new TimeElement();
            Serial = new TimeElement();
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            this.Issuer.Encode(writer);
            Serial.Encode(writer);
            writer.WrapInTag(Tag);
            output.Append(writer.ToArray());
        }

        protected internal override int DecodeBody(byte[] data, int offset)
        {
            offset = this.Issuer.Decode(data, offset);
            if (!this.Issuer.Complete) return offset;
            offset = Serial.Decode(data, offset);
            if (!Serial.Complete) return offset;
            offset = CompleteDecode(data, offset);
            return offset;
        }
    }

    /// <summary>
    /// Decodes the algorithm identifier and a bit string, then decodes the key from the bit
    /// string's bytes in a way chosen by the algorithm identifier.
    /// </summary>
    internal sealed class SubjectPublicKeyInfo : Asn1Element
    {
        internal Asn1ObjectId Algorithm;
        internal BitStringElement PublicKey;
        /// <summary>
        /// Filled only by decoding. Encode writes Algorithm and PublicKey, not this field.
        /// </summary>
        internal Asn1Element KeyContent;
        public SubjectPublicKeyInfo() : base()
        {
            Tag = 48;
            Algorithm = new Asn1ObjectId();
            PublicKey = new BitStringElement();
            KeyContent = null;
        }
        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            Algorithm.Encode(writer);
            PublicKey.Encode(writer);
            writer.WrapInTag(Tag);
            output.Append(writer.ToArray());
        }

        protected internal override int DecodeBody(byte[] data, int offset)
        {
            offset = Algorithm.Decode(data, offset);
            if (!Algorithm.Complete) return offset;
            offset = PublicKey.Decode(data, offset);
            if (!PublicKey.Complete) return offset;
            byte[] keyBits = PublicKey.RawValue;
            // The first byte of a BIT STRING value is its unused-bit count. Anything other than
            // zero fails with error 225.
            if (keyBits[0] != 0)
            {
                throw new Asn1Exception(225, "Unrecognized public key format.");
            }
            // For example, a 271-byte RawValue whose first byte is 0 yields a 270-byte keyBytes.
            byte[] keyBytes = new byte[keyBits.Length - 1];
            Asn1Arrays.Copy(keyBits, 1, keyBytes, 0, keyBytes.Length);
            if (Algorithm.ObjectId.Value.Equals("1.2.840.113549.1.1.1"))
            {
                KeyContent = new RsaPublicKey();
                // The key is decoded from index 0 of its own array, independent of the outer data,
                // and the returned offset is not used.
                KeyContent.Decode(keyBytes, 0);
            }
            else if (Algorithm.ObjectId.Value.Equals("1.2.840.10040.4.1"))
            {
                KeyContent = new RawIntegerElement();
                KeyContent.Decode(keyBytes, 0);
            }
            else if (Algorithm.ObjectId.Value.Equals("1.2.840.10045.2.1"))
            {
                // For this identifier, and for the two below, the bytes are kept in a
                // BitStringElement without further decoding.
                KeyContent = new BitStringElement(keyBytes);
            }
            else if (Algorithm.ObjectId.Value.Equals("1.3.101.112")
                || Algorithm.ObjectId.Value.Equals("1.3.101.113"))
            {
                KeyContent = new BitStringElement(keyBytes);
            }
            else
            {
                // Any other identifier fails with error 225, with the identifier in the message.
                throw new Asn1Exception(225, "Unrecognized public key format (algorithm: " + Algorithm.ObjectId.Value + ").");
            }
            offset = CompleteDecode(data, offset);
            return offset;
        }
    }

    /// <summary>
    /// A SEQUENCE with an optional [0] Identifier, seven required fields in fixed order and three
    /// optional fields tagged [1] to [3].
    /// </summary>
    internal sealed class SignerInfoSet : Asn1Element
    {
        internal ContextTaggedNode Identifier;
        internal ParameterNode Sid;
        internal Asn1ObjectId DigestAlgorithm;
        internal Asn1AlgorithmId SignedAttributes;
        internal IssuerSerial DigestEncryption;
        internal Asn1AlgorithmId UnsignedAttributes;
        internal SubjectPublicKeyInfo SignatureValue;
        internal Asn1TaggedBool FirstOptional;
        internal Asn1TaggedBool SecondOptional;
        internal Asn1TaggedBool ThirdOptional;
        private bool firstChecked = false;
        private bool secondChecked = false;
        private bool thirdChecked = false;
        /// <summary>
        /// Set once the [0] tag is seen, so a resumed call keeps decoding Identifier even if the
        /// byte at offset is no longer its tag.
        /// </summary>
        private bool identifierStarted = false;
        public SignerInfoSet() : base()
        {
            Tag = 48;
            Identifier = new ContextTaggedNode(160);
            Sid = new ParameterNode();
            DigestAlgorithm = new Asn1ObjectId();
            SignedAttributes = new Asn1AlgorithmId();
            DigestEncryption = new IssuerSerial();
            UnsignedAttributes = new Asn1AlgorithmId();
            SignatureValue = new SubjectPublicKeyInfo();
            FirstOptional = new Asn1TaggedBool();
            SecondOptional = new Asn1TaggedBool();
            ThirdOptional = new Asn1TaggedBool();
            // Giving Inner an Asn1Version means ContextTaggedNode.Decode uses it instead of
            // creating a generic element.
            Identifier.Inner = new Asn1Version();
            FirstOptional.SetTag(161);
            SecondOptional.SetTag(162);
            ThirdOptional.SetTag(163);
            FirstOptional.SetPresent(false);
            SecondOptional.SetPresent(false);
            ThirdOptional.SetPresent(false);
        }
        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            // Identifier is written only when it has been assigned.
            if (Identifier.Assigned)
            {
                Identifier.Encode(writer);
            }
            Sid.Encode(writer);
            DigestAlgorithm.Encode(writer);
            SignedAttributes.Encode(writer);
            DigestEncryption.Encode(writer);
            UnsignedAttributes.Encode(writer);
            SignatureValue.Encode(writer);
            // The sequence tag is applied after the optional [1] to [3] fields are written, so
            // those fields are placed inside the sequence.
            if (FirstOptional.IsPresent())
            {
                FirstOptional.SetTag(161);
                FirstOptional.Encode(writer);
            }
            if (SecondOptional.IsPresent())
            {
                SecondOptional.SetTag(162);
                SecondOptional.Encode(writer);
            }
            if (ThirdOptional.IsPresent())
            {
                ThirdOptional.SetTag(163);
                ThirdOptional.Encode(writer);
            }
            writer.WrapInTag(Tag);
            output.Append(writer.ToArray());
        }

        protected internal override int DecodeBody(byte[] data, int offset)
        {
            // With no bytes left there is nothing to peek, so nothing is decided yet.
            if (offset >= data.Length) return offset;
            if (identifierStarted || PeekTag(data, offset) == 160)
            {
                identifierStarted = true;
                offset = Identifier.Decode(data, offset);
                if (!Identifier.Complete) return offset;
            }
            else if (!Identifier.Complete)
            {
                // If the first byte is not 160 and no identifier decode has started, Identifier is
                // marked absent.
                Identifier.SetPresent(false);
            }
            offset = Sid.Decode(data, offset);
            if (!Sid.Complete) return offset;
            offset = DigestAlgorithm.Decode(data, offset);
            if (!DigestAlgorithm.Complete) return offset;
            offset = SignedAttributes.Decode(data, offset);
            if (!SignedAttributes.Complete) return offset;
            offset = DigestEncryption.Decode(data, offset);
            if (!DigestEncryption.Complete) return offset;
            offset = UnsignedAttributes.Decode(data, offset);
            if (!UnsignedAttributes.Complete) return offset;
            offset = SignatureValue.Decode(data, offset);
            if (!SignatureValue.Complete) return offset;
            if (!firstChecked)
            {
                // Each optional check needs one byte at offset. If the data ends there, the method
                // returns without completing, and the check runs on the next call.
                if (offset >= data.Length) return offset;
                CheckFirstOptional(data, offset);
            }
            if (FirstOptional.IsPresent())
            {
                offset = FirstOptional.Decode(data, offset);
            }
            if (!secondChecked)
            {
                if (offset >= data.Length) return offset;
                CheckSecondOptional(data, offset);
            }
            if (SecondOptional.IsPresent())
            {
                offset = SecondOptional.Decode(data, offset);
            }
            if (!thirdChecked)
            {
                if (offset >= data.Length) return offset;
                CheckThirdOptional(data, offset);
            }
            if (ThirdOptional.IsPresent())
            {
                offset = ThirdOptional.Decode(data, offset);
            }
            offset = CompleteDecode(data, offset);
            return offset;
        }

        /// <summary>
        /// This only ever marks the field present, so an absent field relies on the false set in
        /// the constructor.
        /// </summary>
        private void CheckFirstOptional(byte[] data, int offset)
        {
            if (PeekTag(data, offset) == 161)
            {
                FirstOptional.SetPresent(true);
            }
            firstChecked = true;
        }

        private void CheckSecondOptional(byte[] data, int offset)
        {
            if (PeekTag(data, offset) == 162)
            {
                SecondOptional.SetPresent(true);
            }
            secondChecked = true;
        }

        private void CheckThirdOptional(byte[] data, int offset)
        {
            if (PeekTag(data, offset) == 163)
            {
                ThirdOptional.SetPresent(true);
            }
            thirdChecked = true;
        }
    }

    /// <summary>
    /// A SEQUENCE of Body, DigestAlgorithm and Signature.
    /// </summary>
    internal sealed class SignerInfo2 : Asn1Element
    {
        internal SignerInfoSet Body;
        internal Asn1ObjectId DigestAlgorithm;
        internal BitStringElement Signature;
        /// <summary>
        /// When this is non-null, Encode emits these bytes as they are instead of encoding the
        /// fields.
        /// </summary>
        internal byte[] cachedEncoding = null;
        public SignerInfo2() : base()
        {
            Tag = 48;
            Body = new SignerInfoSet();
            DigestAlgorithm = new Asn1ObjectId();
            Signature = new BitStringElement();
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer;
            if (cachedEncoding != null)
            {
                output.AppendRaw(cachedEncoding);
            }
            else
            {
                writer = new Asn1Writer();
                Body.Encode(writer);
                this.DigestAlgorithm.Encode(writer);
                Signature.Encode(writer);
                writer.WrapInTag(Tag);
                output.Append(writer.ToArray());
            }
        }
        protected internal override int DecodeBody(byte[] data, int offset)
        {
            offset = Body.Decode(data, offset);
            if (!Body.Complete) return offset;
            offset = this.DigestAlgorithm.Decode(data, offset);
            if (!this.DigestAlgorithm.Complete) return offset;
            offset = Signature.Decode(data, offset);
            if (!Signature.Complete) return offset;
            offset = CompleteDecode(data, offset);
            return offset;
        }
    }

    /// <summary>
    /// An Asn1ObjectId subclass that adds nothing of its own.
    /// </summary>
    internal sealed class NullParamAlgorithm : Asn1ObjectId
    {
        public NullParamAlgorithm() : base()
        {
        }
    }

    /// <summary>
    /// Fixes its own identifier and uses a nested DigestAlgorithmId, with its own parameter marked
    /// absent, as the parameter element.
    /// </summary>
    internal sealed class MaskGenAlgorithm : Asn1ObjectId
    {
        internal DigestAlgorithmId Parameters = new DigestAlgorithmId();
        public MaskGenAlgorithm() : base()
        {
            ObjectId.Value = "1.2.840.113549.1.1.8";
            // ParameterElement and Parameters are the same object, so a value set through
            // Parameters, as ContentEncryptionParameters does, appears in the encoding.
            ParameterElement = this.Parameters;
            this.Parameters.ParameterElement.SetPresent(false);
            this.Parameters.ObjectId.Value = "1.3.14.3.2.26";
        }
    }


    /// <summary>
    /// A SEQUENCE of four fields, each wrapped in an explicit tag from [0] to [3]. The defaults are
    /// the identifier set below, Salt 20 and TrailerField 1.
    /// </summary>
    internal sealed class ContentEncryptionParameters : Asn1Element
    {
        internal DigestAlgorithmId KeyAlgorithm;
        internal MaskGenAlgorithm KeyParameters;
        internal IntegerElement Salt;
        internal IntegerElement TrailerField;
        public ContentEncryptionParameters() : base()
        {
            KeyAlgorithm = new DigestAlgorithmId();
            KeyParameters = new MaskGenAlgorithm();
            Salt = new IntegerElement();
            TrailerField = new IntegerElement();
            KeyAlgorithm.ObjectId.Value = "1.3.14.3.2.26";
            KeyAlgorithm.ParameterElement.SetPresent(false);
            Salt.Value = 20;
            TrailerField.Value = 1;
            Tag = 48;
        }
        public ContentEncryptionParameters(string keyAlgorithmOid, string parametersOid, int saltLength) : base()
        {
            KeyAlgorithm = new DigestAlgorithmId();
            KeyParameters = new MaskGenAlgorithm();
            Salt = new IntegerElement();
            TrailerField = new IntegerElement();
            KeyAlgorithm.ObjectId.Value = "1.3.14.3.2.26";
            KeyAlgorithm.ParameterElement.SetPresent(false);
            Salt.Value = 20;
            TrailerField.Value = 1;
            Tag = 48;
            KeyAlgorithm.ObjectId.Value = keyAlgorithmOid;
            this.KeyParameters.Parameters.ObjectId.Value = parametersOid;
            // A negative saltLength is derived from the digest size of the key algorithm. For
            // example, a 256-bit digest gives 256 / 8 = 32.
            if (saltLength < 0)
            {
                saltLength = SecureRandom.GetDigestBits(AlgorithmNames.FromOid(keyAlgorithmOid)) / 8;
            }
            Salt.Value = saltLength;
        }

        /// <summary>
        /// Each tag from 160 to 163 is optional, and a field that is absent keeps its constructor
        /// default. Complete is set directly, so this element does not wait for partial data.
        /// </summary>
        protected internal override int DecodeBody(byte[] data, int offset)
        {
            Asn1Element tagged;
            if (PeekTag(data, offset) == 160)
            {
                tagged = new Asn1Element();
                tagged.SetTag(160);
                offset = tagged.Decode(data, offset);
                // The tagged wrapper's RawValue holds the inner element, which DecodeFrom parses
                // into the field.
                KeyAlgorithm.DecodeFrom(tagged.RawValue);
            }
            if (PeekTag(data, offset) == 161)
            {
                tagged = new Asn1Element();
                tagged.SetTag(161);
                offset = tagged.Decode(data, offset);
                this.KeyParameters.DecodeFrom(tagged.RawValue);
            }
            if (PeekTag(data, offset) == 162)
            {
                tagged = new Asn1Element();
                tagged.SetTag(162);
                offset = tagged.Decode(data, offset);
                Salt.DecodeFrom(tagged.RawValue);
            }
            if (PeekTag(data, offset) == 163)
            {
                tagged = new Asn1Element();
                tagged.SetTag(163);
                offset = tagged.Decode(data, offset);
                TrailerField.DecodeFrom(tagged.RawValue);
            }
            Complete = true;
            return offset;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            // [0] is written only when the key algorithm differs from the default identifier. [1]
            // below follows the same rule, based on the identifier nested in KeyParameters.
            if (KeyAlgorithm != null
                && !KeyAlgorithm.ObjectId.Value.Equals("1.3.14.3.2.26"))
            {
                Asn1Writer inner = new Asn1Writer();
                KeyAlgorithm.Encode(inner);
                inner.WrapInTag(160);
                writer.Append(inner.ToArray());
            }
            if (KeyParameters != null && KeyParameters.Parameters != null
                && !KeyParameters.Parameters.ObjectId.Value.Equals("1.3.14.3.2.26"))
            {
                Asn1Writer inner = new Asn1Writer();
                KeyParameters.Encode(inner);
                inner.WrapInTag(161);
                writer.Append(inner.ToArray());
            }
            // Salt and TrailerField are always written, even when they hold default values.
            Asn1Writer field = new Asn1Writer();
            Salt.Encode(field);
            field.WrapInTag(162);
            writer.Append(field.ToArray());
            field = new Asn1Writer();
            TrailerField.Encode(field);
            field.WrapInTag(163);
            writer.Append(field.ToArray());
            writer.WrapInTag(Tag);
            output.Append(writer.ToArray());
        }
    }

    /// <summary>
    /// A SEQUENCE of Header, Signer and Extension, all three required when decoding.
    /// </summary>
    internal sealed class SignedAttributeSet : Asn1Element
    {
        internal Asn1Version Header;
        internal SignerInfo2 Signer;
        internal Asn1TaggedBool Extension;
        public SignedAttributeSet() : base()
        {
            Tag = 48;
            Header = new Asn1Version();
            Signer = new SignerInfo2();
            Extension = new Asn1TaggedBool();
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            Header.Encode(writer);
            Signer.Encode(writer);
            this.Extension.Encode(writer);
            writer.WrapInTag(Tag);
            output.Append(writer.ToArray());
        }

        protected internal override int DecodeBody(byte[] data, int offset)
        {
            offset = Header.Decode(data, offset);
            if (!Header.Complete) return offset;
            offset = Signer.Decode(data, offset);
            if (!Signer.Complete) return offset;
            offset = this.Extension.Decode(data, offset);
            if (!this.Extension.Complete) return offset;
            offset = CompleteDecode(data, offset);
            return offset;
        }
    }

    /// <summary>
    /// A SEQUENCE of Prefix, Marker and Tail, decoded in that order.
    /// </summary>
    internal sealed class IssuerAndKeyInfo : Asn1Element
    {
        internal SignedAttributeSet Prefix;
        internal NullParamAlgorithm Marker;
        internal BitStringElement Tail;
        public IssuerAndKeyInfo() : base()
        {
            Tag = 48;
            Prefix = new SignedAttributeSet();
            Marker = new NullParamAlgorithm();
            Tail = new BitStringElement();
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            Prefix.Encode(writer);
            this.Marker.Encode(writer);
            Tail.Encode(writer);
            writer.WrapInTag(Tag);
            output.Append(writer.ToArray());
        }

        protected internal override int DecodeBody(byte[] data, int offset)
        {
            offset = Prefix.Decode(data, offset);
            if (!Prefix.Complete) return offset;
            offset = this.Marker.Decode(data, offset);
            if (!this.Marker.Complete) return offset;
            offset = Tail.Decode(data, offset);
            if (!Tail.Complete) return offset;
            offset = CompleteDecode(data, offset);
            return offset;
        }
    }

    /// <summary>
    /// A choice between a SignerInfo2, chosen for tag 48, and an IssuerAndKeyInfo, chosen for tag
    /// 160, resolved from the first tag. The input bytes it consumes are also collected in buffer.
    /// </summary>
    internal sealed class CertificateChoice : UnspecifiedElement
    {
        internal SignerInfo2 Signer = null;
        internal IssuerAndKeyInfo Tagged = null;
        internal ByteCollector buffer;
        private bool choiceResolved = false;
        public CertificateChoice() : base()
        {
            buffer = new ByteCollector(0);
        }
        public override void Encode(Asn1Writer output)
        {
            if (Signer == null
                && Tagged == null)
            {
                throw new Asn1Exception(226, "None of the choices were specified in ExtendedCertificateOrCertificate.");
            }
            if (Signer != null)
            {
                Signer.Encode(output);
            }
            else if (Tagged != null)
            {
                Tagged.Encode(output);
            }
        }

        public override int Decode(byte[] data, int offset)
        {
            if (Complete) return offset;
            int start = offset;
            if (Signer != null && Signer.Complete) Signer = null;
            if (Tagged != null && Tagged.Complete) Tagged = null;
            // The choice is made once. After that, resumed calls continue the chosen alternative
            // without peeking again.
            if (!this.choiceResolved)
            {
                if (offset >= data.Length)
                {
                    buffer.AppendRange(data, start, offset);
                    return offset;
                }
                if (PeekTag(data, offset) == 160)
                {
                    Tagged = new IssuerAndKeyInfo();
                    this.choiceResolved = true;
                }
                else if (PeekTag(data, offset) == 48)
                {
                    Signer = new SignerInfo2();
                    this.choiceResolved = true;
                }
                else
                {
                    // Any other first tag fails with error 222.
                    throw new Asn1Exception(222, "Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
                }
            }
            if (Tagged != null)
            {
                offset = Tagged.Decode(data, offset);
                // Header length, length and completion are copied from the chosen alternative, so
                // this element reports that alternative's size and state.
                HeaderLength = Tagged.HeaderLength;
                this.Length = Tagged.Length;
                Complete = Tagged.Complete;
            }
            else if (Signer != null)
            {
                offset = Signer.Decode(data, offset);
                HeaderLength = Signer.HeaderLength;
                this.Length = Signer.Length;
                Complete = Signer.Complete;
            }
            // The span consumed by this call is added to buffer, so after all resumed calls buffer
            // holds the input that made up this element.
            buffer.AppendRange(data, start, offset);
            return offset;
        }
        /// <summary>
        /// Returns the collected input bytes once decoding is complete and something was collected.
        /// Otherwise it falls back to base.GetBytes().
        /// </summary>
        public byte[] GetEncoded()
        {
            if (Complete && buffer.Count() != 0)
            {
                return buffer.ToArray();
            }
            else
            {
                return base.GetBytes();
            }
        }
    }

    /// <summary>
    /// A SET whose children are CertificateChoice elements, each of which encodes whichever
    /// alternative it holds.
    /// </summary>
    internal sealed class CertificateSet : ConstructedElement
    {
        public CertificateSet(): base()
        {
            this.Tag = 49;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            for (int index = 0; index < this.children.Count; index++) {
				if (!(this.children[index] is Asn1Element)) throw new Asn1Exception(222, "Type validation error in ExtendedCertificatesAndCertificates.");
				((CertificateChoice)this.children[index]).Encode(writer);
			}
			writer.WrapInTag(this.Tag);
			output.Append(writer.ToArray());
		}

		protected internal override Asn1Element CreateChild()
		{
			Asn1Element child = new CertificateChoice();
			return child;
		}
	}

	/// <summary>
	/// An Asn1ObjectId subclass with no additions, used as the element type of DigestAlgorithmSet.
	/// </summary>
	internal sealed class DigestAlgorithmId : Asn1ObjectId
	{
		public DigestAlgorithmId(): base()
		{
		}
	}

	/// <summary>
	/// A SET of DigestAlgorithmId children. Encode rejects any other child type with error 222
	/// before anything reaches output.
	/// </summary>
	internal sealed class DigestAlgorithmSet : ConstructedElement
    {
        public DigestAlgorithmSet() : base()
        {
            this.Tag = 49;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            for (int index = 0; index < this.children.Count; index++) {
				if (!(this.children[index] is DigestAlgorithmId)) throw new Asn1Exception(222, "Type validation error in DigestAlgorithmIdentifiers.");
				((DigestAlgorithmId)this.children[index]).Encode(writer);
			}
			writer.WrapInTag(this.Tag);
			output.Append(writer.ToArray());
		}

		protected internal override Asn1Element CreateChild()
		{
			Asn1Element child = new DigestAlgorithmId();
			return child;
		}
	}

	/// <summary>
	/// An OctetStringElement subclass with no changes of its own.
	/// </summary>
	internal sealed class NullPrimitive : OctetStringElement
	{
		public NullPrimitive(): base()
		{
		}
	}

}
