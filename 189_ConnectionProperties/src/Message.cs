/*
 * Holds one message in both directions. Outgoing, the section objects are encoded once by
 * BuildEncoded, cached in encoded, and handed out in pieces by Read, which advances readOffset.
 * Incoming, raw sections are gathered with AddSection and DecodeSections splits their joined bytes
 * into header, annotations, properties, application properties, body and footer by descriptor. The
 * direction flag gates edits, and Reset, which the constructor runs, returns every field to its
 * empty state.
 */
namespace ConnectionProperties
{
	internal sealed class Message : CertificateItemBase
	{
		/// <summary>
		/// Built on the first call to GetEncodedBytes and kept until Reset, so edits after that
		/// point do not change what Read returns.
		/// </summary>
		private byte[] encoded = null;
		private int readOffset = 0;
		private Transport transport = null;
		private StreamCursor session;
		private Link link;
		private int readLimit = 0;
		private NodeList sections = new NodeList();
		private string label;
		private Header header = null;
		private DescribedValue deliveryAnnotations = null;
		private DescribedValue messageAnnotations = null;
		private Properties properties = null;
		private ApplicationProperties applicationProperties = null;
		private DescribedValue body = null;
		private DescribedValue footer = null;
		private bool locked = false;
		private long deliveryTag = 0L;
		private int bodyTypeCode = 0;
		private bool editable = true;
		/// <summary>
		/// 0 allows edits; 1 and 2 make EnsureEditable throw for outgoing and incoming messages
		/// respectively.
		/// </summary>
		private int direction = 0;
		public Message()
		{
			this.Reset();
		}
		public string ContentEncoding()
		{
			string result = (this.properties == null) ? "" : this.properties.ContentEncoding();
			return result;
		}
		public string ContentType()
		{
			string result = (this.properties == null) ? "" : this.properties.ContentType();
			return result;
		}
		/// <summary>
		/// Passes HasOpenTransport as the JSON flag that Properties.MessageId uses for non-string
		/// ids.
		/// </summary>
		public string MessageId()
		{
			string result = (this.properties == null) ? "" : this.properties.MessageId(this.HasOpenTransport());
			return result;
		}
		public bool IsEditable()
		{
			bool flag = this.editable;
			return flag;
		}
		/// <summary>
		/// Creates the properties section on first use; direction is checked before anything
		/// changes, while the editable flag is not consulted.
		/// </summary>
		public void SetMessageId(string body)
		{
			this.EnsureEditable();
			bool flag = this.properties == null;
			if (flag)
			{
				this.properties = new Properties();
			}
			this.properties.SetMessageId(body);
		}
		public void SetEditable(bool allowResizing)
		{
			this.editable = allowResizing;
		}
		public void SetDirection(int direction)
		{
			this.direction = direction;
		}
		public int BodyTypeCode()
		{
			int code = this.bodyTypeCode;
			return code;
		}
		public StreamCursor Session()
		{
			StreamCursor j = this.session;
			return j;
		}
		public Link Link()
		{
			Link pe = this.link;
			return pe;
		}
		public void SetTransport(Transport messageConversion)
		{
			this.transport = messageConversion;
		}
		public void SetSession(StreamCursor session)
		{
			this.session = session;
		}
		public void SetLink(Link link)
		{
			this.link = link;
		}
		public void SetReadLimit(int contCode)
		{
			this.readLimit = contCode;
		}
		public Section GetSection(int i)
		{
			Section result = (Section)this.sections[i];
			return result;
		}
		public void AddSection(Section e)
		{
			this.sections.Add(e);
		}
		public int SectionCount()
		{
			int count = this.sections.Count;
			return count;
		}
		public void SetLocked(bool ready)
		{
			this.locked = ready;
		}
		public bool IsLocked()
		{
			bool isLocked = this.locked;
			return isLocked;
		}
		public long DeliveryTag()
		{
			long tag = this.deliveryTag;
			return tag;
		}
		public void SetDeliveryTag(long b)
		{
			this.deliveryTag = b;
		}
		/// <summary>
		/// A message with no transport counts as open; otherwise the transport's own IsOpen
		/// decides.
		/// </summary>
		public bool HasOpenTransport()
		{
			bool flag = this.transport == null || this.transport.IsOpen();
			return flag;
		}
		/// <summary>
		/// Header, properties and application properties are rebuilt through CopyFrom and the body
		/// is cloned, while transport, session, link and the sections list are assigned directly.
		/// Annotations, footer, encoded bytes, read offset and direction are not copied.
		/// </summary>
		public void CopyFrom(Message Source)
		{
			this.label = Source.label;
			bool flag = Source.header != null;
			if (flag)
			{
				this.header = new Header();
				this.header.CopyFrom(Source.header);
			}
			flag = (Source.properties != null);
			if (flag)
			{
				this.properties = new Properties();
				this.properties.CopyFrom(Source.properties);
			}
			flag = (Source.applicationProperties != null);
			if (flag)
			{
				this.applicationProperties = new ApplicationProperties();
				this.applicationProperties.CopyFrom(Source.applicationProperties);
			}
			flag = (Source.body != null);
			if (flag)
			{
				this.body = Source.body.Clone();
			}
			this.editable = Source.editable;
			this.transport = Source.transport;
			this.session = Source.session;
			this.link = Source.link;
			this.readLimit = Source.readLimit;
			this.sections = Source.sections;
			this.locked = Source.locked;
			this.deliveryTag = Source.deliveryTag;
			this.bodyTypeCode = Source.bodyTypeCode;
			this.editable = Source.editable;
		}
		public void Reset()
		{
			this.header = null;
			this.deliveryAnnotations = null;
			this.messageAnnotations = null;
			this.properties = null;
			this.applicationProperties = null;
			this.body = null;
			this.footer = null;
			this.label = "";
			this.encoded = null;
			this.readOffset = 0;
			this.session = null;
			this.link = null;
			this.readLimit = 0;
			this.sections = new NodeList();
			this.locked = false;
			this.deliveryTag = 0L;
			this.bodyTypeCode = 0;
			this.editable = true;
			this.direction = 0;
			this.transport = null;
		}
		/// <summary>
		/// Writes header, properties, application properties and body in that order, skipping any
		/// that are null; annotations and footer are not written.
		/// </summary>
		private byte[] BuildEncoded()
		{
			ByteBuffer buffer = new ByteBuffer();
			bool flag = this.header != null;
			if (flag)
			{
				buffer.Append(this.header.Encode());
			}
			flag = (this.properties != null);
			if (flag)
			{
				// Content type and encoding survive only when the body type code is 16 (body
				// format 160 or 176); otherwise they are cleared on the properties object itself,
				// not just in the output.
				flag = (this.bodyTypeCode != 16);
				if (flag)
				{
					this.properties.SetContentType(null);
					this.properties.SetContentEncoding(null);
				}
				buffer.Append(this.properties.Encode());
			}
			flag = (this.applicationProperties != null);
			if (flag)
			{
				buffer.Append(this.applicationProperties.Encode());
			}
			flag = (this.body != null);
			if (flag)
			{
				buffer.Append(this.body.Encode());
			}
			return buffer.ToArray();
		}
		public int ReadOffset()
		{
			int offset = this.readOffset;
			return offset;
		}
		/// <summary>
		/// Lazily builds and caches the bytes; EncodedLength, RemainingBytes and Read all go
		/// through here.
		/// </summary>
		public byte[] GetEncodedBytes()
		{
			bool flag = this.encoded == null;
			if (flag)
			{
				this.encoded = this.BuildEncoded();
			}
			return this.encoded;
		}
		public long EncodedLength()
		{
			long num = (long)this.GetEncodedBytes().Length;
			return num;
		}
		public long RemainingBytes()
		{
			long result = this.EncodedLength() - (long)this.readOffset;
			return result;
		}
		/// <summary>
		/// Copies up to len bytes from readOffset into the start of targetarray and returns the
		/// count, or -1 once everything has been read. e.g. 10 encoded bytes, offset 6, len 8:
		/// copies 4, offset becomes 10, and the next call returns -1.
		/// </summary>
		public int Read(byte[] targetarray, int len)
		{
			bool flag = this.RemainingBytes() <= 0L;
			int result;
			if (flag)
			{
				result = -1;
			}
			else
			{
				// RemainingBytes has already forced the encoding, so encoded is non-null here.
				int num = (int)((this.RemainingBytes() > (long)len) ? ((long)len) : this.RemainingBytes());
				ArrayUtil.Copy(this.encoded, this.readOffset, targetarray, 0, num);
				this.readOffset += num;
				result = num;
			}
			return result;
		}
		/// <summary>
		/// Concatenates the raw bytes of every added section, then decodes described values one
		/// after another until the buffer is empty, storing each by descriptor; a later section
		/// with the same descriptor replaces an earlier one.
		/// </summary>
		public void DecodeSections()
		{
			ByteBuffer buffer = new ByteBuffer();
			int i = 0;
			while (i < this.SectionCount())
			{
				buffer.Append(this.GetSection(i).GetBytes());
				i++;
			}
			// Decoding starts only after every section has been appended.
			buffer.Rewind();
			while (buffer.Remaining() > 0)
			{
				DescribedValue section = new DescribedValue();
				section.Decode(buffer);
				long num = section.Descriptor().AsULong();
				bool flag = num == 112L;
				if (flag)
				{
					this.header = new Header();
					this.header.CopyFrom(section);
				}
				else
				{
					bool flag2 = num == 113L;
					if (flag2)
					{
						this.deliveryAnnotations = section;
					}
					else
					{
						bool flag3 = num == 114L;
						if (flag3)
						{
							this.messageAnnotations = section;
						}
						else
						{
							bool flag4 = num == 115L;
							if (flag4)
							{
								this.properties = new Properties();
								this.properties.CopyFrom(section);
							}
							else
							{
								bool flag5 = num == 116L;
								if (flag5)
								{
									this.applicationProperties = new ApplicationProperties();
									this.applicationProperties.CopyFrom(section);
								}
								else
								{
									// Descriptors 117, 118 and 119 are all treated as the body,
									// and the body's format code is classified at the same time.
									bool flag6 = num == 119L || num == 117L || num == 118L;
									if (flag6)
									{
										this.body = section;
										this.bodyTypeCode = this.ClassifyBodyType(section);
									}
									else
									{
										bool flag7 = num == 120L;
										if (!flag7)
										{
											// Any descriptor outside 112 to 120 stops decoding
											// with error 601.
											throw new EdiException(601, "Malformed data.");
										}
										this.footer = section;
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns a flat array alternating keys and text values, sized to the field count, so
		/// fields key, value, key, value become four strings; with no application properties it
		/// returns an empty array.
		/// </summary>
		public string[] GetApplicationPropertiesAsStrings()
		{
			bool flag = this.applicationProperties == null;
			string[] result;
			if (flag)
			{
				result = new string[0];
			}
			else
			{
				string[] array = new string[this.applicationProperties.FieldCount()];
				int i = 0;
				// Steps by two, treating even indices as keys read with AsString and odd ones as
				// their values.
				while (i < this.applicationProperties.FieldCount())
				{
					array[i] = this.applicationProperties.GetField(i).AsString();
					DescribedValue value = this.applicationProperties.GetField(i + 1);
					flag = value.IsNull();
					if (flag)
					{
						array[i + 1] = "(null)";
					}
					else
					{
						flag = value.IsBool();
						if (flag)
						{
							array[i + 1] = string.Concat(value.AsBool());
						}
						else
						{
							flag = value.IsUByte();
							if (flag)
							{
								array[i + 1] = string.Concat(value.AsUByte());
							}
							else
							{
								flag = value.IsUShort();
								if (flag)
								{
									array[i + 1] = string.Concat(value.AsUShort());
								}
								else
								{
									flag = value.IsUInt();
									if (flag)
									{
										array[i + 1] = string.Concat(value.AsUInt());
									}
									else
									{
										flag = value.IsULong();
										if (flag)
										{
											array[i + 1] = string.Concat(value.AsULong());
										}
										else
										{
											flag = value.IsByte();
											if (flag)
											{
												array[i + 1] = string.Concat(value.AsByte());
											}
											else
											{
												flag = value.IsShort();
												if (flag)
												{
													array[i + 1] = string.Concat(value.AsShort());
												}
												else
												{
													flag = value.IsInt();
													if (flag)
													{
														array[i + 1] = string.Concat(value.AsInt());
													}
													else
													{
														flag = value.IsLong();
														if (flag)
														{
															array[i + 1] = string.Concat(value.AsLong());
														}
														else
														{
															flag = value.IsFloat();
															if (flag)
															{
																array[i + 1] = string.Concat(value.AsFloat());
															}
															else
															{
																// Values of other types fall back to AsString, and
																// if that throws EdiException the error description
																// is stored instead, so one odd value does not abort
																// the whole listing.
																try
																{
																	array[i + 1] = this.applicationProperties.GetField(i + 1).AsString();
																}
																catch (EdiException ex)
																{
																	array[i + 1] = ex.GetDescription();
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
						}
					}
					i += 2;
				}
				result = array;
			}
			return result;
		}
		/// <summary>
		/// Checks only direction, so a message with direction 0 is editable whatever SetEditable
		/// stored.
		/// </summary>
		private void EnsureEditable()
		{
			bool flag = this.direction == 1;
			if (flag)
			{
				throw new EdiException(605, "Outgoing messages cannot be edited.");
			}
			flag = (this.direction == 2);
			if (flag)
			{
				throw new EdiException(605, "Incoming messages cannot be edited.");
			}
		}
		/// <summary>
		/// Groups body format codes into classes 0 to 18, several codes sharing one class, and
		/// returns 19 for any code not listed; e.g. 161 and 177 both give 17, and BuildEncoded
		/// keeps content headers only for class 16.
		/// </summary>
		private int ClassifyBodyType(DescribedValue ee)
		{
			int result;
			switch (ee.FormatCode())
			{
			case 64:
				result = 0;
				return result;
			case 65:
			case 66:
			case 86:
				result = 1;
				return result;
			case 80:
				result = 2;
				return result;
			case 96:
				result = 3;
				return result;
			case 67:
			case 82:
			case 112:
				result = 4;
				return result;
			case 68:
			case 83:
			case 128:
				result = 5;
				return result;
			case 81:
				result = 6;
				return result;
			case 97:
				result = 7;
				return result;
			case 84:
			case 113:
				result = 8;
				return result;
			case 85:
			case 129:
				result = 9;
				return result;
			case 114:
				result = 10;
				return result;
			case 130:
				result = 11;
				return result;
			case 116:
			case 132:
			case 148:
				result = 12;
				return result;
			case 115:
				result = 13;
				return result;
			case 131:
				result = 14;
				return result;
			case 152:
				result = 15;
				return result;
			case 160:
			case 176:
				result = 16;
				return result;
			case 161:
			case 177:
				result = 17;
				return result;
			case 163:
			case 179:
				result = 18;
				return result;
			}
			result = 19;
			return result;
		}
	}
}
