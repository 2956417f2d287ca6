/*
 * Wraps two RnifMessage objects, an outgoing request and a reply, behind getters and setters that
 * mostly forward to the request, plus a few values (response type, RNIF version and certificates)
 * held locally until sending. Send installs the chosen private-key certificate, adds
 * version-specific headers, builds the request and hands header text and payload to the base
 * class. It then either writes to a file or transmits and, for version 1, loads and parses the
 * reply into the response object. Configuration names are read or written through the ddB
 * dispatcher, and base-class events are forwarded to the owner when the owner is a ComponentBase4.
 * Fields and certificates must be set before Send, and reply accessors are meaningful only after
 * it.
 */
using System;

namespace Archiving
{
	/// <summary>
	/// Keeps two RnifMessage instances built from the same context: request is filled by the
	/// setters and sent, and response is reset on each Send and only filled from the reply in the
	/// version-1 network path.
	/// </summary>
	internal sealed class RosettaNetMessage : EngineInfoProvider
	{
		/// <summary>
		/// Both messages are created before pR runs, because pR calls request.ResetState and would
		/// fail on a null request.
		/// </summary>
		public RosettaNetMessage(object owner, object context) : base(owner, context)
		{
			this.request = new RnifMessage(context);
			this.response = new RnifMessage(context);
			try
			{
				// An EdiException thrown by the reset is swallowed, so construction still succeeds
				// and the default field values stay in place.
				this.pR();
			}
			catch (EdiException)
			{
			}
			// The owner becomes the event listener only when it is a ComponentBase4; otherwise
			// listener stays null and every forwarding callback below does nothing.
			bool flag = !(owner is ComponentBase4);
			if (!flag)
			{
				this.listener = (ComponentBase4)owner;
			}
		}

		/// <summary>
		/// Returns the request's service-part list as it stands; nothing is copied here.
		/// </summary>
		public ObjectList GetAttachments()
		{
			ObjectList result = this.request.GetServiceParts();
			return result;
		}

		public String GetMessageName()
		{
			String result = this.request.GetServiceName();
			return result;
		}

		public Int32 GetRetryCount()
		{
			// The value comes from the request's encryption-type field; SetRetryCount writes the
			// same field through SetEncryptionType.
			Int32 result = this.request.GetEncryptionType();
			return result;
		}

		public Int32 GetResponseType()
		{
			// Read from the local field, not the request; Send turns 0 into the "sync" header and
			// reply parse mode and 1 into "async".
			Int32 result = this.responseType;
			return result;
		}

		public Int32 GetRnifVersion()
		{
			// Read from the local field, which SetRnifVersion also mirrors into the request.
			Int32 result = this.rnifVersion;
			return result;
		}

		public String GetSenderId()
		{
			String result = this.request.GetDigestAlgorithm();
			return result;
		}

		public KeyMaterial GetSenderCert()
		{
			// Held locally and only attached to the request in Send, when useSignerCert is false,
			// and to the response in the version-1 reply path.
			KeyMaterial result = this.senderCert;
			return result;
		}

		public KeyMaterial GetMessageCert()
		{
			// Returns the first certificate the request holds; Send also uses this as the
			// response's encrypting certificate when no encryption certificate was set.
			KeyMaterial result = this.request.GetFirstCertificate();
			return result;
		}

		public KeyMaterial GetEncryptionCert()
		{
			KeyMaterial result = this.encryptionCert;
			return result;
		}

		public KeyMaterial GetSignerCert()
		{
			KeyMaterial result = this.signerCert;
			return result;
		}

		public String GetPayloadBase64()
		{
			// The request's signer-name string is passed through AlgorithmNames.U before being
			// returned; SetPayloadBase64 stores its input through EdiUtility.dBp instead.
			String result = AlgorithmNames.U(this.request.GetSignerName());
			return result;
		}

		public String GetRecipientId()
		{
			String result = this.request.GetPreambleId();
			return result;
		}

		public String GetContactInfo()
		{
			String result = this.request.GetPreambleLocation();
			return result;
		}

		public String GetServiceCode()
		{
			String result = this.request.GetPreambleType();
			return result;
		}

		public String GetPartnerRole()
		{
			String result = this.request.GetDeliveryId();
			return result;
		}

		public String GetDocumentType()
		{
			String result = this.request.GetDeliveryValue();
			return result;
		}

		public String GetProcessCode()
		{
			String result = this.request.GetDeliveryTarget();
			return result;
		}

		public String GetProcessVersion()
		{
			String result = this.request.GetDeliveryContentId();
			return result;
		}

		public String GetServiceName()
		{
			String result = this.request.GetDeliveryReference();
			return result;
		}

		public String GetDestination()
		{
			String result = this.request.GetDeliveryTimestamp();
			return result;
		}

		public String GetTimeout()
		{
			String result = this.request.GetDeliveryDescription();
			return result;
		}

		public bool IsContentSigned()
		{
			bool result = this.request.IsDeliveryFlagSet();
			return result;
		}

		public String GetContentType()
		{
			String result = this.request.GetServiceHeaderText();
			return result;
		}

		public String GetDigestAlgorithm()
		{
			String result = this.request.GetServiceStatus();
			return result;
		}

		public bool IsEncrypted()
		{
			bool result = this.request.IsServiceFlagSet();
			return result;
		}

		public String GetFreeFormText()
		{
			String result = this.request.GetServiceCorrelation();
			return result;
		}

		public String GetHeaderText()
		{
			String result = this.request.GetServiceNotice();
			return result;
		}

		public String GetAttachmentName()
		{
			String result = this.request.GetServiceReason();
			return result;
		}

		public bool IsAcknowledged()
		{
			bool result = this.request.IsServiceAcknowledged();
			return result;
		}

		public String GetStatus()
		{
			String result = this.request.GetServiceSignature();
			return result;
		}

		public String GetReason()
		{
			String result = this.request.GetServiceEncoding();
			return result;
		}

		public String GetSourceUri()
		{
			String result = this.request.GetServiceLanguage();
			return result;
		}

		public String GetTargetUri()
		{
			String result = this.request.GetServiceTransport();
			return result;
		}

		public bool IsRequestRequired()
		{
			bool result = this.request.IsServiceDuplicate();
			return result;
		}

		public String GetNotes()
		{
			String result = this.request.GetServiceFormat();
			return result;
		}

		public String GetBusinessTag()
		{
			String result = this.request.GetServiceRoute();
			return result;
		}

		public String GetBodyText()
		{
			String result = this.request.GetServiceTrace();
			return result;
		}

		public String GetErrorCode()
		{
			String result = this.request.GetServiceContentType();
			return result;
		}

		public String GetErrorText()
		{
			String result = this.request.GetServiceContentId();
			return result;
		}

		public String GetLocale()
		{
			String result = this.request.GetServiceTimestamp();
			return result;
		}

		public Int32 GetMaxSize()
		{
			Int32 result = this.request.GetServiceSequence();
			return result;
		}

		public String GetUserName()
		{
			String result = this.request.GetServiceAttachment();
			return result;
		}

		public String GetPassword()
		{
			String result = this.request.GetServiceAttachmentId();
			return result;
		}

		public String GetAuthScheme()
		{
			String result = this.request.GetServiceLabel();
			return result;
		}

		public String GetReplyBody()
		{
			String result = this.request.GetServiceLocale();
			return result;
		}

		public ObjectList GetHeaders()
		{
			ObjectList result = this.request.GetServicePartCollection();
			return result;
		}

		public bool IsLoggingEnabled()
		{
			bool result = this.request.IsServiceSecure();
			return result;
		}

		public String GetTimestampFormat()
		{
			String result = this.request.GetServiceCharset();
			return result;
		}

		public String GetCharset()
		{
			String result = this.request.GetServiceVersionTag();
			return result;
		}

		public String GetMimeType()
		{
			String result = this.request.GetServiceDigest();
			return result;
		}

		public void SetSenderId(String value)
		{
			this.request.SetServiceName(value);
		}

		public void SetRetryCount(Int32 value)
		{
			this.request.SetEncryptionType(value);
		}

		public void SetResponseType(Int32 value)
		{
			// Only 0 and 1 pass; for example 2 or -1 throws EdiException 3004 and leaves the
			// current value unchanged.
			bool flag = value < 0 || value >= 2;
			if (flag)
			{
				throw new EdiException(3004, "Invalid response type value.");
			}
			this.responseType = value;
		}

		public void SetRnifVersion(Int32 value)
		{
			// Same 0-or-1 range as the response type; the local field drives Send's branching and
			// the request gets the same value for its own message building.
			bool flag = value < 0 || value >= 2;
			if (flag)
			{
				throw new EdiException(3004, "Invalid RNIF version value.");
			}
			this.rnifVersion = value;
			this.request.SetRnifVersion(value);
		}

		public void SetContactInfo(String value)
		{
			this.request.SetDigestAlgorithm(value);
		}

		public void SetSenderCert(KeyMaterial value)
		{
			// Null is accepted and clears the slot; a non-null certificate must satisfy dWS or
			// EdiException 10223 is thrown before the field changes.
			bool flag = value == null || value.dWS();
			if (!flag)
			{
				throw new EdiException(10223, "Certificate must have a private key.");
			}
			this.senderCert = value;
		}

		public void SetMessageCert(KeyMaterial value)
		{
			// Stored on the request itself, so GetMessageCert reads it back as the request's first
			// certificate.
			this.request.SetCertificate(value);
		}

		public void SetEncryptionCert(KeyMaterial value)
		{
			// Unlike the sender and signer slots, no private-key check is applied; a null value
			// makes Send fall back to GetMessageCert for the response.
			this.encryptionCert = value;
		}

		public void SetSignerCert(KeyMaterial value)
		{
			// Same rule as SetSenderCert: null clears, and a non-null certificate failing dWS
			// raises EdiException 10223.
			bool flag = value == null || value.dWS();
			if (!flag)
			{
				throw new EdiException(10223, "SignerCert must have a private key.");
			}
			this.signerCert = value;
		}

		public void SetPayloadBase64(String value)
		{
			// The input is converted by EdiUtility.dBp before the request stores it as its signer
			// name.
			this.request.SetSignerName(EdiUtility.dBp(value));
		}

		public void SetRecipientId(String value)
		{
			this.request.SetPreambleContentId(value);
		}

		public void SetDocumentType(String value)
		{
			this.request.SetPreambleRef(value);
		}

		public void SetProcessCode(String value)
		{
			this.request.SetPreambleLocation(value);
		}

		public void SetProcessVersion(String value)
		{
			this.request.SetDeliveryContentId(value);
		}

		public void SetServiceName(String value)
		{
			// A single value is written to both the delivery id and the preamble id of the request
			// by one call.
			this.request.SetDeliveryAndPreambleId(value);
		}

		public void SetDestination(String value)
		{
			this.request.SetServiceIdentifier(value);
		}

		public void SetTimeout(String value)
		{
			this.request.SetDeliveryId(value);
		}

		public void SetContentType(String value)
		{
			this.request.SetDeliveryValue(value);
		}

		public void SetDigestAlgorithm(String value)
		{
			this.request.SetDeliveryTarget(value);
		}

		public void SetFreeFormText(String value)
		{
			this.request.SetDeliveryReference(value);
		}

		public void SetContentSigned(bool value)
		{
			this.request.SetDeliveryFlag(value);
		}

		public void SetHeaderText(String value)
		{
			this.request.SetServiceContentId(value);
		}

		public void SetAttachmentName(String value)
		{
			this.request.SetServiceStatus(value);
		}

		public void SetAcknowledged(bool value)
		{
			this.request.SetServiceFlag(value);
		}

		public void SetStatus(String value)
		{
			this.request.SetServiceCorrelation(value);
		}

		public void SetReason(String value)
		{
			this.request.SetServiceNotice(value);
		}

		public void SetSourceUri(String value)
		{
			this.request.SetServiceReason(value);
		}

		public void SetRequestRequired(bool value)
		{
			this.request.SetServiceAcknowledged(value);
		}

		public void SetTargetUri(String value)
		{
			this.request.SetServiceSignature(value);
		}

		public void SetNotes(String value)
		{
			this.request.SetServiceEncoding(value);
		}

		public void SetBusinessTag(String value)
		{
			this.request.SetServiceLanguage(value);
		}

		public void SetBodyText(String value)
		{
			this.request.SetServiceTransport(value);
		}

		public void SetEncrypted(bool value)
		{
			this.request.SetServiceDuplicate(value);
		}

		public void SetErrorCode(String value)
		{
			this.request.SetServiceFormat(value);
		}

		public void SetErrorText(String value)
		{
			this.request.SetServiceRoute(value);
		}

		public void SetLocale(String value)
		{
			this.request.SetServiceTrace(value);
		}

		/// <summary>
		/// Takes a string, although GetMaxSize returns the integer service sequence; the value goes
		/// to the request's service content type.
		/// </summary>
		public void SetMaxSize(String value)
		{
			this.request.SetServiceContentType(value);
		}

		public void SetUserName(String value)
		{
			this.request.SetServiceTimestamp(value);
		}

		public void SetPassword(String value)
		{
			this.request.SetServiceLabel(value);
		}

		/// <summary>
		/// Writes the integer service sequence that GetMaxSize reads back.
		/// </summary>
		public void SetRetryLimit(Int32 value)
		{
			this.request.SetServiceSequence(value);
		}

		public void SetAuthScheme(String value)
		{
			this.request.SetServiceAttachment(value);
		}

		public void SetReplyBody(String value)
		{
			this.request.SetServiceAttachmentId(value);
		}

		public void SetCharset(String value)
		{
			this.request.SetServiceLocale(value);
		}

		public void SetMimeType(String value)
		{
			this.request.SetServiceCategory(value);
		}

		public void SetLoggingEnabled(bool value)
		{
			this.request.SetServiceSecure(value);
		}

		public void SetTimestampFormat(String value)
		{
			this.request.SetServiceVersionTag(value);
		}

		public void SetUserAgent(String value)
		{
			this.request.SetServiceDigest(value);
		}

		public void SetTransactionId(String value)
		{
			this.request.SetServiceMessageId(value);
		}

		/// <summary>
		/// Each branch tests item.dCh against one setting name; when item.dlz() is true it returns
		/// the current value as a string, otherwise it stores the value from item.dSi, dSd, dSg or
		/// dSW. Writes that complete fall through to the final empty-string result, and names
		/// matched by no branch go to base.ddB.
		/// </summary>
		protected internal override String ddB(ConfigItem item)
		{
			String result;
			// Handled only when dlz is true; otherwise this name continues down the chain and
			// finally reaches base.ddB.
			bool flag = item.dCh("MessageDigest") && item.dlz();
			if (flag)
			{
				// Builds the request's message bytes on demand and returns them converted by
				// ByteConverter.sI.
				result = ByteConverter.sI(this.request.GetMessageBytes());
			}
			else
			{
				flag = item.dCh("PrependMessageWithCRLF");
				if (flag)
				{
					// Answered the same way whether or not dlz is true; the whole item is passed
					// to the request.
					result = this.request.GetMessagePrefix(item);
				}
				else
				{
					// Like MessageDigest, only a read is handled here and anything else falls
					// through the chain.
					flag = (item.dCh("HTTPStatusLine") && item.dlz());
					if (flag)
					{
						result = this.bz();
					}
					else
					{
						flag = item.dCh("ContentIdWithBrackets");
						if (flag)
						{
							flag = item.dlz();
							if (flag)
							{
								result = Convert.ToString(this.request.GetWrapContentIds());
								return result;
							}
							// The flag is applied to both messages, so the outgoing request and
							// the parsed reply use the same content-id form.
							this.request.SetWrapContentIds(item.dSi());
							this.response.SetWrapContentIds(item.dSi());
						}
						else
						{
							flag = item.dCh("IncludePrologueAndDTD");
							if (flag)
							{
								flag = item.dlz();
								if (flag)
								{
									result = Convert.ToString(this.request.IsPreambleSet());
									return result;
								}
								this.request.SetUseHttpHeaders(item.dSi());
							}
							else
							{
								flag = item.dCh("FreeFormTextAttribute");
								if (flag)
								{
									flag = item.dlz();
									if (flag)
									{
										result = (this.request.GetServiceHeaderXml() ?? "");
										return result;
									}
									this.request.SetDeliveryTimestamp(item.dSd());
								}
								else
								{
									flag = item.dCh("RequestHeaders");
									if (flag)
									{
										flag = item.dlz();
										if (flag)
										{
											// A write to RequestHeaders changes nothing and simply
											// returns "" at the end; the value is produced by the
											// request's outgoing MIME header.
											result = this.request.GetOutgoingMimeHeader();
											return result;
										}
									}
									else
									{
										flag = item.dCh("RequestBody");
										if (flag)
										{
											flag = item.dlz();
											if (flag)
											{
												// As with RequestHeaders, only reads do anything;
												// the raw payload exists only after BuildMessage has
												// run, for example after a Send.
												result = ByteConverter.sI(this.request.GetRawPayload());
												return result;
											}
										}
										else
										{
											flag = item.dCh("AuthScheme");
											if (flag)
											{
												flag = item.dlz();
												if (flag)
												{
													result = Convert.ToString(this.bQ());
													return result;
												}
												// The value read by dSg is passed to the inherited
												// OO; the read side returns bQ converted with
												// Convert.ToString.
												this.OO(item.dSg());
											}
											else
											{
												flag = item.dCh("Password");
												if (flag)
												{
													flag = item.dlz();
													if (flag)
													{
														result = this.vu();
														return result;
													}
													this.dWv(item.dSd());
												}
												else
												{
													flag = item.dCh("User");
													if (flag)
													{
														flag = item.dlz();
														if (flag)
														{
															result = this.vE();
															return result;
														}
														this.dWp(item.dSd());
													}
													else
													{
														flag = item.dCh("ApplyBase64Encoding");
														if (flag)
														{
															flag = item.dlz();
															if (flag)
															{
																result = Convert.ToString(this.request.IsSigned());
																return result;
															}
															this.request.SetIncludeCertificates(item.dSi());
														}
														else
														{
															flag = item.dCh("GlobalProcessCode");
															if (flag)
															{
																flag = item.dlz();
																if (flag)
																{
																	result = this.request.GetServiceCategory();
																	return result;
																}
																this.request.SetServiceCharset(item.dSd());
															}
															else
															{
																flag = item.dCh("FromPartnerClassificationCode");
																if (flag)
																{
																	flag = item.dlz();
																	if (flag)
																	{
																		result = this.request.GetServiceMessageId();
																		return result;
																	}
																	this.request.SetServiceSender(item.dSd());
																}
																else
																{
																	flag = item.dCh("ToPartnerClassificationCode");
																	if (flag)
																	{
																		flag = item.dlz();
																		if (flag)
																		{
																			result = this.request.GetServiceIdentifier();
																			return result;
																		}
																		this.request.SetServiceType(item.dSd());
																	}
																	else
																	{
																		flag = item.dCh("TimeToAcknowledgeAcceptance");
																		if (flag)
																		{
																			flag = item.dlz();
																			if (flag)
																			{
																				result = this.request.GetServiceVersion();
																				return result;
																			}
																			this.request.SetServiceHeaderText(item.dSd());
																		}
																		else
																		{
																			flag = item.dCh("TimeToAcknowledgeReceipt");
																			if (flag)
																			{
																				flag = item.dlz();
																				if (flag)
																				{
																					result = this.request.GetServiceSender();
																					return result;
																				}
																				this.request.SetServiceTag(item.dSd());
																			}
																			else
																			{
																				flag = item.dCh("TimeToPerform");
																				if (flag)
																				{
																					flag = item.dlz();
																					if (flag)
																					{
																						result = this.request.GetServiceReceiver();
																						return result;
																					}
																					this.request.SetServiceFormatName(item.dSd());
																				}
																				else
																				{
																					flag = item.dCh("TransactionCode");
																					if (flag)
																					{
																						flag = item.dlz();
																						if (flag)
																						{
																							result = this.request.GetServiceType();
																							return result;
																						}
																						this.request.SetServiceAction(item.dSd());
																					}
																					else
																					{
																						flag = item.dCh("TransactionId");
																						if (flag)
																						{
																							flag = item.dlz();
																							if (flag)
																							{
																								result = this.request.GetServiceAction();
																								return result;
																							}
																							this.request.SetServiceVersion(item.dSd());
																						}
																						else
																						{
																							flag = item.dCh("AllowDifferentContentType");
																							if (flag)
																							{
																								flag = item.dlz();
																								if (flag)
																								{
																									// The reply-side settings here and in the next two
																									// branches live on the response object, so they take
																									// effect when Send parses a version-1 reply.
																									result = Convert.ToString(this.response.IsAcceptingUnsigned());
																									return result;
																								}
																								this.response.SetAcceptingUnsigned(item.dSi());
																							}
																							else
																							{
																								flag = item.dCh("UseSignerCert");
																								if (flag)
																								{
																									flag = item.dlz();
																									if (flag)
																									{
																										// bool.ToString gives "True" or "False", the same
																										// strings the IncludeHeaders branch builds
																										// explicitly.
																										result = this.useSignerCert.ToString();
																										return result;
																									}
																									// Decides in Send whether signerCert (true, the
																									// default) or senderCert becomes the request's
																									// private-key certificate.
																									this.useSignerCert = item.dSi();
																								}
																								else
																								{
																									flag = item.dCh("RequireEncryption");
																									if (flag)
																									{
																										flag = item.dlz();
																										if (flag)
																										{
																											result = Convert.ToString(this.response.IsEncryptionRequired());
																											return result;
																										}
																										this.response.SetEncryptionRequired(item.dSi());
																									}
																									else
																									{
																										flag = item.dCh("RequireSignature");
																										if (flag)
																										{
																											flag = item.dlz();
																											if (flag)
																											{
																												result = Convert.ToString(this.response.IsSignatureRequired());
																												return result;
																											}
																											this.response.SetSignatureRequired(item.dSi());
																										}
																										else
																										{
																											flag = item.dCh("PostToFile");
																											if (flag)
																											{
																												flag = item.dlz();
																												if (flag)
																												{
																													// May return null when no file path is set, unlike
																													// FreeFormTextAttribute, which maps null to "".
																													result = this.postToFile;
																													return result;
																												}
																												// A path for which ByteConverter.wM returns false
																												// makes Send write to that file instead of
																												// transmitting.
																												this.postToFile = item.dSW();
																											}
																											else
																											{
																												flag = item.dCh("IncludeHeaders");
																												if (flag)
																												{
																													flag = item.dlz();
																													if (flag)
																													{
																														result = (this.includeHeaders ? "True" : "False");
																														return result;
																													}
																													// Passed to EdiUtility.iT only on the file path of
																													// Send; pR restores it to true.
																													this.includeHeaders = item.dSi();
																												}
																												else
																												{
																													// Every unmatched name is delegated here, including
																													// writes to MessageDigest and HTTPStatusLine.
																													result = base.ddB(item);
																													return result;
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
						// Reached after every completed write and after the no-op writes to
						// RequestHeaders and RequestBody.
						result = "";
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps headerNames and headerValues index-aligned: a new name appends to both lists, and
		/// a known name replaces the value in place and keeps its original position. For example,
		/// AddHeader("X", "1") then AddHeader("X", "2") leaves one pair, X with value 2. pR does
		/// not clear these lists, so they persist across Send calls.
		/// </summary>
		public void AddHeader(String name, String value)
		{
			Int32 num = this.headerNames.IndexOf(name);
			bool flag = num == -1;
			if (flag)
			{
				this.headerNames.Add(name);
				this.headerValues.Add(value);
			}
			else
			{
				this.headerValues.SetItem(value, num);
			}
		}

		/// <summary>
		/// Emits one "Name: Value" line ending in CRLF per pair, in insertion order; for example
		/// the two version-1 headers give two lines, x-RN-Version first.
		/// </summary>
		private String BuildHeaderText()
		{
			EscapingBuilder tgc = new EscapingBuilder();
			Int32 num = 0;
			while (num < this.headerNames.Count)
			{
				tgc.dCh(this.headerNames[num] + ": " + this.headerValues[num] + "\r\n");
				num++;
			}
			String result = tgc.K();
			return result;
		}

		/// <summary>
		/// Order matters: the certificate and headers must be in place before BuildMessage, and
		/// BuildMessage must run before the MIME header and raw payload are read from the request.
		/// </summary>
		public void Send()
		{
			// With the default useSignerCert true, signerCert is used; either choice may be null
			// if that slot was never set.
			this.request.SetPrivateKeyCertificate(this.useSignerCert ? this.signerCert : this.senderCert);
			// Version 0 passes a fixed RNIF 1.0 content-type string to dWo and adds no RN headers;
			// version 1 adds two headers instead.
			bool flag = this.rnifVersion == 0;
			if (flag)
			{
				this.dWo("application/x-rosettanet-agent; version=1.0");
			}
			else
			{
				this.AddHeader("x-RN-Version", "RosettaNet/V02.00");
				// Because AddHeader replaces existing names, repeated Sends update these two
				// headers rather than duplicating them.
				this.AddHeader("x-RN-Response-Type", (this.responseType == 0) ? "sync" : "async");
			}
			this.request.BuildMessage();
			// Custom header lines come first, followed by the request's own MIME header, in one
			// string handed to dim.
			this.dim(this.BuildHeaderText() + this.request.GetOutgoingMimeHeader());
			this.jn(this.request.GetRawPayload());
			// Cleared before every transmission so a file write or version-0 send leaves no reply
			// state from an earlier call.
			this.response.ResetState();
			bool flag2 = this.IsPostingToFile();
			if (flag2)
			{
				// File mode only writes the POST output to the path and never touches the
				// response, for any RNIF version.
				EdiUtility.iT(this.jO("POST"), this.includeHeaders, null, base.bO(), this.postToFile);
			}
			else
			{
				base.G(base.bx());
				// Only version 1 reads the reply back into the response; version 0 sends and
				// leaves response in its reset state.
				bool flag3 = this.rnifVersion == 1;
				if (flag3)
				{
					// Reply text from Rs and bytes from RU are loaded into the response before any
					// certificate is set or parsing begins.
					this.response.SetOutgoingMimeHeader(this.Rs());
					this.response.SetRawPayload(this.RU());
					// The response gets senderCert, not the useSignerCert choice, plus the
					// encryption certificate or, failing that, the request's first certificate.
					this.response.SetPrivateKeyCertificate(this.senderCert);
					bool flag4 = this.encryptionCert != null;
					if (flag4)
					{
						this.response.SetEncryptingCertificate(this.encryptionCert);
					}
					else
					{
						this.response.SetEncryptingCertificate(this.GetMessageCert());
					}
					try
					{
						// Sync mode (0) calls ParseResponse(true) and then ParseMessage; async
						// mode (1) calls only ParseResponse(false).
						bool flag5 = this.responseType == 0;
						if (flag5)
						{
							this.response.ParseResponse(true);
							this.response.ParseMessage();
						}
						else
						{
							this.response.ParseResponse(false);
						}
					}
					catch (EdiException ex)
					{
						// The original exception is wrapped, and its r() text is appended after
						// the fixed prefix in the new message.
						throw new EdiException(ex, "Unable to parse response: " + ex.r());
					}
				}
			}
		}

		public String GetResponseText()
		{
			// Returns Rs() directly, not anything taken from the parsed response object.
			String result = this.Rs();
			return result;
		}

		public Byte[] GetResponseBytes()
		{
			Byte[] result = this.RU();
			return result;
		}

		/// <summary>
		/// Resets the request's state, clears the output path and restores includeHeaders;
		/// certificates, custom headers, response type, RNIF version, useSignerCert and the
		/// response object keep their values.
		/// </summary>
		public override void pR()
		{
			this.request.ResetState();
			this.postToFile = null;
			this.includeHeaders = true;
		}

		private bool IsPostingToFile()
		{
			// The path counts as set when ByteConverter.wM returns false for it; after pR it is
			// null.
			bool result = !ByteConverter.wM(this.postToFile);
			return result;
		}

		/// <summary>
		/// Each override below forwards its arguments to a differently named listener method and is
		/// silent when no listener was captured in the constructor.
		/// </summary>
		public override void BB(Int32 code, String text)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.Cz(code, text);
			}
		}

		public override void BE(Int32 code, String text)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.Jm(code, text);
			}
		}

		public override void BC(String text, Boolean[] flags)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.Ji(text, flags);
			}
		}

		public override void S(String field1, String field2, String field3, String field4, String field5, bool option)
		{
			// This callback is also skipped when the inherited eel field is non-null, even if a
			// listener exists.
			bool flag = this.listener != null && this.eel == null;
			if (flag)
			{
				this.listener.dT(field1, field2, field3, field4, field5, option);
			}
		}

		public override void g(Int32 code, Int64 position, Int32 length, Byte[] data)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.kF(code, position, length, data);
			}
		}

		public override void R(String text)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.R(text);
			}
		}

		public override void m(Byte[] data, String name, String value, String type, Boolean[] flags)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.m(data, name, value, type, flags);
			}
		}

		public override void l(Int32 code, String text)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.Jd(code, text);
			}
		}

		/// <summary>
		/// 0 selects sync handling and 1 async, the only two values SetResponseType allows.
		/// </summary>
		private Int32 responseType = 0;

		/// <summary>
		/// Defaults to 1, so a new instance adds RN headers and parses replies unless set to 0.
		/// </summary>
		private Int32 rnifVersion = 1;

		/// <summary>
		/// Set once in the constructor and never reassigned, so a non-ComponentBase4 owner gets no
		/// events.
		/// </summary>
		private ComponentBase4 listener = null;

		/// <summary>
		/// headerNames and headerValues are parallel lists, and the same index always refers to one
		/// header pair.
		/// </summary>
		private ObjectList headerNames = new ObjectList();

		private ObjectList headerValues = new ObjectList();

		/// <summary>
		/// Both messages are assigned in the constructor, before any other member can run.
		/// </summary>
		private RnifMessage request = null;

		private RnifMessage response = null;

		private KeyMaterial senderCert = null;

		private KeyMaterial signerCert = null;

		private KeyMaterial encryptionCert = null;

		private bool useSignerCert = true;

		/// <summary>
		/// Null or any value for which wM is true means Send transmits over the network instead of
		/// writing a file.
		/// </summary>
		private String postToFile = null;

		private bool includeHeaders = true;
	}
}
