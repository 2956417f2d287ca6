/*
 * Turns W3C XML Signature and XML Encryption algorithm URIs into short names, and supplies string
 * helpers and a notification hook for subclasses. Each mapping method tests its input against a
 * fixed list with IsMatch, in order, and acts on the first match, so the order of the list decides
 * which branch wins. The instance string helpers run through the shared workBuffer field. IsMatch,
 * MatchesExactly and FormatInt each build a fresh TextBuilder, though FormatInt then calls
 * FormatOne, which uses workBuffer. Notifications reach the IParseOptions stored by SetHandler
 * only when one has been set.
 */
using ConnectionProperties;
using oto2414;
using oto2460;
using oto2479;

namespace ConnectionProperties
{
		internal class AlgorithmUriMapper : AtomXmlWriter
	{
		/// <summary>
		/// Receiver for Notify. It stays null until SetHandler is called, and XmlOutputWriter.Reset
		/// sets it back to null.
		/// </summary>
		protected internal IParseOptions eventSink;

		/// <summary>
		/// Scratch buffer shared by ContainsValue, FormatOne, FormatTwo, AppendSuffix, Truncate,
		/// Substring and IndexOf. Each of them starts with workBuffer.B(d), so interleaved or
		/// concurrent calls on one instance share this state.
		/// </summary>
		private TextBuilder workBuffer = new TextBuilder();

		protected internal TextBuilder valueBuffer = new TextBuilder();

		protected internal TextBuilder textBuffer = new TextBuilder();

		/// <summary>
		/// Passes null and a new object to the base. Both constructors leave eventSink null.
		/// </summary>
		public AlgorithmUriMapper() : base(null, new object())
		{
			eventSink = null;
		}

		public AlgorithmUriMapper(object d, object aa) : base(d, aa)
		{
			eventSink = null;
		}

		/// <summary>
		/// A URI that matches none of the eight listed transform and canonicalization URIs is
		/// passed on to aa unchanged. Every path makes exactly one B call on aa.
		/// </summary>
		public void MapCanonicalization(string d, TextBuilder aa)
		{
			bool ab = !IsMatch(d, "http://www.w3.org/2000/09/xmldsig#enveloped-signature");
			if (!ab)
			{
				aa.B("ENVELOPED");
			}
			else
			{
				ab = !IsMatch(d, "http://www.w3.org/2000/09/xmldsig#base64");
				if (!ab)
				{
					aa.B("BASE64");
				}
				else
				{
					ab = !IsMatch(d, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
					if (!ab)
					{
						aa.B("C14N");
					}
					else
					{
						ab = !IsMatch(d, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments");
						if (!ab)
						{
							aa.B("C14N_COMMENTS");
						}
						else
						{
							ab = !IsMatch(d, "http://www.w3.org/2006/12/xml-c14n11");
							if (!ab)
							{
								aa.B("C14N11");
							}
							else
							{
								ab = !IsMatch(d, "http://www.w3.org/2006/12/xml-c14n11#WithComments");
								if (!ab)
								{
									aa.B("C14N11_COMMENTS");
								}
								else
								{
									ab = !IsMatch(d, "http://www.w3.org/2001/10/xml-exc-c14n#");
									if (!ab)
									{
										aa.B("EXC_C14N");
									}
									else
									{
										ab = !IsMatch(d, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments");
										if (!ab)
										{
											aa.B("EXC_C14N_COMMENTS");
										}
										else
										{
											aa.B(d);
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
		/// Unlike MapCanonicalization, an unlisted URI makes no call on aa, so aa keeps whatever it
		/// held. SHA1 is matched under the xmldsig namespace, SHA256 and SHA512 under xmlenc, and
		/// SHA224 and SHA384 under xmldsig-more, so each digest is only recognised with its own
		/// namespace.
		/// </summary>
		public void MapDigest(string d, TextBuilder aa)
		{
			bool ab = !IsMatch(d, "http://www.w3.org/2000/09/xmldsig#sha1");
			if (!ab)
			{
				aa.B("SHA1");
			}
			else
			{
				ab = !IsMatch(d, "http://www.w3.org/2001/04/xmldsig-more#sha224");
				if (!ab)
				{
					aa.B("SHA224");
				}
				else
				{
					ab = !IsMatch(d, "http://www.w3.org/2001/04/xmlenc#sha256");
					if (!ab)
					{
						aa.B("SHA256");
					}
					else
					{
						ab = !IsMatch(d, "http://www.w3.org/2001/04/xmldsig-more#sha384");
						if (!ab)
						{
							aa.B("SHA384");
						}
						else
						{
							ab = !IsMatch(d, "http://www.w3.org/2001/04/xmlenc#sha512");
							if (!ab)
							{
								aa.B("SHA512");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps the five MGF1 URIs onto the same hash names that MapDigest produces, so the result
		/// alone does not show which of the two methods produced it. Unlisted URIs leave aa
		/// untouched.
		/// </summary>
		public void MapMgf(string d, TextBuilder aa)
		{
			bool ab = !IsMatch(d, "http://www.w3.org/2009/xmlenc11#mgf1sha1");
			if (!ab)
			{
				aa.B("SHA1");
			}
			else
			{
				ab = !IsMatch(d, "http://www.w3.org/2009/xmlenc11#mgf1sha224");
				if (!ab)
				{
					aa.B("SHA224");
				}
				else
				{
					ab = !IsMatch(d, "http://www.w3.org/2009/xmlenc11#mgf1sha256");
					if (!ab)
					{
						aa.B("SHA256");
					}
					else
					{
						ab = !IsMatch(d, "http://www.w3.org/2009/xmlenc11#mgf1sha384");
						if (!ab)
						{
							aa.B("SHA384");
						}
						else
						{
							ab = !IsMatch(d, "http://www.w3.org/2009/xmlenc11#mgf1sha512");
							if (!ab)
							{
								aa.B("SHA512");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// An unlisted name makes no call on aa.
		/// </summary>
		public void MapShortDigest(string d, TextBuilder aa)
		{
			bool ab = !IsMatch(d, "SHA1");
			if (!ab)
			{
				aa.B("");
			}
			else
			{
				ab = !IsMatch(d, "SHA224");
				if (!ab)
				{
					aa.B("");
				}
				else
				{
					ab = !IsMatch(d, "SHA256");
					if (!ab)
					{
						aa.B("http://www.w3.org/2001/04/xmlenc#sha256");
					}
					else
					{
						ab = !IsMatch(d, "SHA384");
						if (!ab)
						{
							aa.B("");
						}
						else
						{
							ab = !IsMatch(d, "SHA512");
							if (!ab)
							{
								aa.B("http://www.w3.org/2001/04/xmlenc#sha512");
							}
							else
							{
								ab = !IsMatch(d, "MD5");
								if (!ab)
								{
									aa.B("");
								}
							}
						}
					}
				}
			}
		}

		public void MapSignatureAlgorithm(string d, TextBuilder aa)
		{
			bool ab = !IsMatch(d, "RSA-SHA1");
			if (!ab)
			{
				aa.B("");
			}
			else
			{
				ab = !IsMatch(d, "RSA-SHA224");
				if (!ab)
				{
					aa.B("");
				}
				else
				{
					ab = !IsMatch(d, "RSA-SHA256");
					if (!ab)
					{
						aa.B("");
					}
					else
					{
						ab = !IsMatch(d, "RSA-SHA384");
						if (!ab)
						{
							aa.B("");
						}
						else
						{
							ab = !IsMatch(d, "RSA-SHA512");
							if (!ab)
							{
								aa.B("");
							}
							else
							{
								ab = !IsMatch(d, "RSA-MD5");
								if (!ab)
								{
									aa.B("");
								}
								else
								{
									ab = !IsMatch(d, "DSA-SHA1");
									if (!ab)
									{
										aa.B("");
									}
									else
									{
										ab = !IsMatch(d, "HMAC-SHA1");
										if (!ab)
										{
											aa.B("");
										}
										else
										{
											ab = !IsMatch(d, "ECDSA-SHA1");
											if (!ab)
											{
												aa.B("");
											}
											else
											{
												ab = !IsMatch(d, "ECDSA-SHA224");
												if (!ab)
												{
													aa.B("");
												}
												else
												{
													ab = !IsMatch(d, "ECDSA-SHA256");
													if (!ab)
													{
														aa.B("");
													}
													else
													{
														ab = !IsMatch(d, "ECDSA-SHA384");
														if (!ab)
														{
															aa.B("");
														}
														else
														{
															ab = !IsMatch(d, "ECDSA-SHA512");
															if (!ab)
															{
																aa.B("");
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
		/// Never returns null. An unlisted URI falls back to "3DES", the same result as the
		/// tripledes-cbc URI, so from the result alone an unknown URI cannot be told apart from
		/// Triple DES.
		/// </summary>
		public string GetEncryptionName(string d)
		{
			string aa;
			bool ab = !IsMatch(d, "http://www.w3.org/2001/04/xmlenc#tripledes-cbc");
			if (!ab)
			{
				aa = "3DES";
			}
			else
			{
				ab = !IsMatch(d, "http://www.w3.org/2001/04/xmlenc#aes128-cbc");
				if (!ab)
				{
					aa = "AES128";
				}
				else
				{
					ab = !IsMatch(d, "http://www.w3.org/2001/04/xmlenc#aes192-cbc");
					if (!ab)
					{
						aa = "AES192";
					}
					else
					{
						ab = !IsMatch(d, "http://www.w3.org/2001/04/xmlenc#aes256-cbc");
						if (!ab)
						{
							aa = "AES256";
						}
						else
						{
							ab = !IsMatch(d, "http://www.w3.org/2001/04/xmlenc#des-cbc");
							if (!ab)
							{
								aa = "DES";
							}
							else
							{
								ab = !IsMatch(d, "http://www.w3.org/2009/xmlenc11#aes128-gcm");
								if (!ab)
								{
									aa = "AES128GCM";
								}
								else
								{
									ab = !IsMatch(d, "http://www.w3.org/2009/xmlenc11#aes192-gcm");
									if (!ab)
									{
										aa = "AES192GCM";
									}
									else
									{
										ab = !IsMatch(d, "http://www.w3.org/2009/xmlenc11#aes256-gcm");
										if (!ab)
										{
											aa = "AES256GCM";
										}
										else
										{
											aa = "3DES";
										}
									}
								}
							}
						}
					}
				}
			}
			return aa;
		}

		/// <summary>
		/// Both buffers first receive the whole input d, and the branch taken depends on ac from
		/// ab.Gh(":"). Above zero, ab.z(ac + 1) and aa.a(0, ac) are called. At zero, ab.z(1) and
		/// aa.a() are called. When ac is negative, only aa.a() is called and ab is left as given.
		/// </summary>
		public void SplitAtColon(string d, TextBuilder aa, TextBuilder ab)
		{
			ab.B(d);
			aa.B(d);
			int ac = ab.Gh(":");
			bool ad = ac <= 0;
			if (!ad)
			{
				ab.z(ac + 1);
				aa.a(0, ac);
			}
			else
			{
				ad = !(ac == 0);
				if (!ad)
				{
					ab.z(1);
					aa.a();
				}
				else
				{
					aa.a();
				}
			}
		}

		/// <summary>
		/// ab.m() runs before any item is read, even when the reader yields nothing. Each item from
		/// the HeaderReader set up with d and aa passes through ac.u(), and ac.w() is added to ab
		/// only when ac.H() is above zero; other items are dropped.
		/// </summary>
		public void AddSplitValues(string d, string aa, StringList ab)
		{
			TextBuilder ac = new TextBuilder();
			HeaderReader ad = new HeaderReader();
			ab.m();
			ad.e(d, aa);
			while (ad.G())
			{
				ac.B(ad.p());
				ac.u();
				bool ae = ac.H() <= 0;
				if (!ae)
				{
					ab.a(ac.w());
				}
			}
		}

		/// <summary>
		/// Static, and allocates its own TextBuilder on every call, so the mapping methods never
		/// touch workBuffer. MatchesExactly has the same shape but calls GJ instead of GG.
		/// </summary>
		public static bool IsMatch(string d, string aa)
		{
			TextBuilder ab = new TextBuilder();
			ab.B(d);
			bool ac = ab.GG(aa);
			return ac;
		}

		public bool MatchesExactly(string d, string aa)
		{
			TextBuilder ab = new TextBuilder();
			ab.B(d);
			bool ac = ab.GJ(aa);
			return ac;
		}

		public bool ContainsValue(string d, string aa)
		{
			workBuffer.B(d);
			bool ab = workBuffer.Gl(aa);
			return ab;
		}

		/// <summary>
		/// The result is taken from workBuffer as a string before the method returns. Because C#
		/// strings are immutable, a later helper call that reuses workBuffer cannot change a result
		/// already returned.
		/// </summary>
		public string FormatOne(string d, string aa)
		{
			workBuffer.B(d);
			workBuffer.l("{0}", aa);
			string ab = workBuffer.w();
			return ab;
		}

		public string FormatTwo(string d, string aa, string ab)
		{
			workBuffer.B(d);
			workBuffer.l("{0}", aa);
			workBuffer.l("{1}", ab);
			string ac = workBuffer.w();
			return ac;
		}

		public string AppendSuffix(string d, string aa)
		{
			workBuffer.B(d);
			workBuffer.G(aa);
			string ab = workBuffer.w();
			return ab;
		}

		public string Truncate(string d, int aa)
		{
			workBuffer.B(d);
			string ab;
			bool ac = aa < workBuffer.H();
			if (!ac)
			{
				workBuffer.a();
				ab = workBuffer.w();
			}
			else
			{
				workBuffer.z(aa);
				ab = workBuffer.w();
			}
			return ab;
		}

		public string Substring(string d, int aa, int ab)
		{
			workBuffer.B(d);
			workBuffer.a(aa, ab);
			string ac = workBuffer.w();
			return ac;
		}

		/// <summary>
		/// Renders aa through its own TextBuilder first, because FormatOne starts with
		/// workBuffer.B(d).
		/// </summary>
		public string FormatInt(string d, int aa)
		{
			TextBuilder ab = new TextBuilder();
			ab.l(aa);
			string ac = FormatOne(d, ab.w());
			return ac;
		}

		public int IndexOf(string d, string aa, int ab)
		{
			workBuffer.B(d);
			int ac = workBuffer.S(aa, ab);
			return ac;
		}

		public IParseOptions GetHandler()
		{
			IParseOptions d = eventSink;
			return d;
		}

		public void SetHandler(IParseOptions d)
		{
			eventSink = d;
		}

		/// <summary>
		/// Does nothing when no handler is set. NotifyInfo and NotifyWarning, which pass 2 and 3 as
		/// the second argument, can therefore be called before SetHandler.
		/// </summary>
		public void Notify(string d, int aa)
		{
			bool ab = eventSink == null;
			if (!ab)
			{
				eventSink.vn(d, aa);
			}
		}

		public void NotifyInfo(string d)
		{
			this.Notify(d, 2);
		}

		public void NotifyWarning(string d)
		{
			this.Notify(d, 3);
		}

		public void ApplyFlag(FileContent d, int aa)
		{
			bool ab = d.D() != aa;
			if (!ab)
			{
				d.o();
			}
			else
			{
				d.y(aa);
			}
		}
	}

}
