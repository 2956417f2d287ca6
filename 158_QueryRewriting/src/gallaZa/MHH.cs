/*
 * Shared base for the LDAP operations. It turns context inputs into settings on the dN client S,
 * binds and unbinds, receives the client's callbacks through dE, and turns result codes into a
 * success flag or an exception. Subclasses call d to configure, x to bind, then run their request,
 * m to raise any error, and Q to unbind. Callbacks never throw: they record the first problem in U
 * and referrals in P, and m later disconnects and throws it. Search entries arrive through ag,
 * which acts according to cen.
 */
using System;
using System.Text;

namespace gallaZa
{
	internal class MHH : MHw, dE
	{
		public dN S = null;
		/// <summary>
		/// Set by R from every result code: true for 0 and for referral code 9, false otherwise.
		/// </summary>
		internal bool T = false;
		/// <summary>
		/// While true, the next search entry writes the result header; i sets it back for each
		/// page.
		/// </summary>
		internal bool cem = true;							//ldap search result reset
		/// <summary>
		/// When set, d binds as B instead of authdn.
		/// </summary>
		internal string B = null;							//ldap authentication dn,output
		/// <summary>
		/// Operation name set by the subclass; ag uses it to decide what to do with each entry, and
		/// d uses "setpassword" to pick the admin credentials.
		/// </summary>
		internal string cen = null;
		/// <summary>
		/// Once set, m stops pushing referral rows again.
		/// </summary>
		internal string P = null;
		internal MxE ceo = new MxE();					//ldap authorization groupdn result 
		/// <summary>
		/// 0 means no limit, both in ag and in i.
		/// </summary>
		internal int n = 0;									//maximum number of entries to return
		internal int X = 0;									// search complete entry returned, comparing to n
		internal string cep = null;						//ldap log file
		internal int ceq = 0;								//ldap  log verbosity
		internal int p = 0;                       	//authmechanism simple
		internal int o = 1;                      	//authmechanism digest md5
		internal int V = 2;                      	//authmechanism negotiate
		internal Mxp<string, Mxw<string>> cer = null;			//search result,cache for a ldap entry while search in progress.
		/// <summary>
		/// Looked up by lowercased attribute name in l; delimited or BYCOLUMN changes the output
		/// shape.
		/// </summary>
		internal Mxo ces = null;							//search atrr type specifier
		internal Mxo cet = null;
		/// <summary>
		/// Looked up by lowercased name in ag; only the exact value BASE64 makes ag read the value
		/// through S.I and MaN.lx.
		/// </summary>
		internal Mxo ceu = null;							//search atrr encoding specifier
		internal MJR cev = new MJR();					//log buffer merger
		/// <summary>
		/// Holds the pending error from callbacks; d clears it and m throws it.
		/// </summary>
		internal MKN U = null;					//connection exception

		/// <summary>
		/// Common input descriptions appended to each subclass's qs text.
		/// </summary>
		protected internal string cew = "<ns prefix=ldap name=http://www.vendor.example/ns?LdapOps/v1/>" +
			"<input name=server                desc='The name or address of the LDAP server.' source=ldap_server required=true/>" +
			"<input name=port                  desc='The LDAP server port.  Try 636 if sslmode is IMPLICIT.' default='389'/>" +
			"<input name=version               desc='The version of LDAP used to connect to and communicate with the server.' values='2,3' default='2' />" +
			"<input name=timeout               desc='Timeout, in seconds, for the operation to complete.' default='60' />" +
			"<input name=sslmode               desc='Whether or not to use SSL to secure the connection.  Possible values are NONE, IMPLICIT, and EXPLICIT.' default='NONE' values='NONE,IMPLICIT,EXPLICIT'  />" +
			"<input name=authmechanism         desc='The authentication mechanism to be used when connecting to the LDAP server.' values='SIMPLE, DIGESTMD5, NEGOTIATE' default='SIMPLE' />" +
			"<input name=usemanagedsecurityapi desc='Whether or not to use the managed or unmanaged security API' default='FALSE' />" +
			"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
			"<input name='verbosity'         desc='The detail level that the connector will use when logging the exchange/transferred data to the LogFile.'/>";

		internal static char[] M;

		/// <summary>
		/// Must run before x because it sets every connection option on S. Bind credentials are
		/// chosen in this order: admindn and adminpassword for setpassword, else B with password
		/// once a DN was found, else authdn with password. An authmechanism other than the three
		/// names makes no S.A call.
		/// </summary>
		protected internal void d(string operation)
		{
			this.U = null;

			bool check = false;
			check = MaN.lj(this.a.yX("logfile"));
			if (!check)
			{
				cep = this.a.yX("logfile");
			}
			// At the default of 0, Y writes nothing, since every message here is level 3 or 4.
			ceq = MaN.Yc(this.a.yX("verbosity"), 0);

			this.S.Ke(v());

			//determine authmechanism
			string mechanism = this.a.yX("authmechanism");
			check = !MJM.x(mechanism, "SIMPLE");
			if (!check) this.S.A(this.p);
			else
			{
				check = !MJM.x(mechanism, "DIGESTMD5");
				if (!check) this.S.A(this.o);
				else
				{
					check = !MJM.x(mechanism, "NEGOTIATE");
					if (!check) this.S.A(this.V);
				}
			}

			this.S.KK(this.a.yX("server"));
			this.S.KW(MaN.Q(this.a, "port", "ldap:" + operation));
			this.S.KX(MaN.Q(this.a, "timeout", "ldap:" + operation));
			this.S.Kj("UseManagedSecurityAPI=" + this.a.yX("UseManagedSecurityAPI"));
			this.S.Kj("SynchronizeEvents=false");

			check = !operation.Equals("setpassword");
			if (!check)
			{
				this.S.C(this.a.yX("admindn"));
				this.S.n(this.a.yX("adminpassword"));
			}
			else
			{
				check = MaN.lj(B);
				if (!check)
				{
					this.S.C(B);
					this.S.n(this.a.yX("password"));
				}
				else
				{

					this.S.C(this.a.yX("authdn"));
					this.S.n(this.a.yX("password"));
				}
			}
			this.S.P(MaN.Yc(this.a.yX("version"), 2));
		}

		/// <summary>
		/// Binds through S.S, then calls m so that a failed connection or bind throws at once.
		/// </summary>
		protected internal void x()
		{
			this.Y(
				"LDAP Bind Attempt: Host='" + this.S.A()
					+ "' Port='" + this.S.h()
					+ "' ",
				3, true, false, true
			);
			this.S.S();
			this.m();
		}

		protected internal void Q()
		{
			this.Y(
				"LDAP Unbind Attempt: Host='" + this.S.A()
					+ "' Port='" + this.S.h()
					+ "' ",
				3, true, false, true
			);
			this.S.go();
			this.m();
		}

		/// <summary>
		/// Picks the SSL mode for S.Ke. Port 636 gives 1 whatever sslmode says; otherwise explicit
		/// gives 2, implicit gives 1 and anything else 3, compared in lowercase. Example: port 389
		/// with sslmode EXPLICIT gives 2.
		/// </summary>
		protected internal int v()
		{
			string sslMode = this.a.yX("sslmode");
			string port = this.a.yX("port");
			int mode;
			bool check = port == null || port.Equals("") || !port.Equals("636");
			if (!check) mode = 1;
			else
			{
				check = !sslMode.ToLower().Equals("explicit");
				if (!check) mode = 2;
				else
				{
					check = !sslMode.ToLower().Equals("implicit");
					if (!check) mode = 1;
					else mode = 3;
				}
			}
			return mode;
		}

		/// <summary>
		/// Error gate after each step. A pending U is thrown first, after S.go when S.m() is true.
		/// Otherwise code 0 passes, and code 9 records the referral once and pushes
		/// referral:Exception plus one referral:URLs# row per URL. Any other code becomes an LDAP
		/// Core Exception that is thrown the same way.
		/// </summary>
		protected internal void m()
		{
			bool check = this.U == null;
			if (!check)
			{
				check = !this.S.m();
				if (!check)
				{
					this.S.go();
				}
				throw this.U;
			}
			check = this.S.Y() != 0;
			if (!check)
			{
			}
			else
			{
				check = !(this.S.Y() == 9);
				if (!check)
				{
					check = MaN.lj(P);
					if (!check)
					{
					}
					else
					{
						P = MaN.ll(this.S.Y()) + ":" + this.S.l();
						this.a.qB("referral:Exception", P);
						for (int i = 0; i < this.S.e(); i++)
						{
							this.a.qB("referral:URLs#", this.S.T(i));
						}
						this.a.yt();
					}
				}
				else
				{
					this.U = MHz.P("LDAP Core Exception",
						"Status of last server result: {0}. Last result description: {1}",
						new object[]{
							this.S.Y(),
							this.S.l()	
						}
					);
					check = !this.S.m();
					if (!check)
					{
						this.S.go();
					}
					throw this.U;
				}
			}
		}

		/// <summary>
		/// Writes only when a log file is set and level is at most ceq. Text builds up in cev
		/// across calls made with flush false, and a flush writes the whole buffer and empties it.
		/// newLine puts a line break before the message.
		/// </summary>
		protected internal void Y(string message, int level, bool flush, bool newLine, bool logFlag)
		{
			bool check = MaN.lj(cep);
			if (!check)
			{
				check = level > ceq;
				if (!check)
				{
					check = !newLine;
					if (!check)
					{
						cev.NB("\r\n");
					}
					cev.NB(message);

					check = !flush;
					if (!check)
					{
						Mvv.d(cep).v(level, cev.ToString(), null, logFlag);
						cev.v(0);
					}
				}
			}
		}

		/// <summary>
		/// Pushes the cached entry cer to the context, shaped by ces for each attribute. Example:
		/// mail with values a and b gives "a;b" under delimited when Delimiter is ";", gives
		/// mail_1=a and mail_2=b under BYCOLUMN, and otherwise gives two mail# rows. Errors are
		/// stored in U for m to throw, not thrown here.
		/// </summary>
		protected internal void l()
		{
			bool check;
			try
			{
				check = this.cer != null;
				if (!check)
				{
				}
				else
				{
					MxS keys = this.cer.I();
					while (keys.yE())
					{
						string name = (string)keys.yf();
						Mxw<string> values = this.cer.d(name);
						string format = "HASH";

						check = this.ces != null &&
								this.ces.C(name.ToLower()) != null;
						if (!check)
						{
						}
						else
						{
							format = (string)this.ces.C(name.ToLower());
						}
						check = !MJM.x(format, "delimited");
						if (!check)
						{
							string joined = "";
							for (int i = 0; i < values.v(); i++)
							{
								check = joined.Length > 0;
								if (!check)
								{
								}
								else
								{
									joined = joined + this.a.yX("Delimiter");
								}

								joined = joined + values.w(i);
							}
							this.a.qB(name, joined);
						}
						else
						{
							check = !MJM.x(format, "BYCOLUMN");
							if (!check)
							{
								for (int i = 0; i < values.v(); i++)
								{
									this.a.qB(name + "_" + (i + 1), values.w(i));
								}
							}
							else
							{
								for (int i = 0; i < values.v(); i++)
								{
									this.a.qB(name + "#", values.w(i));
								}
							}
						}
					}
				}

				check = MaN.lj(P);
				if (!check)
					this.a.qB("referral:Exception", P);
				this.a.yt();
			}
			catch (System.Exception ex)
			{
				check = !(ex is MKN);
				if (!check)
					this.U = (MKN)ex;
				else
				{
					this.U = MHz.P("LDAP Core Exception",
						"Error pushing LDAP search result: {0}",
						new object[] {
							MaN.ae(ex)
						}
					);
				}
			}
		}

		/// <summary>
		/// Maps a result code to T and, for known error classes, to U. Codes 0 and 9 count as
		/// success. Any other code sets T false, and only these raise an error: 16–21 attribute, 34
		/// or 36 naming, 49 authentication, 48 or 50 security, 51–54 service, 64–69 or 71 update. A
		/// code such as 32 only leaves T false.
		/// </summary>
		protected internal void R(int resultCode, string description)
		{
			bool check = !(resultCode == 0);
			if (!check)
			{
				T = true;
			}
			else
			{
				check = !(resultCode == 9);
				if (!check)
				{
					T = true;
					Y("Attempting to follow referral: " + MaN.ll(resultCode) + ":" + description,
						3, true, false, true
					);
					P = MaN.ll(resultCode) + ":" + description;
				}
				else
				{
					T = false;
					check = 15 >= resultCode || !(resultCode < 22);
					if (!check)
					{
						this.U = MHz.P("LDAP Core Exception",
							"LDAP Code: {0}. Error due to an attribute problem: {1}",
							new object[]{ resultCode, description }
						);
					}
					else
					{
						// Only 34 and 36 reach the naming error: 33 >= code is false from 34 up,
						// and code >= 35 excludes 35 and above.
						check = (33 >= resultCode || resultCode >= 35) && !(resultCode == 36);
						if (!check)
						{
							this.U = MHz.P("LDAP Core Exception",
								"LDAP Code: {0}. Error due to a naming problem with the DN: {1}",
								new object[]{ resultCode, description }
							);
						}
						else
						{
							check = !(resultCode == 49);
							if (!check)
							{
								this.U = MHz.P("LDAP Core Exception",
									"LDAP Code: {0}. Error authenticating user {1}",
									new object[]{ resultCode, description }
								);
							}
							else
							{
								check = 47 >= resultCode || !(resultCode < 51);
								if (!check)
								{
									this.U = MHz.P("LDAP Core Exception",
										"LDAP Code: {0}. Error due to a security problem: {1}",
										new object[]{ resultCode, description }
									);
								}
								else
								{
									check = 50 >= resultCode || !(resultCode < 55);
									if (!check)
									{
										this.U = MHz.P("LDAP Core Exception",
											"LDAP Code: {0}. Error due to a service problem: {1}",
											new object[]{ resultCode, description }
										);
									}
									else
									{
										check = (63 >= resultCode || resultCode >= 70) && !(resultCode == 71);
										if (!check)	{
											this.U = MHz.P("LDAP Core Exception",
												"LDAP Code: {0}. Error due to an update problem: {1}.",
												new object[]{ resultCode, description }
											);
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
		/// Escapes the characters that are special in an LDAP search filter (RFC 4515) as a
		/// backslash and two hex digits, so input stays a literal value. Example: "a*b" becomes
		/// "a\2ab". Null gives null.
		/// </summary>
		protected internal static string EscapeFilterValue(string value)
		{
			if (value == null) return null;
			StringBuilder escaped = new StringBuilder(value.Length);
			foreach (char ch in value)
			{
				switch (ch)
				{
					case '\\': escaped.Append("\\5c"); break;
					case '*': escaped.Append("\\2a"); break;
					case '(': escaped.Append("\\28"); break;
					case ')': escaped.Append("\\29"); break;
					case '\0': escaped.Append("\\00"); break;
					default: escaped.Append(ch); break;
				}
			}
			return escaped.ToString();
		}

		#region dE Members

		/// <summary>
		/// Connection callbacks only record a non-zero status in U, and m, which runs after x,
		/// throws it.
		/// </summary>
		public void ar(int statusCode, string description)
		{
			this.Y(
				"LDAP Connected: Status='" + MaN.ll(statusCode) + "' Description='" + description + "'",
				3, true, false, true
			);

			bool check = !(statusCode == 0);
			if (!check) return;

			this.U = MHz.P("LDAP Core Exception",
				"LDAP Code: {0}. Connection error: {1}. ",
				new object[]{ statusCode, description }
			);
		}

		public void g(string connectionEvent, int statusCode, string description)
		{
			bool check = !(statusCode == 0);
			if (!check) return;

			this.U = MHz.P("LDAP Core Exception",
				"LDAP Code: {0}. Connection status error: {2}. Connection event: {1}",
				new object[]{ connectionEvent, statusCode, description }
			);
		}

		public void aD(int statusCode, string description)
		{
			this.Y(
				"LDAP Disconnected: Status='" + MaN.ll(statusCode) + "' Description='" + description + "'",
				3, true, false, true
			);

			bool check = !(statusCode == 0);
			if (!check) return;

			this.U = MHz.P("LDAP Core Exception",
				"LDAP Code: {0}. Disconnection error: {1}",
				new object[]{ statusCode, description }
			);
		}

		public void f(int messageId, string dn, int resultCode, string description)
		{
			Y("LDAP Fire Result: messageId='" + MaN.ll(messageId) +
				"' DN='" + dn + "' resultCode='" + MaN.ll(resultCode) +
				"' Description='" + description + "'",
				3, true, false, true
			);

			R(resultCode, description);
		}

		/// <summary>
		/// Called once per search entry. Any entry already cached in cer is pushed through l before
		/// a new cache starts. For authenticate the DN goes to B, for authorize it is added to ceo,
		/// and for search the full entry is cached until n entries were taken.
		/// </summary>
		public void ag(int messageId, string dn)
		{
			bool check = this.cem;
			if (!check)
			{
			}
			else
			{
				Y("LDAP Search Results: messageId='" + MaN.ll(messageId) + "'",
					3, true, false, true
				);
				this.cem = false;
			}
			Y("DN='" + dn + "'\t", 3, false, false, false);
			check = !(this.cer == null);
			if (!check)
			{
				this.cer = new Mxp<string, Mxw<string>>();
			}
			else
			{
				l();
				this.cer = new Mxp<string, Mxw<string>>();
			}

			check = !MJM.x(cen, "authenticate");
			if (!check)
			{
				B = dn;
			}
			else
			{
				check = !MJM.x(cen, "authorize");
				if (!check)
				{
					ceo.Add(dn);
				}
					// when search is in progress,cache the result for a complete entry.
				else
				{
					check = !MJM.x(cen, "search");
					if (!check)
					{
						// With n=2, the first two entries are kept and the third returns here;
						// with n=0 every entry is kept.
						check = (X < n || n == 0);
						if (!check)
							return;
						X++;
						try
						{
							Mxw<string> dnValues = new Mxw<string>();
							dnValues.Add(dn);
							this.cer.I("dn", dnValues);
							string attrName = "";
							Mxw<string> attrValues = new Mxw<string>();
							// Attribute rows arrive in order. A non-empty name starts a new
							// attribute and an empty name adds another value to the current one,
							// so the pending values are stored whenever the name changes and once
							// more after the loop.
							for (int i = 0; i < this.S.o(); i++)
							{
								check = MaN.lj(this.S.e(i));
								if (!check)
								{
									check = attrValues.v() > 0;
									if (!check)
									{
									}
									else
									{
										this.cer.I(attrName, attrValues);
										attrValues = new Mxw<string>();
									}
									attrName = this.S.e(i);
								}

								check = this.ceu != null &&
									this.ceu.C(attrName.ToLower()) != null &&
									((string)this.ceu.C(attrName.ToLower())).Equals("BASE64");
								if (!check)
								{
									attrValues.Add(this.S.d(i));
								}
								else
								{
									attrValues.Add(MaN.lx(this.S.I(i)));
								}

								check = MaN.lj(attrName);
								if (!check)
								{
									Y(attrName + "='" + this.S.d(i) + "'\t",
										4, false, false, false
									);
								}
							}
							Y("", 4, true, false, false);
							check = attrValues.v() > 0;
							if (!check)
							{
							}
							else
							{
								this.cer.I(attrName, attrValues);
							}
						}
						catch (System.Exception ex)
						{
							check = !(ex is MKN);
							if (!check)
								this.U = (MKN)ex;
							else
							{
								this.U = MHz.P("LDAP Core Exception",
									"Error parsing LDAP search result: {0}",
									new object[]{ MaN.ae(ex) }
								);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// After each page, sets cancel[0] once X has reached a non-zero n, and re-arms the header
		/// for the next page.
		/// </summary>
		public void i(int messageId, string dn, int resultCode, string description, bool[] cancel)
		{
			Y("LDAP SearchPage: messageId='" + MaN.ll(messageId) +
				"' DN='" + dn + "' resultCode='" + MaN.ll(resultCode) +
				"' Description='" + description + "'",
				3, true, true, true
			);

			R(resultCode, description);
			bool check = X < n || n == 0;
			if (!check)
			{
				cancel[0] = true;
			}
			cem = true;
		}

		public void E(int messageId, string dn, int resultCode, string description)
		{
			Y("LDAP Search Complete: messageId='" + MaN.ll(messageId) +
				"' DN='" + dn + "' resultCode='" + MaN.ll(resultCode) +
				"' Description='" + description + "'",
				3, true, true, true
			);

			R(resultCode, description);
		}

		public void y(int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue)
		{
			Y("LDAP Extended Response: messageId='" + MaN.ll(messageId) +
				"' DN='" + dn + "' resultCode='" + MaN.ll(resultCode) +
				"' Description='" + description + "'",
				3, true, false, true
			);

			R(resultCode, description);
		}

		public void aj(int code, string text)
		{
		}

		public void aK(int code, string text)
		{
		}

		#endregion
	}
}
