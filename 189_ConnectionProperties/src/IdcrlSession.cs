/*
 * Holds the IDCRL and assertion settings of a connection. When the SPOnlineCookie setting is read,
 * it sends one request to an IDCRL service and returns Qu(0) as a string. GetSetting is the single
 * entry point: each named setting either returns a stored value or stores the value carried by the
 * ChannelRequest, and unknown names go to the base class. The request path reads the application
 * URN, endpoint, type and security token fields. Its finally block adds the raw request and
 * response to rawRequest and rawResponse, which the RawRequest and RawResponse settings read back.
 * The parser callbacks are empty and the four writer methods always throw.
 */
using oto2414;
using oto2460;
using oto2500;
namespace ConnectionProperties
{
		internal sealed class IdcrlSession : FeedWriterBase, IProfileEventSink
	{
		private int requestState;

		private NodeList pendingItems;

		private AtomXmlWriter xmlWriter;

		private NsB owner;

		private bool decryptAssertion;

		private string ssoDomain = null;

		private TextBuilder2 rawRequest = null;

		private TextBuilder2 rawResponse = null;

		private int optionValue = 5;

		private string applicationUrn = "";

		private string reserved1 = "";

		private string reserved2 = "";

		private string reserved3 = "";

		private string reserved4 = "";

		private string reserved5 = "";

		private string reserved6 = "";

		private string reserved7 = "";

		private StringList audiences = new StringList();

		private string reserved8 = "";

		private string reserved9 = "";

		private string reserved10 = "";

		private string userRealm = "";

		private string reserved11 = "";

		private string securityToken = "";

		private string nameClaimUri = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";

		private string assertionXPath = "/Assertion";

		private string encryptedAssertionXPath = "/EncryptedAssertion";

		private string idcrlType = "";

		private string idcrlEndPoint = "";

		private string idcrlRootDomain = "";

		private string idcrlPolicy = "";

		/// <summary>
		/// The cast of ac to NsB throws InvalidCastException for any non-null object of another
		/// type. xmlWriter is built with this session as its first argument and receives the same
		/// ae as the base.
		/// </summary>
		public IdcrlSession(object ac, object ae) : base(ac, ae)
		{
			xmlWriter = new AtomXmlWriter(this, ae);
			xmlWriter.Hf(true);
			owner = (NsB)ac;
			pendingItems = new NodeList();
			requestState = 0;
			this.ec(true);
		}

		public string GetApplicationUrn()
		{
			string ac = applicationUrn;
			return ac;
		}

		public string GetUserRealm()
		{
			string ac = this.userRealm;
			return ac;
		}

		public void SetUserRealm(string ac)
		{
			this.userRealm = ac;
		}

		/// <summary>
		/// For each setting, ac.u(name) selects the branch and ac.l() chooses between returning the
		/// current value and taking a new one from ac; taking a value falls through to the final
		/// empty-string return. RawRequest, RawResponse and the four IDCRL_ names store nothing
		/// when ac.l() is false and yield "". AssertionAudienceCount and AssertionAudienceValue are
		/// answered only when ac.l() holds; otherwise they reach base.GetSetting.
		/// </summary>
		protected internal override string GetSetting(ChannelRequest ac)
		{
			string ae;
			bool ag = !ac.u("DecryptAssertion");
			if (!ag)
			{
				ag = !ac.l();
				if (!ag)
				{
					// string.Concat of a bool yields "True" or "False".
					ae = string.Concat(decryptAssertion);
					return ae;
				}
				decryptAssertion = ac.G();
			}
			else
			{
				ag = !ac.u("RawRequest");
				if (!ag)
				{
					ag = !ac.l();
					if (!ag)
					{
						ae = ((rawRequest != null ? rawRequest.i() : null) ?? "");
						return ae;
					}
				}
				else
				{
					ag = !ac.u("RawResponse");
					if (!ag)
					{
						ag = !ac.l();
						if (!ag)
						{
							ae = ((rawResponse != null ? rawResponse.i() : null) ?? "");
							return ae;
						}
					}
					else
					{
						ag = !ac.u("UserRealm");
						if (!ag)
						{
							ag = !ac.l();
							if (!ag)
							{
								ae = (GetUserRealm() ?? "");
								return ae;
							}
							SetUserRealm(ac.t());
						}
						else
						{
							ag = !ac.u("SSODomain");
							if (!ag)
							{
								ag = !ac.l();
								if (!ag)
								{
									// Unlike the other string settings, this returns ssoDomain
									// with no ?? fallback, so it is null until a value has been
									// stored.
									ae = ssoDomain;
									return ae;
								}
								ssoDomain = ac.t();
							}
							else
							{
								ag = !ac.u("IDCRL_Type");
								if (!ag)
								{
									ag = !ac.l();
									if (!ag)
									{
										ae = (idcrlType ?? "");
										return ae;
									}
								}
								else
								{
									ag = !ac.u("IDCRL_EndPoint");
									if (!ag)
									{
										ag = !ac.l();
										if (!ag)
										{
											ae = (idcrlEndPoint ?? "");
											return ae;
										}
									}
									else
									{
										ag = !ac.u("IDCRL_RootDomain");
										if (!ag)
										{
											ag = !ac.l();
											if (!ag)
											{
												ae = (idcrlRootDomain ?? "");
												return ae;
											}
										}
										else
										{
											ag = !ac.u("IDCRL_Policy");
											if (!ag)
											{
												ag = !ac.l();
												if (!ag)
												{
													ae = (idcrlPolicy ?? "");
													return ae;
												}
											}
											else
											{
												ag = !ac.u("SPOnlineCookie");
												if (!ag)
												{
													// This branch does not test ac.l(), so every access
													// to this name sends a new request.
													ae = RequestSpOnlineCookie();
													return ae;
												}
												ag = !ac.u("AssertionXPath");
												if (!ag)
												{
													ag = !ac.l();
													if (!ag)
													{
														ae = assertionXPath;
														return ae;
													}
													assertionXPath = ac.t();
												}
												else
												{
													ag = !ac.u("EncryptedAssertionXPath");
													if (!ag)
													{
														ag = !ac.l();
														if (!ag)
														{
															ae = encryptedAssertionXPath;
															return ae;
														}
														encryptedAssertionXPath = ac.t();
													}
													else
													{
														ag = !ac.u("AssertionAudienceCount") || !ac.l();
														if (!ag)
														{
															ae = string.Concat(audiences.w());
															return ae;
														}
														ag = !ac.u("AssertionAudienceValue") || !ac.l();
														if (!ag)
														{
															// The index comes from ac.H() and is passed to
															// audiences.X as given, with no range check here.
															ae = audiences.X(ac.H());
															return ae;
														}
														ae = base.GetSetting(ac);
														return ae;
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
			ae = "";
			return ae;
		}

		public string GetSecurityToken()
		{
			string ac = securityToken;
			return ac;
		}

		/// <summary>
		/// Throws EdiException 602 before any request when StringUtil.Gp(urn) is true. Returns ""
		/// when QL() is not above zero after the call.
		/// </summary>
		private string RequestSpOnlineCookie()
		{
			string ac = "";
			string ae = this.GetApplicationUrn();
			bool ag = !StringUtil.Gp(ae);
			if (!ag)
			{
				throw new EdiException(602, "Application URN must be set.");
			}
			string text = idcrlEndPoint;
			ag = !StringUtil.Gp(text);
			if (!ag)
			{
				text = "/_vti_bin/idcrl.svc/";
			}
			string text2 = GetSecurityToken();
			// A token wrapped in a wsse:BinarySecurityToken element is cut down. The start is one
			// past the first '>' and the end is the index of the last "</", and both go to
			// StringUtil.k. For "<wsse:BinarySecurityToken>XYZ</wsse:BinarySecurityToken>", the
			// start is 26 and the end is 29.
			ag = !text2.StartsWith("<wsse:BinarySecurityToken", System.StringComparison.Ordinal);
			if (!ag)
			{
				int num = text2.IndexOf('>') + 1;
				text2 = StringUtil.k(text2, num, text2.LastIndexOf("</", System.StringComparison.Ordinal));
			}
			this.eO(EmptyBytes.f);
			Qp(1);
			((EmptyBytes)this).y("utf-8");
			string text3 = this.idcrlType;
			ag = !StringUtil.Gp(text3);
			if (!ag)
			{
				text3 = "BPOSIDCRL";
			}
			// EK receives the type and the token separated by one space, for example "BPOSIDCRL
			// XYZ" when the Gp check on idcrlType selects the default type.
			EK(text3 + " " + text2);
			Ef("");
			try
			{
				// The endpoint path is appended directly to the application URN with no separator
				// inserted.
				this.H(ae + text);
				ag = QL() > 0;
				if (ag)
				{
					ac = Qu(0).ToString();
				}
			}
			finally
			{
				// Runs whether or not this.H throws, so a failed request still leaves its request
				// and response text in the logs.
				this.LogRequest();
				this.LogResponse();
			}
			return ac;
		}

		/// <summary>
		/// rawRequest is created on first use and never recreated here once it exists. Each call
		/// makes three YLb calls on the same builder, the last being a divider line of '=' signs. A
		/// null ede is logged as EmptyBytes.f.
		/// </summary>
		private void LogRequest()
		{
			byte[] ac;

			bool ae = !(this.rawRequest == null);
			if (!ae)
			{
				this.rawRequest = new TextBuilder2();
			}
			ac = ((ede != null) ? (ede) : EmptyBytes.f);
			this.rawRequest.YLb(StringUtil.kX(ac));
			this.rawRequest.YLb(StringUtil.kX(edf.X()));
			this.rawRequest.YLb("\r\n====================\r\n");
		}

		/// <summary>
		/// Same lazy creation as LogRequest. It records Qu(), YQ() and StringUtil.kX of YN(),
		/// separated by CRLF and followed by the same '=' divider.
		/// </summary>
		private void LogResponse()
		{
			bool ac = !(rawResponse == null);
			if (!ac)
			{
				rawResponse = new TextBuilder2();
			}
			rawResponse.YLb(Qu());
			rawResponse.YLb("\r\n");
			rawResponse.YLb(YQ());
			rawResponse.YLb("\r\n");
			rawResponse.YLb(StringUtil.kX(YN()));
			rawResponse.YLb("\r\n====================\r\n");
		}

			/// <summary>
			/// These parser callbacks are empty, so events delivered to this session are dropped.
			/// </summary>
			public void OnStatus(string ac)
		{
		}

		public void OnWarning(string ac)
		{
		}

		public void OnStartElement(string ac, string ae, string ag, bool ai)
		{
		}

		public void OnComment(string ac)
		{
		}

		public void OnAttributes(string ac, string[] ae)
		{
		}

		public void OnEndOfFile(string ac)
		{
		}

		public void OnText(string ac)
		{
		}

		public void OnEvdefen(string ac)
		{
		}

		public void OnProcessingInstruction(string ac, string ae)
		{
		}

		public void OnDeclaration(string ac, string ae, string ag, bool ai)
		{
		}

		public void OnEntityReference(string ac, string ae)
		{
		}

		/// <summary>
		/// Forwards to xmlWriter.HU, the writer built in the constructor.
		/// </summary>
		public void SubmitRequest(string ac)
		{
			xmlWriter.HU(ac);
		}

		/// <summary>
		/// The four writer entry points always throw EdiException -1.
		/// </summary>
		public void WriteStartDocument(string ac)
		{
			throw new EdiException(-1, "not supported.");
		}

		public void WriteEndDocument(string ac)
		{
			throw new EdiException(-1, "not supported.");
		}

		public void WriteRawXml(string ac)
		{
			throw new EdiException(-1, "not supported.");
		}

		public void WriteWhitespace(string ac)
		{
			throw new EdiException(-1, "not supported.");
		}
	}

}
