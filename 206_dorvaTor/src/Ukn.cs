/*
 * Performs one HTTP request for the component, either live through an Fx client configured from
 * the inherited settings, or replayed from a test file named by the "__httptestfile" setting. Qm
 * picks the path. With no test file it builds the method, headers, proxy, authentication and body,
 * sends the request, and stores the response bytes in cov, the decoded text in T and the
 * lowercased headers in P. Otherwise k reads the expected request and a canned response from the
 * file, checks the submitted data against them and fills the same fields. The callback methods
 * forward each event to cpk when it is set, and record status, cookies and other results;
 * multipart bodies share the boundary q and its encoded form cpa, which v creates on first need.
 */
using System;
using System.IO;

namespace dorvaTor {
	internal class Ukn : Ukd, FU
	{
		/// <summary>
		/// Shared by every instance; k compares it with the number of nextdata hops taken, so each
		/// successive replay from a test file follows the chain one line further.
		/// </summary>
		private static int B = 0;
		/// <summary>
		/// User-agent string returned by l and sent by Qm as the UserAgent setting.
		/// </summary>
		protected internal string I;
		private byte[] V;
		/// <summary>
		/// Collects each string passed to RL, in arrival order.
		/// </summary>
		private UBW cpi;
		/// <summary>
		/// Status text, status code and HTTP version (x, defaulting to "1.1") are filled by aJ, aC
		/// and i, and read back by SG, SR and SV.
		/// </summary>
		private string r;
		private int cpj;
		private string x;
		/// <summary>
		/// Event target that every callback forwards to when it is not null; k also feeds it the
		/// replayed response body.
		/// </summary>
		private FU cpk;
		public Ukn()
		{
			I = "EvdeFen Data Provider Engine - www.provider-engine.example - Accepts: gzip";
			V = null;
			cpi = new UBW();
			r = "";
			cpj = 0;
			x = "1.1";
			cpk = null;
		}
		private void v()
		{
			// The boundary is made unique per call by embedding the current tick count; cpa holds
			// the "--"-prefixed delimiter encoded with FF, so it must be rebuilt whenever q
			// changes.
			q = "####MelmeTro.IHttpService." + Convert.ToString(DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
			cpa = Uni.xW("--" + q, this.FF);
		}
		public void k()
		{
			// The separator is chosen from the test file text itself: CRLF if any occurs, else LF,
			// else empty, and an empty separator skips the directive pass below entirely.
			string f = Uni.MM(base.I.oD("__httptestfile"));
			string m = "\r\n";
			if (f.IndexOf("\r\n") <= -1)
			{
				if (f.IndexOf("\n") > -1)
				{
					m = "\n";
				}
				else
				{
					m = "";
				}
			}
			// Defaults are XML request validation, case-sensitive comparison (ah true) and every
			// range unset at -1; aa/ab, ac/ad and af/ag hold 1-based start and end line numbers
			// for response headers, request lines and response lines.
			string t = "xml";
			int aa = -1;
			int ab = -1;
			int ac = -1;
			int ad = -1;
			int af = -1;
			int ag = -1;
			bool ah = true;
			string[] ai = Uni.xM(f, m);
			if (m.Length > 0)
			{
				// aj is the 0-based line being read and ak the number of nextdata hops taken;
				// directives from every visited line accumulate, with later lines overwriting
				// earlier values.
				int aj = 0;
				int ak = 0;
				while (true)
				{
					if (!(aj < ai.Length))
					{
						// aj comes from a 1-based nextdata value, so a nextdata number past the
						// end of the file ends up here.
						throw new UnQ("The working line: " + aj + " is greater than file lines.");
					}
					int al = -1;
					// Each line holds pipe-separated directives; prefixes are matched
					// case-insensitively, but values keep their case.
					string[] an = Uni.xV(ai[aj], '|');
					for (int ao = 0; ao < an.Length; ao++)
					{
						an[ao] = an[ao].Trim();
						string ap;
						if (an[ao].ToLower().StartsWith("requestlines="))
						{
							an[ao] = an[ao].Substring(13);
							// A range needs a comma after at least one character:
							// "requestlines=3,7" gives ac=3 and ad=7, while a value with no comma
							// or a leading comma leaves both unset.
							if (an[ao].IndexOf(",") > 0 && an[ao].IndexOf(",") < an[ao].Length)
							{
								ac = Uni.MS(an[ao].Substring(0, an[ao].IndexOf(",")));
								ad = Uni.MS(an[ao].Substring(an[ao].IndexOf(",") + 1));
							}
						}
						else
						{
							if (an[ao].ToLower().StartsWith("responselines="))
							{
								an[ao] = an[ao].Substring(14);
								if (an[ao].IndexOf(",") > 0 && an[ao].IndexOf(",") < an[ao].Length)
								{
									af = Uni.MS(an[ao].Substring(0, an[ao].IndexOf(",")));
									ag = Uni.MS(an[ao].Substring(an[ao].IndexOf(",") + 1));
								}
							}
							else
							{
								if (an[ao].ToLower().StartsWith("responseheaders="))
								{
									an[ao] = an[ao].Substring(16);
									if (an[ao].IndexOf(",") > 0 && an[ao].IndexOf(",") < an[ao].Length)
									{
										aa = Uni.MS(an[ao].Substring(0, an[ao].IndexOf(",")));
										ab = Uni.MS(an[ao].Substring(an[ao].IndexOf(",") + 1));
									}
								}
								else
								{
									if (an[ao].ToLower().StartsWith("validaterequest="))
									{
										t = an[ao].Substring(16);
									}
									else
									{
										// Turns off ah, which u and W receive as their
										// case-sensitivity flag.
										if (an[ao].ToLower().Equals("caseinsensitive"))
										{
											ah = false;
										}
										else
										{
											// nextdata names the 1-based line to visit next; when
											// it is absent al stays -1 and the loop ends after
											// this line.
											if (an[ao].ToLower().StartsWith("nextdata="))
											{
												al = Uni.MS(an[ao].Substring(9));
											}
											else
											{
												if (an[ao].ToLower().StartsWith("validateurl="))
												{
													ap = an[ao].Substring(12);
													// The URL check is an exact string comparison with
													// a.
													if (!ap.Equals(a))
													{
														throw new UnQ("The submitted url does not match the expected url.\r\nSubmitted " + a + ".\r\nExpected " + ap);
													}
												}
												else
												{
													if (an[ao].ToLower().StartsWith("validatehttpmethod="))
													{
														ap = an[ao].Substring(19);
														if (!UlQ.N(ap, this.o))
														{
															string[] bk = new string[5];
															bk[0] = "The submitted method does not match the expected method. Submitted ";
															bk[1] = this.o;
															bk[2] = ". Expected ";
															bk[3] = ap;
															bk[4] = ".";
															throw new UnQ(string.Concat(bk));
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
					if (al == -1)
					{
						break;
					}
					if (ak == B)
					{
						B++;
						break;
					}
					ak++;
					// Converts the 1-based nextdata number to a 0-based index.
					aj = al - 1;
				}
			}
			string ar = "";
			string a1 = "";
			bool at = false;
			if (ad > -1 || ac > -1)
			{
				at = true;
				if (ad > ac - 1 && ac - 1 > -1 && ad <= ai.Length)
				{
					int ao;
					for (ao = ac - 1; ao < ad; ao++)
					{
						ar = ar + ai[ao] + "\r\n";
					}
				}
				else
				{
					throw new UnQ("There is a problem with the test. Please make sure the RequestLines are set properly.");
				}
			}
			if (ab > -1 || aa > -1)
			{
				if (ab > aa - 1 && aa - 1 > -1 && ab <= ai.Length)
				{
					int ao;
					for (ao = aa - 1; ao < ab; ao++)
					{
						string au = ai[ao];
						// Each header line must contain ": ". The name before it is stored
						// lowercased in P with the text after it as the value, and any failure
						// while splitting becomes a ResponseHeaders error.
						try
						{
							string aw = UlQ.I(au, 0, au.IndexOf(": "));
							string ax = UlQ.y(au, au.IndexOf(": ") + 2);
							P.d(aw.ToLower(), ax);
						}
						catch (Exception)
						{
							throw new UnQ("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
						}
					}
				}
				else
				{
					throw new UnQ("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
				}
			}
			if (ag > -1 || af > -1)
			{
				if (ag > af - 1 && af - 1 > -1 && ag <= ai.Length)
				{
					int ao;
					for (ao = af - 1; ao < ag; ao++)
					{
						a1 = a1 + ai[ao] + "\r\n";
					}
				}
				else
				{
					throw new UnQ("There is a problem with the test. Please make sure the ResponseLines are set properly.");
				}
			}
			if (at)
			{
				// A request range means postdata is expected, so an empty base.r fails before any
				// comparison.
				if (Uni.MB(base.r))
				{
					throw new UnQ("Component failed to submit postdata when postdata was expected.");
				}
				// validaterequest is matched case-insensitively. xml parses both texts with Fi and
				// walks them from the root in u, json does the same with FB and W, text compares
				// trimmed strings, and any other value throws.
				if (t.ToLower().Equals("xml"))
				{
					Fi bi = new Fi();
					Fi bb = new Fi();
					bi.I("ResolveXPathOnSet=false");
					bb.I("ResolveXPathOnSet=false");
					bi.s(base.r);
					bb.s(ar);
					bi.l("/[1]");
					bb.l("/[1]");
					u(bi, bb, ah);
				}
				else
				{
					if (t.ToLower().Equals("json"))
					{
						FB bc = new FB();
						FB bd = new FB();
						bc.l(base.r);
						bd.l(ar);
						bc.g("/");
						bd.g("/");
						W(bc, bd, ah);
					}
					else
					{
						if (t.ToLower().Equals("text"))
						{
							if (!ar.Trim().Equals(base.r.Trim()))
							{
								throw new UnQ("The submitted request text does not match the expected request text.");
							}
						}
						else
						{
							throw new UnQ("Unable to validate a request of type " + t + ". Only XML, JSON, and TEXT are currently supported.");
						}
					}
				}
			}
			// The canned response lines become the response text and its bytes, the same fields
			// the live path sets.
			T = a1;
			cov = Uni.lV(a1);
			if (cpk != null)
			{
				int bf = 0;
				// The body reaches cpk in pieces of at most 1024 bytes: for 2500 bytes ao goes 0,
				// 1024, 2048, 2500, giving chunks of 1024, 1024 and 452 bytes.
				for (int ao = 0; ao < cov.Length; )
				{
					bf = ao;
					ao += ao + 1024 < cov.Length ? 1024 : cov.Length - ao;
					byte[] bg = new byte[ao - bf];
					for (int bh = 0; bh < bg.Length; bh++)
					{
						bg[bh] = cov[bf + bh];
					}
					cpk.C(1, ao - bf, 10, bg);
				}
			}
		}
		/// <summary>
		/// Recursively compares the current element of actual f with expected m; t true means names
		/// and prefixes must match in case, and false compares them lowercased. Attribute values
		/// and element text always compare exactly, and an expected text of "*" accepts any value.
		/// Children and attributes are compared by position, so their order must match too.
		/// </summary>
		private void u(Fi f, Fi m, bool t)
		{
			if ((!t && !m.l().ToLower().Equals(f.l().ToLower())) || (t && !m.l().Equals(f.l())))
			{
				throw new UnQ("Element names do not match. Expected " + m.l() + " but found " + f.l());
			}
			if ((!t && !m.E().ToLower().Equals(f.E().ToLower())) || (t && !m.E().Equals(f.E())))
			{
				throw new UnQ(string.Concat(new string[]
				{
					"Prefixes do not match. For element ",
					m.l(),
					" expected prefix ",
					m.E(),
					" but found ",
					f.E()
				}));
			}
			if (m.f() != f.f())
			{
				throw new UnQ("Children count does not match for element " + m.l() + ".");
			}
			if (m.y() != f.y())
			{
				throw new UnQ("Attribute count does not match for element " + m.l() + ".");
			}
			for (int aa = 0; aa < m.y(); aa++)
			{
				if ((!t && !m.M(aa).ToLower().Equals(f.M(aa).ToLower())) || (t && !m.M(aa).Equals(f.M(aa))))
				{
					throw new UnQ(string.Concat(new string[]
					{
						"Attributes do not match for element ",
						m.l(),
						". Expected attribute named ",
						m.M(aa),
						" but instead found ",
						f.M(aa),
						"."
					}));
				}
				if ((!t && !m.j(aa).ToLower().Equals(f.j(aa).ToLower())) || (t && !m.j(aa).Equals(f.j(aa))))
				{
					throw new UnQ(string.Concat(new string[]
					{
						"Attribute prefixes do not match for element ",
						m.l(),
						" attribute ",
						m.M(aa),
						". Expected prefix ",
						m.j(aa),
						" but instead found ",
						f.j(aa),
						"."
					}));
				}
				if (!m.y(aa).Equals(f.y(aa)))
				{
					throw new UnQ(string.Concat(new string[]
					{
						"Attribute values do not match for element ",
						m.l(),
						" attribute ",
						m.M(aa),
						". Expected value ",
						m.y(aa),
						" but instead found ",
						f.y(aa),
						"."
					}));
				}
			}
			if (m.yH() != "*" && !m.yH().Equals(f.yH()))
			{
				throw new UnQ(string.Concat(new string[]
				{
					"Element values do not match. Expected element ",
					m.l(),
					" to have value ",
					m.yH(),
					", but instead found ",
					f.yH(),
					"."
				}));
			}
			// Moves both cursors to the same 1-based child path under the saved path ab, recurses,
			// then restores ab; without the restore, m.W() would return the child path and each
			// sibling would be looked up inside the previous one.
			for (int aa = 0; aa < m.f(); aa++)
			{
				string ab = m.W();
				Fi expectedNode = m;
				object[] array = new object[4];
				array[0] = ab;
				array[1] = "/[";
				array[2] = aa + 1;
				array[3] = "]";
				expectedNode.l(string.Concat(array));
				Fi actualNode = f;
				array = new object[4];
				array[0] = ab;
				array[1] = "/[";
				array[2] = aa + 1;
				array[3] = "]";
				actualNode.l(string.Concat(array));
				u(f, m, t);
				m.l(ab);
				f.l(ab);
			}
		}
		/// <summary>
		/// JSON counterpart of u using FB: t affects only the name check, values always compare
		/// exactly with no wildcard, and children are matched by position.
		/// </summary>
		private void W(FB f, FB m, bool t)
		{
			if ((!t && !m.M().ToLower().Equals(f.M().ToLower())) || (t && !m.M().Equals(f.M())))
			{
				throw new UnQ("Element names do not match. Expected " + m.M() + " but found " + f.M());
			}
			if (m.g() != f.g())
			{
				throw new UnQ("Children count does not match for element " + m.M() + ".");
			}
			if (!m.l().Equals(f.l()))
			{
				throw new UnQ(string.Concat(new string[]
				{
					"Element values do not match. Expected element ",
					m.M(),
					" to have value ",
					m.l(),
					", but instead found ",
					f.l(),
					"."
				}));
			}
			// Uses the same save, descend and restore of the cursor path as u.
			for (int aa = 0; aa < m.g(); aa++)
			{
				string ab = m.y();
				FB expectedNode = m;
				object[] array = new object[4];
				array[0] = ab;
				array[1] = "/[";
				array[2] = aa + 1;
				array[3] = "]";
				expectedNode.g(string.Concat(array));
				FB actualNode = f;
				array = new object[4];
				array[0] = ab;
				array[1] = "/[";
				array[2] = aa + 1;
				array[3] = "]";
				actualNode.g(string.Concat(array));
				W(f, m, t);
				m.g(ab);
				f.g(ab);
			}
		}
		/// <summary>
		/// Sends a live request when no "__httptestfile" setting is present, and otherwise replays
		/// it through k. Settings are pushed into fx first, then the method-specific body, then a
		/// single send whose outcome is logged and whose client is disposed in finally.
		/// </summary>
		protected internal override void Qm()
		{
			if (Uni.MB(base.I.oD("__httptestfile")))
			{
				Fx fx = new Fx(this);
				fx.Mr("OutBufferSize=0x10100");
				fx.Mr("InBufferSize=0x10100");
				fx.Mr("SynchronizeEvents=false");
				fx.Mr("SSLIncludeCertChain=True");
				bool flag = Uni.l(base.I.oD("UsePlatformHTTP"), false);
				if (flag)
				{
					fx.Mr("UsePlatformHTTPClient=true");
				}
				if (cph)
				{
					fx.Mr("UseManagedSecurityAPI=true");
				}
				fx.r(true);
				fx.Mr("UserAgent=" + l());
				if (!Uni.MB(cpc))
				{
					fx.Mr("RecordToFile=\"" + cpc + "\"");
				}
				if (!Uni.MB(Fn))
				{
					fx.Mr("Authorization=\"" + Fn + "\"");
				}
				// Each entry of base.J is passed unchanged to fx.Mr after the fixed settings
				// above.
				if (base.J != null && base.J.Length > 0)
				{
					for (int m = 0; m < base.J.Length; m++)
					{
						fx.Mr(base.J[m]);
					}
				}
				// Results of any earlier request are dropped before sending: T is cleared and cox
				// (cookies) and P (headers) get fresh maps.
				T = null;
				cox = new UBn();
				P = new UBn();
				fx.MJ(a);
				// Auth scheme names are matched through UlQ.N and mapped to codes: basic 0, digest
				// 1, none 3, ntlm 4, negotiate 5; an unrecognized name leaves fx unchanged.
				if (!Uni.MB(base.l))
				{
					if (UlQ.N(base.l, "basic"))
					{
						fx.q(0);
					}
					else
					{
						if (UlQ.N(base.l, "digest"))
						{
							fx.q(1);
						}
						else
						{
							if (UlQ.N(base.l, "none"))
							{
								fx.q(3);
							}
							else
							{
								if (UlQ.N(base.l, "ntlm"))
								{
									fx.q(4);
								}
								else
								{
									if (UlQ.N(base.l, "negotiate"))
									{
										fx.q(5);
									}
								}
							}
						}
					}
				}
				if (!Uni.MB(base.u))
				{
					fx.Mr("KerberosSPN=\"" + base.u + "\"");
				}
				// A POST set to send its form as a query string goes out as GET, with N(h)
				// appended to a after "?"; o is rewritten here so that the body switch below takes
				// the get branch.
				if (UlQ.N(o, "post") && (!Uni.MB(Z) && UlQ.N(Z, "querystring")))
				{
					o = "get";
					fx.MJ(a + "?" + N(h));
				}
				fx.Mr("HTTPVersion=" + cpb);
				// Errors from opening Fp are rethrown as UnQ carrying only the message.
				if (Fp != null)
				{
					Stream stream = null;
					try
					{
						stream = Uni.b(base.I, Fp);
					}
					catch (Exception ex)
					{
						throw new UnQ(ex.Message);
					}
					fx.ML(stream);
				}
				if (cow)
				{
					fx.E(1);
				}
				else
				{
					fx.E(0);
				}
				// Each entry of cot is passed to fx.k as a name and value pair.
				if (cot != null && cot.d() > 0)
				{
					var e = cot.r();
					while (e.oT())
					{
						string text = (string)e.oB();
						fx.k(text, (string)cot.s(text));
					}
				}
				// Headers in b are joined as "Name: value" lines separated by CRLF, and an empty
				// value is written as two quote characters.
				if (b != null && b.d() > 0)
				{
					Ull ull = new Ull();
					UBl headerEnumerator = b.r();
					while (headerEnumerator.oT())
					{
						string text = (string)headerEnumerator.oB();
						string text2 = (string)b.s(text);
						ull.SU(text);
						ull.SU(": ");
						if (Uni.MB(text2))
						{
							ull.SU("\"\"");
						}
						else
						{
							ull.SU(text2);
						}
						ull.SU("\r\n");
					}
					// ull.j() - 2 drops the trailing CRLF, so "A: 1\r\nB: 2\r\n" becomes "A:
					// 1\r\nB: 2".
					fx.Vf(ull.ToString().Substring(0, ull.j() - 2));
				}
				if (!Uni.MB(base.W))
				{
					fx.Vr(base.W);
				}
				fx.MM(g);
				if (!Uni.MB(cpe))
				{
					fx.MV(cpe);
				}
				if (!Uni.MB(F))
				{
					fx.MU(F);
				}
				if (!Uni.MB(X))
				{
					fx.VA(X);
				}
				// When n is "true" the proxy block below is skipped, because the G branch also
				// requires n not to be "true".
				if (n.Equals("true"))
				{
					fx.Mr("RaiseProxyReadErrors=false");
					fx.VI(true);
				}
				// Proxy scheme names map to basic 0, digest 1, proprietary 2, none 3, ntlm 4,
				// negotiate 5, and the SZ mode maps auto 0, always 1, never 2, tunnel 3.
				if (!Uni.MB(G) && !n.Equals("true"))
				{
					fx.v(G, base.V);
					string text3 = Si();
					if (!Uni.MB(text3))
					{
						if (UlQ.N(text3, "basic"))
						{
							fx.Vy(0);
						}
						else
						{
							if (UlQ.N(text3, "digest"))
							{
								fx.Vy(1);
							}
							else
							{
								if (UlQ.N(text3, "proprietary"))
								{
									fx.Vy(2);
								}
								else
								{
									if (UlQ.N(text3, "none"))
									{
										fx.Vy(3);
									}
									else
									{
										if (UlQ.N(text3, "ntlm"))
										{
											fx.Vy(4);
										}
										else
										{
											if (UlQ.N(text3, "negotiate"))
											{
												fx.Vy(5);
											}
										}
									}
								}
							}
						}
					}
					if (!Uni.MB(base.k))
					{
						fx.MG(base.k);
					}
					if (!Uni.MB(S))
					{
						fx.VO(S);
					}
					string text4 = Sn();
					if (!Uni.MB(text4))
					{
						fx.Mr("ProxyAuthorization=" + text4);
					}
					string text5 = SZ();
					if (UlQ.N(text5, "auto"))
					{
						fx.VE(0);
					}
					else
					{
						if (UlQ.N(text5, "always"))
						{
							fx.VE(1);
						}
						else
						{
							if (UlQ.N(text5, "never"))
							{
								fx.VE(2);
							}
							else
							{
								if (UlQ.N(text5, "tunnel"))
								{
									fx.VE(3);
								}
							}
						}
					}
				}
				// Configured only when QX() is non-empty; the QR type maps none 0, tunnel 1,
				// socks4 2, socks5 3, and fx.O and fx.y are set only when QG() is non-empty.
				string text6 = QX();
				if (!Uni.MB(text6))
				{
					fx.v();
					fx.d(QX());
					fx.I(Qa());
					string text7 = QG();
					if (!Uni.MB(text7))
					{
						fx.O(text7);
						fx.y(QV());
					}
					string text8 = QR();
					if (UlQ.N(text8, "none"))
					{
						fx.A(0);
					}
					else
					{
						if (UlQ.N(text8, "tunnel"))
						{
							fx.A(1);
						}
						else
						{
							if (UlQ.N(text8, "socks4"))
							{
								fx.A(2);
							}
							else
							{
								if (UlQ.N(text8, "socks5"))
								{
									fx.A(3);
								}
							}
						}
					}
				}
				// base.r encoded with FF is the body for PATCH and PUT, and the first choice for a
				// plain POST.
				byte[] array = Uni.xW(base.r, FF);
				if (UlQ.N(o, "patch"))
				{
					fx.VM("PATCH");
					fx.f(cou);
					fx.Vd(array);
				}
				else
				{
					if (UlQ.N(o, "put"))
					{
						fx.VM("PUT");
						fx.f(cou);
						fx.Vd(array);
					}
					else
					{
						if (UlQ.N(o, "post"))
						{
							fx.f(cou);
							if (UlQ.N(Z, "querystring"))
							{
								fx.MJ(a + "?" + N(h));
								fx.VM("GET");
							}
							else
							{
								// The body is LF, "--q", LF, then each form part from s(h), each
								// already ending in LF "--q" LF; the final LF is then overwritten
								// and "--" LF appended. With one field this gives
								// "\n--q\n<part>\n--q--\n".
								if (UlQ.N(Z, "multipartformdata"))
								{
									if (Uni.MB(q))
									{
										v();
									}
									fx.VM("POST");
									fx.f("multipart/form-data; boundary=\"" + q + "\"");
									array = new byte[1];
									array[0] = 10;
									int num = array.Length;
									array = W(array, array.Length + cpa.Length + 1);
									H(cpa, array, num);
									array[array.Length - 1] = 10;
									byte[] array2 = Uni.xW(s(h), FF);
									num = array.Length;
									array = W(array, array.Length + array2.Length);
									H(array2, array, num);
									int last = array.Length;
									array = W(array, last + 2);
									array[last - 1] = 45;
									array[last] = 45;
									array[last + 1] = 10;
									fx.Vd(array);
								}
								else
								{
									fx.VM("POST");
									// When base.r gives no bytes, the form values rendered by N(h)
									// become the body.
									if (array == null || array.Length == 0)
									{
										array = Uni.xW(N(h), FF);
									}
									// The content type falls back to url-encoded form data when
									// none is set, or when the one left on fx is a multipart type
									// carrying this class's own boundary prefix.
									string text9 = fx.W();
									if (Uni.MB(text9)
									|| text9.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService."))
									{
										fx.f("application/x-www-form-urlencoded");
									}
									fx.Vd(array);
								}
							}
						}
						else
						{
							if (UlQ.N(o, "get"))
							{
								fx.VM("GET");
							}
							else
							{
								if (UlQ.N(o, "delete"))
								{
									fx.VM("DELETE");
								}
								else
								{
									// Uses the same layout as the multipart POST without the
									// leading LF: "--q" LF, the form parts when coz is non-empty,
									// the file parts gathered in coy by RS, and the closing "--".
									if (UlQ.N(o, "upload"))
									{
										if (Uni.MB(q))
										{
											v();
										}
										fx.VM("POST");
										fx.f("multipart/form-data; boundary=\"" + q + "\"");
										byte[] array3 = new byte[0];
										array3 = W(array3, cpa.Length + 1);
										H(cpa, array3, 0);
										array3[cpa.Length] = 10;
										if (coz != null && coz.Length > 0)
										{
											int num = array3.Length;
											byte[] array4 = Uni.xW(s(h), FF);
											array3 = W(array3, array3.Length + array4.Length);
											H(array4, array3, num);
										}
										if (coy != null && coy.Length > 0)
										{
											int num = array3.Length;
											array3 = W(array3, array3.Length + coy.Length);
											H(coy, array3, num);
										}
										int last = array3.Length;
										array3 = W(array3, last + 2);
										array3[last - 1] = 45;
										array3[last] = 45;
										array3[last + 1] = 10;
										fx.Vd(array3);
									}
								}
							}
						}
					}
				}
				try
				{
					// get and head use their own send calls and put uses Mq; every other value,
					// including post, patch, delete and upload, goes through Mh with the verb
					// already set by VM.
					fx.MX(0L);
					if (!Uni.MB(FM))
					{
						Udy.M(FM).t(2, "[Request] {0} {1}", new string[]
						{
							o.ToUpper(),
							fx.y()
						});
					}
					if (UlQ.N(o, "get"))
					{
						fx.MK(fx.y());
					}
					else
					{
						if (UlQ.N(o, "head"))
						{
							fx.MT(fx.y());
						}
						else
						{
							if (UlQ.N(o, "put"))
							{
								fx.Mq(fx.y());
							}
							else
							{
								fx.Mh(fx.y());
							}
						}
					}
					// Set-Cookie lines are kept out of P, because cookies reach cox through the Y
					// callback instead; header lines without ": " are ignored.
					cov = fx.r();
					string[] array5 = Uni.xM(fx.d(), "\r\n");
					for (int m = 0; m < array5.Length; m++)
					{
						string text = array5[m];
						if (text.IndexOf(": ") > -1)
						{
							string ago = UlQ.y(text, text.IndexOf(": ") + 2);
							text = UlQ.I(text, 0, text.IndexOf(": "));
							if (!UlQ.N(text, "Set-Cookie"))
							{
								P.d(text.ToLower(), ago);
							}
						}
					}
					// The body text is decoded with the charset from the Content-Type header,
					// falling back to FF when that charset fails or none is given; "text/html;
					// charset=utf-8" decodes with "utf-8".
					string text10 = N(SY());
					if (!Uni.MB(text10))
					{
						try
						{
							T = Uni.xQ(cov, text10);
						}
						catch (Exception)
						{
							T = Uni.xQ(cov, FF);
						}
					}
					else
					{
						T = Uni.xQ(cov, FF);
					}
				}
				catch (Exception ex2)
				{
					// On failure, whatever bytes fx holds are still decoded into T before the
					// exception is wrapped, so an error body stays readable.
					T = Uni.xQ(fx.r(), FF);
					throw new UnQ(ex2);
				}
				finally
				{
					// Logging runs in finally so failed requests are logged too. Authorization and
					// Proxy-Authorization values in the sent headers are masked, and raw bodies
					// are added only when cpd is set or cpf is at least 4.
					if (!Uni.MB(FM))
					{
						Udy.M(FM).t(2, "[Response] {0}", new string[]
						{
							fx.s()
						});
						Ull ull2 = new Ull();
						if (!Uni.MB(cpg))
						{
							ull2.SU("\t[Connection: ").SU(cpg).SU("]\t");
						}
						ull2.SU("[Request]\r\n[HTTP Headers]\r\n");
						ull2.SU("HTTP Auth Scheme: ").SU(fx.t());
						ull2.SU("\r\nUser: ").SU(fx.x());
						ull2.SU("\r\nPassword: ").SU(Uni.N(fx.j(), ".", "*")).SU("\r\n");
						// Scheme code 4 is the one Qm assigns for "ntlm". With no user and
						// password, the log notes the credential cache, and a 401 recorded in cpj
						// adds a further note.
						if (fx.t() == 4 && Uni.MB(fx.x()) && Uni.MB(fx.j()))
						{
							ull2.SU("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
							if (cpj == 401)
							{
								ull2.SU("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
							}
						}
						ull2.SU(MaskAuthorization(fx.Mr("SentHeaders")));
						if (cpd || cpf >= 4)
						{
							byte[] array6 = fx.q();
							if (array6 != null)
							{
								ull2.SU(Uni.lB(array6));
							}
						}
						ull2.SU("\r\n");
						Udy.M(FM).g(3, ull2.ToString());
						ull2.E(0);
						if (!Uni.MB(cpg))
						{
							ull2.SU("\t[Connection: " + cpg + "]\t");
						}
						ull2.SU("[Response]\r\n[HTTP Headers]\r\n").SU(fx.s()).SU("\r\n").SU(fx.d());
						if (cpd || cpf >= 4)
						{
							byte[] array7 = fx.r();
							if (array7 != null)
							{
								ull2.SU(Uni.lB(array7));
							}
						}
						Udy.M(FM).g(3, ull2.ToString());
					}
					fx.Dispose();
				}
			}
			else
			{
				k();
			}
		}
		/// <summary>
		/// Replaces the value of every Authorization and Proxy-Authorization line, matched
		/// case-insensitively on the trimmed name, and keeps the name and colon: "Authorization:
		/// Basic abc" becomes "Authorization: ********". Null or empty input comes back as is, and
		/// lines with no colon or a leading colon pass through.
		/// </summary>
		private static string MaskAuthorization(string headers)
		{
			if (string.IsNullOrEmpty(headers))
			{
				return headers;
			}
			string[] lines = headers.Split(new string[] { "\r\n" }, StringSplitOptions.None);
			for (int i = 0; i < lines.Length; i++)
			{
				int colon = lines[i].IndexOf(':');
				if (colon > 0)
				{
					string name = lines[i].Substring(0, colon).Trim();
					if (name.Equals("Authorization", StringComparison.OrdinalIgnoreCase) || name.Equals("Proxy-Authorization", StringComparison.OrdinalIgnoreCase))
					{
						lines[i] = lines[i].Substring(0, colon + 1) + " ********";
					}
				}
			}
			return string.Join("\r\n", lines);
		}
		/// <summary>
		/// Takes the first ';'-separated piece that starts with "charset" in any case and splits
		/// into exactly two parts on "=", and returns its trimmed value. "text/html; charset=utf-8"
		/// gives "utf-8"; null, empty or no such piece gives "".
		/// </summary>
		public string N(string f)
		{
			string result = "";
			if (f != null && f != "")
			{
				string[] array = UlQ.j(f, ";");
				for (int m = 0; m < array.Length; m++)
				{
					string text = array[m].Trim();
					if (text.ToLower().StartsWith("charset"))
					{
						string[] array2 = UlQ.j(text, "=");
						if (array2.Length == 2)
						{
							result = array2[1].Trim();
							break;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Builds the status line from x, cpj and r, such as "HTTP/1.1 200 OK"; SR returns the same
		/// text.
		/// </summary>
		public override string SG()
		{
			int num;
			Ull ull = new Ull();
			ull.SU("HTTP/");
			ull.SU(x);
			ull.SU(" ");
			num = cpj;
			ull.SU((object)num);
			ull.SU(" ");
			ull.SU(r);
			return ull.ToString();
		}
		public override string SR()
		{
			int num;
			Ull ull = new Ull();
			ull.SU("HTTP/");
			ull.SU(x);
			ull.SU(" ");
			num = cpj;
			ull.SU((object)num);
			ull.SU(" ");
			ull.SU(r);
			return ull.ToString();
		}
		public override int SV()
		{
			int result = cpj;
			return result;
		}
		/// <summary>
		/// Reads the lowercased "content-type" key that both paths store in P; a missing or
		/// non-string value yields null.
		/// </summary>
		public override string SY()
		{
			object obj = P.s("content-type");
			string result;
			if (obj is string)
			{
				result = (string)obj;
			}
			else
			{
				result = null;
			}
			return result;
		}
		public override string So()
		{
			string result = T;
			return result;
		}
		public override byte[] SS()
		{
			byte[] result = cov;
			return result;
		}
		/// <summary>
		/// Re-encodes T with FF instead of returning cov, so the stream holds the decoded text, not
		/// the raw response bytes.
		/// </summary>
		public override Stream SQ()
		{
			Stream result;
			if (T != null)
			{
				result = new MemoryStream(Uni.xW(T, FF));
			}
			else
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Renders each entry of f as a form-data part: disposition header, blank line, the value
		/// passed through Uni.MG, LF, the boundary cpa and LF. The boundary is created here if
		/// missing, so the part delimiters and the content-type boundary are the same string.
		/// </summary>
		private string s(UBn f)
		{
			Ull ull = new Ull();
			UBl ubl = f.r();
			while (ubl.oT())
			{
				string text = (string)ubl.oB();
				string str = "Content-Disposition: form-data; name=\"" + text + "\"\n\n";
				if (Uni.MB(q))
				{
					v();
				}
				ull.SU(str);
				ull.SU(Uni.MG((string)f.s(text)));
				ull.SU('\n');
				ull.SU(Uni.xQ(cpa, FF));
				ull.SU('\n');
			}
			return ull.ToString();
		}
		/// <summary>
		/// Appends one file part to coy. The file is read by name; when it cannot be read, the part
		/// is removed again and the error is raised. The part ends with LF, the boundary, and LF.
		/// </summary>
		public override void RS(string f, string m)
		{
			string str = m;
			string str2 = f;
			string s = "Content-Disposition: form-data; name=\"" + str2 + "\"; filename=\"" + str + "\"\nContent-Type: application/octet-stream\n\n";
			// num marks the length of coy before this part, so a failed file read can truncate coy
			// back to it.
			int num = coy.Length;
			if (Uni.MB(q))
			{
				v();
			}
			byte[] array = Uni.xW(s, FF);
			coy = W(coy, coy.Length + array.Length);
			H(array, coy, num);
			byte[] array2 = new byte[0];
			try
			{
				array2 = Uni.M(base.I, str);
			}
			catch (Exception ex)
			{
				coy = W(coy, num);
				throw new UnQ(ex);
			}
			num = coy.Length;
			coy = W(coy, coy.Length + array2.Length);
			H(array2, coy, num);
			num = coy.Length;
			coy = W(coy, coy.Length + cpa.Length + 2);
			coy[num] = 10;
			H(cpa, coy, num + 1);
			coy[cpa.Length + num + 1] = 10;
		}
		/// <summary>
		/// Forwards first, then records the status code and text that SG, SR and SV report.
		/// </summary>
		public void aJ(int f, string m)
		{
			if (cpk != null)
			{
				cpk.aJ(f, m);
			}
			cpj = f;
			r = m;
		}
		public void w(string f, int m, string t)
		{
			if (cpk != null)
			{
				cpk.w(f, m, t);
			}
		}
		public void ae(int f, string m)
		{
			if (cpk != null)
			{
				cpk.ae(f, m);
			}
		}
		public void RT(int f)
		{
			if (cpk != null)
			{
				cpk.RT(f);
			}
		}
		public void aC(int f, string m)
		{
			if (cpk != null)
			{
				cpk.aC(f, m);
			}
			// Keeps the status only when Uni.u() returns false.
			if (!Uni.u())
			{
				cpj = f;
				r = m;
			}
		}
		public void am(string f, string m)
		{
			if (cpk != null)
			{
				cpk.am(f, m);
			}
		}
		/// <summary>
		/// When cow is set (the flag Qm passes to fx as E(1)), this sets m[0] and empties the
		/// header and cookie maps, so values gathered before this event do not mix with those that
		/// follow.
		/// </summary>
		public void aP(string f, bool[] m)
		{
			if (cpk != null)
			{
				cpk.aP(f, m);
			}
			if (cow)
			{
				m[0] = true;
				P.Clear();
				cox.Clear();
			}
		}
		/// <summary>
		/// The cookie text is the value followed by each non-empty attribute: value "abc" with path
		/// "/" and secure gives "abc; path=/; secure". The first cookie of a name is stored as a
		/// string, a second turns the entry into a UBW list holding both, and later ones are
		/// appended.
		/// </summary>
		public void Y(string f, string m, string t, string aa, string ab, bool ac)
		{
			if (cpk != null)
			{
				cpk.Y(f, m, t, aa, ab, ac);
			}
			string text = m;
			if (!Uni.MB(t))
			{
				text = text + "; expires=" + t;
			}
			if (!Uni.MB(aa))
			{
				text = text + "; domain=" + aa;
			}
			if (!Uni.MB(ab))
			{
				text = text + "; path=" + ab;
			}
			if (ac)
			{
				text += "; secure";
			}
			if (cox.ContainsKey(f))
			{
				if (cox.s(f) is UBW)
				{
					((UBW)cox.s(f)).Add(text);
				}
				else
				{
					UBW ubw = new UBW();
					ubw.Add((string)cox.s(f));
					ubw.Add(text);
					cox.x(f);
					cox.d(f, ubw);
				}
			}
			else
			{
				cox.d(f, text);
			}
		}
		/// <summary>
		/// Stores the HTTP version, status code and text, all read later by SG, SR and SV.
		/// </summary>
		public void i(string f, int m, string t)
		{
			if (cpk != null)
			{
				cpk.i(f, m, t);
			}
			x = f;
			cpj = m;
			r = t;
		}
		public void RD(int f)
		{
			if (cpk != null)
			{
				cpk.RD(f);
			}
		}
		public void C(int f, long m, int t, byte[] aa)
		{
			if (cpk != null)
			{
				cpk.C(f, m, t, aa);
			}
		}
		public void RL(string f)
		{
			if (cpk != null)
			{
				cpk.RL(f);
			}
			cpi.Add(f);
		}
		/// <summary>
		/// A failure inside Uky.H is ignored and leaves ab[0] as passed in; the result is set
		/// before cpk sees ab, so the forwarded call receives the updated value.
		/// </summary>
		public void J(byte[] f, string m, string t, string aa, bool[] ab)
		{
			try
			{
				ab[0] = Uky.H(base.I, f, ab[0]);
			}
			catch (Exception)
			{
			}
			if (cpk != null)
			{
				cpk.J(f, m, t, aa, ab);
			}
			V = f;
			Fl = t;
			Fu = m;
		}
		/// <summary>
		/// Returns a new array of length m holding f's first bytes, truncated or zero-padded:
		/// W([1,2,3], 5) gives [1,2,3,0,0] and W([1,2,3], 2) gives [1,2]. Callers grow a buffer
		/// with it before H writes into the new room.
		/// </summary>
		public byte[] W(byte[] f, int m)
		{
			byte[] array = new byte[m];
			int num = (m < f.Length) ? m : f.Length;
			for (int i = 0; i < num; i++)
			{
				array[i] = f[i];
			}
			return array;
		}
		/// <summary>
		/// Copies f into m from index t, clipped to the room left: with m of length 6, t of 4 and f
		/// of length 3, only two bytes are copied.
		/// </summary>
		public void H(byte[] f, byte[] m, int t)
		{
			int num = m.Length - t;
			num = ((num < f.Length) ? num : f.Length);
			for (int i = 0; i < num; i++)
			{
				m[t + i] = f[i];
			}
		}
		public string l()
		{
			string result = I;
			return result;
		}
	}
}
