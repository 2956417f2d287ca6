/*
 * Collects selected values from an XML encryption key structure into Details: key-transport,
 * agreement and derivation algorithm identifiers, HKDF salt, info and key length, the originator's
 * public key and curve, and the recipient certificate's issuer name and serial number. The two
 * overrides of FeedParser's element callbacks must see every start and end in document order. A
 * start event sets one bool per container element and reads some values with TG. An end event
 * clears those bools and reads leaf values with bU. A value is kept only when the flags show its
 * expected chain of open ancestors. Elements are matched by local name alone; the namespace,
 * qualified name and last argument are not consulted.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Archiving
{
	internal sealed class XmlEncryptionHandler : FeedParser
	{
		/// <summary>
		/// Passes both arguments to FeedParser unchanged; all parsing state comes from the field
		/// initializers.
		/// </summary>
		public XmlEncryptionHandler(object input, object options) : base(input, options)
		{
		}

		/// <summary>
		/// Created once per handler and never reset, so after several matching elements each field
		/// holds the last value assigned, and fields with no match keep null or 0. This class never
		/// assigns EncryptedKeyId, CipherValue, CipherReference or EncryptedType.
		/// </summary>
		public EncryptionDetails Details = new EncryptionDetails();

		/// <summary>
		/// Each open-element flag below is a plain bool, not a depth count, so the end of a nested
		/// element with the same name clears it while the outer element is still open.
		/// </summary>
		private bool inEncryptedKey = false;

		private bool inEncryptionMethod = false;

		private bool inKeyInfo = false;

		private bool inAgreementMethod = false;

		private bool inKeyDerivationMethod = false;

		/// <summary>
		/// DigestMethod's value is kept only when this flag and four outer flags are all set.
		/// </summary>
		private bool inConcatKdfParams = false;

		/// <summary>
		/// This flag alone guards PRF, Salt, Info and KeyLength; none of the outer flags are
		/// checked for these.
		/// </summary>
		private bool inHkdfParams = false;

		private bool inOriginatorKeyInfo = false;

		private bool inKeyValue = false;

		private bool inEcKeyValue = false;

		/// <summary>
		/// Separates the recipient certificate branch from OriginatorKeyInfo; the issuer name and
		/// serial number need it together with X509Data and X509IssuerSerial.
		/// </summary>
		private bool inRecipientKeyInfo = false;

		private bool inX509Data = false;

		private bool inX509IssuerSerial = false;

		/// <summary>
		/// Leaf values are taken here, at the leaf's end, while the ancestor flags are still set,
		/// because those ancestors end later. Only one branch of the else-if chain runs per call.
		/// </summary>
		public override void OnElementEnd(string namespaceUri, string localName, string qualifiedName, bool option)
		{
			bool flag = localName.Equals("EncryptedKey");
			if (flag)
			{
				this.inEncryptedKey = false;
			}
			else
			{
				flag = localName.Equals("EncryptionMethod");
				if (flag)
				{
					this.inEncryptionMethod = false;
				}
				else
				{
					flag = localName.Equals("KeyInfo");
					if (flag)
					{
						this.inKeyInfo = false;
					}
					else
					{
						flag = localName.Equals("AgreementMethod");
						if (flag)
						{
							this.inAgreementMethod = false;
						}
						else
						{
							flag = localName.Equals("KeyDerivationMethod");
							if (flag)
							{
								this.inKeyDerivationMethod = false;
							}
							else
							{
								flag = localName.Equals("ConcatKDFParams");
								if (flag)
								{
									this.inConcatKdfParams = false;
								}
								else
								{
									flag = localName.Equals("HKDFParams");
									if (flag)
									{
										this.inHkdfParams = false;
									}
									else
									{
										// Salt, Info and KeyLength are kept under HKDFParams
										// whatever elements enclose it.
										flag = localName.Equals("Salt");
										if (flag)
										{
											flag = this.inHkdfParams;
											if (flag)
											{
												this.Details.Salt = this.bU();
											}
										}
										else
										{
											flag = localName.Equals("Info");
											if (flag)
											{
												flag = this.inHkdfParams;
												if (flag)
												{
													this.Details.Info = this.bU();
												}
											}
											else
											{
												flag = localName.Equals("KeyLength");
												if (flag)
												{
													flag = this.inHkdfParams;
													if (flag)
													{
														// KeyLength keeps its default of 0 unless an
														// HKDFParams KeyLength element ends and its bU value
														// goes through ByteConverter.sw.
														this.Details.KeyLength = ByteConverter.sw(this.bU());
													}
												}
												else
												{
													flag = localName.Equals("OriginatorKeyInfo");
													if (flag)
													{
														this.inOriginatorKeyInfo = false;
													}
													else
													{
														flag = localName.Equals("KeyValue");
														if (flag)
														{
															this.inKeyValue = false;
														}
														else
														{
															flag = localName.Equals("ECKeyValue");
															if (flag)
															{
																this.inEcKeyValue = false;
															}
															else
															{
																// PublicKey needs the full EncryptedKey, KeyInfo,
																// AgreementMethod, OriginatorKeyInfo, KeyValue,
																// ECKeyValue chain, while DEREncodedKeyValue below
																// needs only the first four. Both write
																// Details.PublicKey, so whichever matching element
																// ends last wins.
																flag = localName.Equals("PublicKey");
																if (flag)
																{
																	flag = (this.inEncryptedKey && this.inKeyInfo && this.inAgreementMethod && this.inOriginatorKeyInfo && this.inKeyValue && this.inEcKeyValue);
																	if (flag)
																	{
																		this.Details.PublicKey = this.bU();
																	}
																}
																else
																{
																	flag = localName.Equals("DEREncodedKeyValue");
																	if (flag)
																	{
																		flag = (this.inEncryptedKey && this.inKeyInfo && this.inAgreementMethod && this.inOriginatorKeyInfo);
																		if (flag)
																		{
																			this.Details.PublicKey = this.bU();
																		}
																	}
																	else
																	{
																		flag = localName.Equals("RecipientKeyInfo");
																		if (flag)
																		{
																			this.inRecipientKeyInfo = false;
																		}
																		else
																		{
																			flag = localName.Equals("X509Data");
																			if (flag)
																			{
																				this.inX509Data = false;
																			}
																			else
																			{
																				flag = localName.Equals("X509IssuerSerial");
																				if (flag)
																				{
																					this.inX509IssuerSerial = false;
																				}
																				else
																				{
																					// Issuer name and serial number need the chain
																					// EncryptedKey, KeyInfo, AgreementMethod,
																					// RecipientKeyInfo, X509Data, X509IssuerSerial; the
																					// same element names anywhere else are ignored.
																					flag = localName.Equals("X509IssuerName");
																					if (flag)
																					{
																						flag = (this.inEncryptedKey && this.inKeyInfo && this.inAgreementMethod && this.inRecipientKeyInfo && this.inX509Data && this.inX509IssuerSerial);
																						if (flag)
																						{
																							this.Details.X509IssuerName = this.bU();
																						}
																					}
																					else
																					{
																						flag = localName.Equals("X509SerialNumber");
																						if (flag)
																						{
																							flag = (this.inEncryptedKey && this.inKeyInfo && this.inAgreementMethod && this.inRecipientKeyInfo && this.inX509Data && this.inX509IssuerSerial);
																							if (flag)
																							{
																								this.Details.X509SerialNumber = this.bU();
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

		/// <summary>
		/// Sets the flag for an opening container and, where an element's value is read at its
		/// start, stores TG's result for "Algorithm" or "URI" once the ancestor flags match. Each
		/// condition tests ancestor flags only, never the element's own flag.
		/// </summary>
		public override void OnElementStart(string namespaceUri, string localName, string qualifiedName, bool option)
		{
			bool flag = localName.Equals("EncryptedKey");
			if (flag)
			{
				this.inEncryptedKey = true;
			}
			else
			{
				flag = localName.Equals("EncryptionMethod");
				if (flag)
				{
					// EncryptionAlgorithm is kept only inside EncryptedKey; other EncryptionMethod
					// elements still set the flag.
					this.inEncryptionMethod = true;
					flag = this.inEncryptedKey;
					if (flag)
					{
						this.Details.EncryptionAlgorithm = this.TG("Algorithm");
					}
				}
				else
				{
					flag = localName.Equals("KeyInfo");
					if (flag)
					{
						this.inKeyInfo = true;
					}
					else
					{
						flag = localName.Equals("AgreementMethod");
						if (flag)
						{
							this.inAgreementMethod = true;
							// Example: EncryptedKey > KeyInfo > AgreementMethod stores its
							// algorithm, while an AgreementMethod with no open KeyInfo sets the
							// flag but leaves KeyAgreementAlgorithm unchanged.
							flag = (this.inEncryptedKey && this.inKeyInfo);
							if (flag)
							{
								this.Details.KeyAgreementAlgorithm = this.TG("Algorithm");
							}
						}
						else
						{
							flag = localName.Equals("KeyDerivationMethod");
							if (flag)
							{
								this.inKeyDerivationMethod = true;
								flag = (this.inEncryptedKey && this.inKeyInfo && this.inAgreementMethod);
								if (flag)
								{
									this.Details.KeyDerivationAlgorithm = this.TG("Algorithm");
								}
							}
							else
							{
								flag = localName.Equals("ConcatKDFParams");
								if (flag)
								{
									this.inConcatKdfParams = true;
								}
								else
								{
									flag = localName.Equals("HKDFParams");
									if (flag)
									{
										this.inHkdfParams = true;
									}
									else
									{
										// PRF is read only inside HKDFParams, while DigestMethod
										// below belongs to the ConcatKDFParams branch.
										flag = localName.Equals("PRF");
										if (flag)
										{
											flag = this.inHkdfParams;
											if (flag)
											{
												this.Details.PrfAlgorithm = this.TG("Algorithm");
											}
										}
										else
										{
											flag = localName.Equals("DigestMethod");
											if (flag)
											{
												// All five of EncryptedKey, KeyInfo,
												// AgreementMethod, KeyDerivationMethod and
												// ConcatKDFParams must be open, so a DigestMethod
												// under HKDFParams is not stored.
												flag = (this.inEncryptedKey && this.inKeyInfo && this.inAgreementMethod && this.inKeyDerivationMethod && this.inConcatKdfParams);
												if (flag)
												{
													this.Details.DigestAlgorithm = this.TG("Algorithm");
												}
											}
											else
											{
												flag = localName.Equals("OriginatorKeyInfo");
												if (flag)
												{
													this.inOriginatorKeyInfo = true;
												}
												else
												{
													flag = localName.Equals("KeyValue");
													if (flag)
													{
														this.inKeyValue = true;
													}
													else
													{
														flag = localName.Equals("ECKeyValue");
														if (flag)
														{
															this.inEcKeyValue = true;
														}
														else
														{
															flag = localName.Equals("NamedCurve");
															if (flag)
															{
																// Uses the same six-flag originator chain as
																// PublicKey and stores TG("URI") into NamedCurveUri.
																flag = (this.inEncryptedKey && this.inKeyInfo && this.inAgreementMethod && this.inOriginatorKeyInfo && this.inKeyValue && this.inEcKeyValue);
																if (flag)
																{
																	this.Details.NamedCurveUri = this.TG("URI");
																}
															}
															else
															{
																flag = localName.Equals("RecipientKeyInfo");
																if (flag)
																{
																	this.inRecipientKeyInfo = true;
																}
																else
																{
																	flag = localName.Equals("X509Data");
																	if (flag)
																	{
																		this.inX509Data = true;
																	}
																	else
																	{
																		flag = localName.Equals("X509IssuerSerial");
																		if (flag)
																		{
																			this.inX509IssuerSerial = true;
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
