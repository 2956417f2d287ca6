/*
 * Reads a content-type identifier, then an optional 0xA0-tagged content whose decoder is chosen
 * from that identifier, and passes the shared sink to the handlers that take one. Decoding can
 * resume across calls: ContentType and Content skip work once their O is set, and the chosen
 * ContentHandler is kept. Encode writes the identifier, and the tagged content only when
 * Content.j() is true.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// A class representing the ASN.1 ContentInfo type
	/// </summary>
	internal sealed class ContentInfo2 : Asn1Object
	{
		private IByteSink sink;
		internal ObjectIdentifier ContentType = new ObjectIdentifier();
		internal TaggedObject Content = new TaggedObject(0xA0);
		/// <summary>
		/// This stays null until the first call that reaches the content, and is then reused by
		/// later calls.
		/// </summary>
		internal Asn1Object ContentHandler = null;

		public ContentInfo2()
		{
			fqj = 0x30;
		}

		public ContentInfo2(IByteSink sink)
		{
			this.sink = sink;
			fqj = 0x30;
		}

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			ContentType.Encode(builder);
			if(Content.j())
			{
				Content.Encode(builder);
			}
			builder.VOS(fqj);
			writer.VOm(builder.VdK());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			int end;
			if(!ContentType.O)
			{
				offset = ContentType.Decode(data, offset);
				if(!ContentType.O)
				{
					return offset;
				}
			}

			end = ContentType.J + ContentType.s;

			// When fewer than two bytes follow under h, the offset is returned to wait for more
			// data. Two zero bytes with no handler yet mark Content with t(false).
			if(h)
			{
				if(offset + 1 >= data.Length)
				{
					return offset;
				}

				if(ContentHandler == null && t(data, offset) == 0 && t(data, offset + 1) == 0)
				{
					Content.t(false);
				}
			}
			else
			{
				// Without h, the sum of ContentType.J and ContentType.s reaching s also marks
				// Content with t(false), so no content is read.
				if(end >= s)
				{
					Content.t(false);
				}
			}

			if(Content.j())
			{
				// Nine identifiers are recognised, and any other one throws error 224. Six
				// handlers get this.sink; EncryptedDataContent, TimestampContent and
				// ExtensionContent get none.
				if(ContentHandler == null)
				{
					if(ContentType.u.Equals("1.2.840.113549.1.7.3"))
					{
						ContentHandler = new EnvelopedData2(this.sink);
					}
					else
					{
						if(ContentType.u.Equals("1.2.840.113549.1.7.2"))
						{
							ContentHandler = new SignedDataContent(this.sink);
						}
						else
						{
							if(ContentType.u.Equals("1.2.840.113549.1.7.1"))
							{
								ContentHandler = new ConstructedOctetString(this.sink);
							}
							else
							{
								if(ContentType.u.Equals("1.2.840.113549.1.9.16.1.9"))
								{
									ContentHandler = new DigestedDataContent(this.sink);
								}
								else
								{
									if(ContentType.u.Equals("1.2.840.113549.1.9.16.0.11"))
									{
										ContentHandler = new CompressedDataStream(this.sink);
									}
									else
									{
										if(ContentType.u.Equals("1.2.840.113549.1.7.6"))
										{
											ContentHandler = new EncryptedDataContent();
										}
										else
										{
											if(ContentType.u.Equals("1.2.840.113549.1.9.16.1.4"))
											{
												ContentHandler = new TimestampContent();
											}
											else
											{
												if(ContentType.u.Equals("1.3.6.1.5.5.7.12.3"))
												{
													ContentHandler = new ExtensionContent();
												}
												else
												{
													if(ContentType.u.Equals("1.2.840.113549.1.9.16.1.23"))
													{
														ContentHandler = new TaggedEnvelopedData(this.sink);
													}
													else
													{
														throw new As4Exception(224,
															"Unrecognized Content-Type object identifier " + ContentType.u);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}

				if(!Content.O)
				{
					// DecodeWith installs ContentHandler only if Content has no inner object yet.
					// A partial result returns the offset, and the next call continues inside the
					// same handler.
					offset = Content.DecodeWith(data, offset, ContentHandler);
					if(!Content.O)
					{
						return offset;
					}
				}
			}

			// Y is reached only when Content is absent or its O is set.
			if((Content.j() && !Content.O))
			{
				return offset;
			}

			offset = this.Y(data, offset);

			return offset;
		}
	}
}
