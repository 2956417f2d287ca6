/*
 * Represents one message moving over a link, holding its decoded sections, the encoded bytes to
 * send and delivery bookkeeping. When receiving, frames added with AddSection are joined, and
 * DecodeSections splits them into header, annotations, properties, application properties, body
 * and footer. When sending, GetEncodedBytes builds the encoding of the sections once and caches
 * it, and ReadInto hands it out in chunks while advancing readOffset. SetSaslInitialData refuses
 * to edit once SetDirection has marked the transfer outgoing (1) or incoming (2). ResetTransfer,
 * called by the constructor, clears everything and turns autoSettle on.
 */
namespace Compression
{
	internal sealed class MessageTransfer : AmqpEndpoint
	{
		public string GetSaslResponseContext()
		{
			string result = (this.propertiesSection == null) ? "" : this.propertiesSection.GetResponseContext();
			return result;
		}

		public string GetSaslResponseData()
		{
			string result = (this.propertiesSection == null) ? "" : this.propertiesSection.GetResponseData();
			return result;
		}

		public string GetSaslInitialValue()
		{
			// The value is formatted with the settle state, and IsSettleComplete is true whenever
			// no disposition is set.
			string result = (this.propertiesSection == null) ? "" : this.propertiesSection.GetEncodedValue(this.IsSettleComplete());
			return result;
		}

		public bool IsAutoSettle()
		{
			bool result = this.autoSettle;
			return result;
		}

		public void SetSaslInitialData(string value)
		{
			// Throws 605 before the properties section is created if the transfer is marked
			// outgoing or incoming.
			this.EnsureEditable();
			bool flag = this.propertiesSection == null;
			if (flag)
			{
				// The properties section is created on first write, so the Sasl getters return
				// empty strings until then.
				this.propertiesSection = new SaslResponseSection();
			}
			this.propertiesSection.SetInitialData(value);
		}

		public void SetAutoSettle(bool value)
		{
			this.autoSettle = value;
		}

		public void SetDirection(int value)
		{
			this.direction = value;
		}

		public int GetSectionType()
		{
			int result = this.sectionType;
			return result;
		}

		public MessageTransfer()
		{
			this.ResetTransfer();
		}

		public AmqpSession GetSession()
		{
			AmqpSession result = this.session;
			return result;
		}

		public LinkEndpointState GetLink()
		{
			LinkEndpointState result = this.link;
			return result;
		}

		public void SetDisposition(DeliveryState value)
		{
			this.disposition = value;
		}

		public void SetSession(AmqpSession value)
		{
			this.session = value;
		}

		public void SetLink(LinkEndpointState value)
		{
			this.link = value;
		}

		public void SetPhase(int value)
		{
			this.phase = value;
		}

		public Frame GetSectionAt(int index)
		{
			// Callers must keep index between 0 and GetSectionCount() - 1.
			Frame result = (Frame)this.sections[index];
			return result;
		}

		public void AddSection(Frame value)
		{
			this.sections.Add(value);
		}

		public int GetSectionCount()
		{
			int count = this.sections.Count;
			return count;
		}

		public void SetAborted(bool value)
		{
			this.aborted = value;
		}

		public bool IsAborted()
		{
			bool result = this.aborted;
			return result;
		}

		public long GetDeliveryIdValue()
		{
			long result = this.deliveryId;
			return result;
		}

		public void SetDeliveryId(long value)
		{
			this.deliveryId = value;
		}

		public bool IsSettleComplete()
		{
			// True when no disposition is set, or when disposition.h() returns true.
			bool result = this.disposition == null || this.disposition.h();
			return result;
		}

		/// <summary>
		/// The header, properties and application-properties sections are rebuilt through ns, and
		/// the body goes through ox. Disposition, session, link and the sections collection are
		/// assigned directly from other. encodedBytes, readOffset, both annotations, footer and
		/// direction are not taken from other.
		/// </summary>
		public void CopyFrom(MessageTransfer other)
		{
			this.tag = other.tag;
			bool flag = other.headerSection != null;
			if (flag)
			{
				this.headerSection = new SaslMechanismsSection();
				this.headerSection.ns(other.headerSection);
			}
			flag = (other.propertiesSection != null);
			if (flag)
			{
				this.propertiesSection = new SaslResponseSection();
				this.propertiesSection.ns(other.propertiesSection);
			}
			flag = (other.applicationProperties != null);
			if (flag)
			{
				this.applicationProperties = new SaslBodySection();
				this.applicationProperties.ns(other.applicationProperties);
			}
			flag = (other.bodySection != null);
			if (flag)
			{
				this.bodySection = other.bodySection.ox();
			}
			this.autoSettle = other.autoSettle;
			this.disposition = other.disposition;
			this.session = other.session;
			this.link = other.link;
			this.phase = other.phase;
			this.sections = other.sections;
			this.aborted = other.aborted;
			this.deliveryId = other.deliveryId;
			this.sectionType = other.sectionType;
			this.autoSettle = other.autoSettle;
		}

		public void ResetTransfer()
		{
			// Also clears the cached encoding and the read position, so the next GetEncodedBytes
			// builds from scratch and ReadInto starts at offset 0.
			this.headerSection = null;
			this.deliveryAnnotations = null;
			this.messageAnnotations = null;
			this.propertiesSection = null;
			this.applicationProperties = null;
			this.bodySection = null;
			this.footer = null;
			this.tag = "";
			this.encodedBytes = null;
			this.readOffset = 0;
			this.session = null;
			this.link = null;
			this.phase = 0;
			this.sections = new HeaderCollection();
			this.aborted = false;
			this.deliveryId = 0L;
			this.sectionType = 0;
			this.autoSettle = true;
			this.direction = 0;
			this.disposition = null;
		}

		/// <summary>
		/// Joins header, properties, application properties and body in that order. Annotations and
		/// footer kept by DecodeSections are not written.
		/// </summary>
		private byte[] BuildEncodedBytes()
		{
			ByteBuffer buffer = new ByteBuffer();
			bool flag = this.headerSection != null;
			if (flag)
			{
				buffer.c(this.headerSection.Encode());
			}
			flag = (this.propertiesSection != null);
			if (flag)
			{
				// Unless sectionType is 16, indices 6 and 7 of the properties section are cleared
				// before encoding. This changes the stored section itself, not only the output.
				flag = (this.sectionType != 16);
				if (flag)
				{
					this.propertiesSection.SetResponseData(null);
					this.propertiesSection.SetResponseContextValue(null);
				}
				buffer.c(this.propertiesSection.Encode());
			}
			flag = (this.applicationProperties != null);
			if (flag)
			{
				buffer.c(this.applicationProperties.Encode());
			}
			flag = (this.bodySection != null);
			if (flag)
			{
				buffer.c(this.bodySection.Encode());
			}
			byte[] result = buffer.v();
			return result;
		}

		public int GetReadOffset()
		{
			int offset = this.readOffset;
			return offset;
		}

		public byte[] GetEncodedBytes()
		{
			// The encoding is built on the first call and cached. Later section changes do not
			// show until ResetTransfer clears encodedBytes.
			bool flag = this.encodedBytes == null;
			if (flag)
			{
				this.encodedBytes = this.BuildEncodedBytes();
			}
			byte[] result = this.encodedBytes;
			return result;
		}

		public long GetEncodedLength()
		{
			long result = this.GetEncodedBytes().Length;
			return result;
		}

		public long GetRemainingBytes()
		{
			// Example: 300 encoded bytes with readOffset 256 leaves 44.
			long result = this.GetEncodedLength() - this.readOffset;
			return result;
		}

		/// <summary>
		/// Copies up to count bytes from readOffset into destination starting at 0, advances
		/// readOffset and returns the number copied. Once everything has been read it returns -1.
		/// destination must hold at least count bytes. Example: 300 bytes read with count 256
		/// return 256, then 44, then -1.
		/// </summary>
		public int ReadInto(byte[] destination, int count)
		{
			bool flag = this.GetRemainingBytes() <= 0L;
			int result;
			if (flag)
			{
				result = -1;
			}
			else
			{
				// The smaller of remaining and count is taken in long before the int cast. Because
				// the result is never above count, the cast cannot overflow.
				int num = (int)((this.GetRemainingBytes() > count) ? count : this.GetRemainingBytes());
				// encodedBytes is already built here because GetRemainingBytes went through
				// GetEncodedBytes.
				ArrayCopier.m(this.encodedBytes, this.readOffset, destination, 0, num);
				this.readOffset += num;
				result = num;
			}
			return result;
		}

		/// <summary>
		/// Joins the data of every added section frame into one buffer, then reads values from it
		/// one after another. Each value is sorted by the number that section.f().yu() returns.
		/// </summary>
		public void DecodeSections()
		{
			ByteBuffer buffer = new ByteBuffer();
			for (int i = 0; i < this.GetSectionCount(); i++)
			{
				buffer.c(this.GetSectionAt(i).GetData());
			}
			// Every frame is appended before buffer.G() runs and before the read loop starts.
			buffer.G();
			AmqpValue section;
			while (buffer.h() > 0)
			{
				section = new AmqpValue();
				section.nw(buffer);
				long num = section.f().yu();
				// The numbers 112 to 120 pick the slot. A later section with the same number
				// replaces an earlier one.
				if (num == 112L)
				{
					this.headerSection = new SaslMechanismsSection();
					this.headerSection.ns(section);
				}
				else if (num == 113L)
				{
					this.deliveryAnnotations = section;
				}
				else if (num == 114L)
				{
					this.messageAnnotations = section;
				}
				else if (num == 115L)
				{
					this.propertiesSection = new SaslResponseSection();
					this.propertiesSection.ns(section);
				}
				else if (num == 116L)
				{
					this.applicationProperties = new SaslBodySection();
					this.applicationProperties.ns(section);
				}
				else if (num == 119L || num == 117L || num == 118L)
				{
					this.bodySection = section;
					this.sectionType = this.ClassifyValue(section);
				}
				else
				{
					// A number outside 112–120 throws 601 and stops decoding. Sections already
					// read stay in their fields.
					if (num != 120L)
					{
						throw new PgpException(601, "Malformed data.");
					}
					this.footer = section;
				}
			}
		}

		/// <summary>
		/// Returns the application properties as a flat array whose length is
		/// applicationProperties.P(). The loop steps by 2: even slots hold keys from yG, and odd
		/// slots hold values turned into text. A null value becomes "(null)". Kinds matched by the
		/// chain of checks are converted with string.Concat, and anything else falls back to yG. If
		/// yG throws a PgpException, its o() text is stored instead. The result is empty when there
		/// are no application properties.
		/// </summary>
		public string[] ToStringArray()
		{
			bool flag = this.applicationProperties == null;
			string[] result;
			if (flag)
			{
				result = new string[0];
			}
			else
			{
				string[] array = new string[this.applicationProperties.P()];
				for (int i = 0; i < this.applicationProperties.P(); i += 2)
				{
					array[i] = this.applicationProperties.e(i).yG();
					AmqpValue item = this.applicationProperties.e(i + 1);
					flag = item.T();
					if (flag)
					{
						array[i + 1] = "(null)";
					}
					else
					{
						flag = item.N();
						if (flag)
						{
							array[i + 1] = string.Concat(item.k());
						}
						else
						{
							flag = item.w();
							if (flag)
							{
								array[i + 1] = string.Concat(item.G());
							}
							else
							{
								flag = item.D();
								if (flag)
								{
									array[i + 1] = string.Concat(item.j());
								}
								else
								{
									flag = item.yS();
									if (flag)
									{
										array[i + 1] = string.Concat(item.yy());
									}
									else
									{
										flag = item.yo();
										if (flag)
										{
											array[i + 1] = string.Concat(item.yu());
										}
										else
										{
											flag = item.yl();
											if (flag)
											{
												array[i + 1] = string.Concat(item.yP());
											}
											else
											{
												flag = item.yx();
												if (flag)
												{
													array[i + 1] = string.Concat(item.yh());
												}
												else
												{
													flag = item.yM();
													if (flag)
													{
														array[i + 1] = string.Concat(item.yE());
													}
													else
													{
														flag = item.yv();
														if (flag)
														{
															array[i + 1] = string.Concat(item.yf());
														}
														else
														{
															flag = item.yj();
															if (flag)
															{
																array[i + 1] = string.Concat(item.yZ());
															}
															else
															{
																try
																{
																	array[i + 1] = this.applicationProperties.e(i + 1).yG();
																}
																catch (PgpException ex)
																{
																	array[i + 1] = ex.o();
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
				}
				result = array;
			}
			return result;
		}

		private void EnsureEditable()
		{
			// Only direction 0 allows edits; 1 and 2 each throw 605 with their own message.
			bool flag = this.direction == 1;
			if (flag)
			{
				throw new PgpException(605, "Outgoing messages cannot be edited.");
			}
			flag = (this.direction == 2);
			if (flag)
			{
				throw new PgpException(605, "Incoming messages cannot be edited.");
			}
		}

		/// <summary>
		/// Maps the number from value.h() to a small category code. Several numbers share a code,
		/// such as 65, 66 and 86 all giving 1, and a long list plus any unlisted number fall to 19.
		/// Example: 161 or 177 gives 17, and 160 or 176 gives 16.
		/// </summary>
		private int ClassifyValue(AmqpValue value)
		{
			int result;
			switch (value.h())
			{
			case 64:
				result = 0;
				break;
			case 65:
			case 66:
			case 86:
				result = 1;
				break;
			case 67:
			case 82:
			case 112:
				result = 4;
				break;
			case 68:
			case 83:
			case 128:
				result = 5;
				break;
			case 69:
			case 70:
			case 71:
			case 72:
			case 73:
			case 74:
			case 75:
			case 76:
			case 77:
			case 78:
			case 79:
			case 87:
			case 88:
			case 89:
			case 90:
			case 91:
			case 92:
			case 93:
			case 94:
			case 95:
			case 99:
			case 100:
			case 101:
			case 102:
			case 103:
			case 104:
			case 105:
			case 106:
			case 107:
			case 108:
			case 109:
			case 110:
			case 111:
			case 117:
			case 118:
			case 119:
			case 120:
			case 121:
			case 122:
			case 123:
			case 124:
			case 125:
			case 126:
			case 127:
			case 133:
			case 134:
			case 135:
			case 136:
			case 137:
			case 138:
			case 139:
			case 140:
			case 141:
			case 142:
			case 143:
			case 144:
			case 145:
			case 146:
			case 147:
			case 149:
			case 150:
			case 151:
			case 153:
			case 154:
			case 155:
			case 156:
			case 157:
			case 158:
			case 159:
				result = 19;
				break;
			case 80:
				result = 2;
				break;
			case 81:
				result = 6;
				break;
			case 97:
				result = 7;
				break;
			case 84:
			case 113:
				result = 8;
				break;
			case 85:
			case 129:
				result = 9;
				break;
			case 96:
				result = 3;
				break;
			case 114:
				result = 10;
				break;
			case 130:
				result = 11;
				break;
			case 115:
				result = 13;
				break;
			case 131:
				result = 14;
				break;
			case 116:
			case 132:
			case 148:
				result = 12;
				break;
			case 152:
				result = 15;
				break;
			case 160:
			case 176:
				result = 16;
				break;
			case 161:
			case 177:
				result = 17;
				break;
			case 163:
			case 179:
				result = 18;
				break;
			default:
				result = 19;
				break;
			}
			return result;
		}

		private string tag;

		/// <summary>
		/// Cache filled by GetEncodedBytes; null means the encoding has not been built yet.
		/// </summary>
		private byte[] encodedBytes = null;

		/// <summary>
		/// Number of bytes of encodedBytes that ReadInto has already handed out.
		/// </summary>
		private int readOffset = 0;

		private DeliveryState disposition = null;

		private AmqpSession session = null;

		private LinkEndpointState link = null;

		private int phase = 0;

		private HeaderCollection sections = new HeaderCollection();

		private SaslMechanismsSection headerSection = null;

		private AmqpValue deliveryAnnotations = null;

		private AmqpValue messageAnnotations = null;

		private SaslResponseSection propertiesSection = null;

		private SaslBodySection applicationProperties = null;

		private AmqpValue bodySection = null;

		private AmqpValue footer = null;

		private bool aborted = false;

		private long deliveryId = 0L;

		/// <summary>
		/// Category that ClassifyValue gives the decoded body. The value 16 keeps properties
		/// indices 6 and 7 when encoding.
		/// </summary>
		private int sectionType = 0;

		private bool autoSettle = true;

		/// <summary>
		/// 0 means editable, 1 outgoing and 2 incoming, as EnsureEditable checks.
		/// </summary>
		private int direction = 0;
	}
}
