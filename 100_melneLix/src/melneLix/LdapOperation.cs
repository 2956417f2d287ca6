/*
 * Shared base for the LDAP operations: it owns m and the state that m's callbacks fill in, and
 * each operation's WJ assigns m before calling Configure. Configure copies server, port, timeout,
 * SSL mode, mechanism, credentials and version from the input e onto m. Bind and Unbind log and
 * then call CheckResult. The callbacks log events, turn result codes into succeeded or
 * pendingError, and collect search entries into currentEntry, foundDn or foundGroups according to
 * operationName. Failures inside callbacks are stored in pendingError rather than thrown, and
 * CheckResult throws them afterwards.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;



namespace melneLix
{
	internal class LdapOperation : Lqo, Bz
	{
		/// <summary>
		/// Callbacks and PushEntry store errors here instead of throwing; CheckResult throws it,
		/// and Configure clears it so an error from an earlier run is not thrown again.
		/// </summary>
		internal LTg pendingError = null;

		protected internal void Configure(string operation)
		{
			pendingError = null;
			// logFile is assigned only when Lfg.YB is false for the logfile input; otherwise it
			// keeps its previous value.
			if (!Lfg.YB(base.e.Ol("logfile")))
			{
				logFile = base.e.Ol("logfile");
			}

			verbosity = Lfg.v(base.e.Ol("verbosity"), 0);
			m.Z(GetSslStartMode());
			string mechanism = base.e.Ol("authmechanism");
			// A mechanism other than SIMPLE, DIGESTMD5 or NEGOTIATE leaves m.a uncalled.
			if (LvS.v(mechanism, "SIMPLE"))
			{
				m.a(simpleAuth);
			}
			else if (LvS.v(mechanism, "DIGESTMD5"))
			{
				m.a(digestMd5Auth);
			}
			else if (LvS.v(mechanism, "NEGOTIATE"))
			{
				m.a(negotiateAuth);
			}

			m.h(base.e.Ol("server"));
			m.G(Lfg.c(base.e, "port", "ldap:" + operation));
			m.Eu(Lfg.c(base.e, "timeout", "ldap:" + operation));
			m.EE("UseManagedSecurityAPI=" + base.e.Ol("UseManagedSecurityAPI"));
			m.EE("SynchronizeEvents=false");
			// For setpassword, admindn and adminpassword are used. Otherwise a foundDn already set
			// by the authenticate lookup takes precedence over authdn, and the password input is
			// used either way.
			if (operation.Equals("setpassword"))
			{
				m.K(base.e.Ol("admindn"));
				m.X(base.e.Ol("adminpassword"));
			}
			else if (!Lfg.YB(foundDn))
			{
				m.K(foundDn);
				m.X(base.e.Ol("password"));
			}
			else
			{
				m.K(base.e.Ol("authdn"));
				m.X(base.e.Ol("password"));
			}

			m.y(Lfg.v(base.e.Ol("version"), 2));
		}

		protected internal void Bind()
		{
			Log("LDAP Bind Attempt: Host='" + m.f() + "' Port='" + m.X() + "' ", 3, true, false, true);
			m.Z();
			CheckResult();
		}

		protected internal void Unbind()
		{
			Log("LDAP Unbind Attempt: Host='" + m.f() + "' Port='" + m.X() + "' ", 3, true, false, true);
			m.BQ();
			CheckResult();
		}

		/// <summary>
		/// Port 636 gives mode 1 whatever sslmode says. Otherwise explicit gives 2 and implicit
		/// gives 1, compared after lower-casing, and anything else gives 3. For example, port 389
		/// with IMPLICIT returns 1.
		/// </summary>
		protected internal int GetSslStartMode()
		{
			string sslMode = base.e.Ol("sslmode");
			string port = base.e.Ol("port");
			int mode;
			if (port != null && port.Equals("636"))
			{
				mode = 1;
			}
			else if (sslMode.ToLower().Equals("explicit"))
			{
				mode = 2;
			}
			else if (sslMode.ToLower().Equals("implicit"))
			{
				mode = 1;
			}
			else
			{
				mode = 3;
			}

			return mode;
		}

		/// <summary>
		/// Throws in two cases, first calling m.BQ when m.Q() holds: a pendingError left by a
		/// callback, or a nonzero m.t() other than 9. Code 9 does not throw. The first time it is
		/// seen, the referral text and each URL from m.w are written to e and e.On is called; later
		/// 9s skip this because referral is then set.
		/// </summary>
		protected internal void CheckResult()
		{
			if (pendingError != null)
			{
				if (m.Q())
				{
					m.BQ();
				}

				throw pendingError;
			}

			if (m.t() != 0)
			{
				if (m.t() == 9)
				{
					if (Lfg.YB(referral))
					{
						referral = Lfg.YD(m.t()) + ":" + m.j();
						base.e.mS("referral:Exception", referral);
						for (int i = 0; i < m.E(); i++)
						{
							base.e.mS("referral:URLs#", m.w(i));
						}

						base.e.On();
					}
				}
				else
				{
					// Storing the error before throwing means any later CheckResult throws it
					// again until Configure clears it.
					pendingError = Lxr.B("LDAP Core Exception", "Status of last server result: {0}. Last result description: {1}", new object[] { m.t(), m.j() });
					if (m.Q())
					{
						m.BQ();
					}

					throw pendingError;
				}
			}
		}

		/// <summary>
		/// Text is buffered only when Lfg.YB is false for logFile and level is at most verbosity;
		/// with verbosity 3, the level-4 attribute lines from eg are dropped. Calls with flush
		/// false accumulate text, and the next flushing call passes the whole buffer with level and
		/// header to LyH.v(logFile).i, then calls logBuffer.v(0).
		/// </summary>
		protected internal void Log(string message, int level, bool flush, bool newLine, bool header)
		{
			if (!Lfg.YB(logFile) && level <= verbosity)
			{
				if (newLine)
				{
					logBuffer.VS("\r\n");
				}

				logBuffer.VS(message);
				if (flush)
				{
					LyH.v(logFile).i(level, logBuffer.ToString(), (string[])null, header);
					logBuffer.v(0);
				}
			}
		}

		/// <summary>
		/// Writes currentEntry to e attribute by attribute, using the format stored under the
		/// lower-cased name in columnFormats, or HASH if none is stored. For mail with values x and
		/// y: delimited with ',' gives mail=x,y, BYCOLUMN gives mail_1=x and mail_2=y, and anything
		/// else writes each value under mail#. Any exception is kept in pendingError rather than
		/// thrown.
		/// </summary>
		protected internal void PushEntry()
		{
			try
			{
				if (currentEntry != null)
				{
					LCB names = currentEntry.o();
					while (names.OC())
					{
						string name = (string)names.Ox();
						LCo<string> values = currentEntry.f(name);
						string format = "HASH";
						if (columnFormats != null && columnFormats.E(name.ToLower()) != null)
						{
							format = (string)columnFormats.E(name.ToLower());
						}

						if (LvS.v(format, "delimited"))
						{
							string joined = "";
							for (int i = 0; i < values.B(); i++)
							{
								// The delimiter is added only once joined has text, so values ''
								// and 'b' give 'b', not ',b'.
								if (joined.Length > 0)
								{
									joined += base.e.Ol("Delimiter");
								}

								joined += values.M(i);
							}

							base.e.mS(name, joined);
						}
						else if (LvS.v(format, "BYCOLUMN"))
						{
							for (int i = 0; i < values.B(); i++)
							{
								base.e.mS(name + "_" + (i + 1), values.M(i));
							}
						}
						else
						{
							for (int i = 0; i < values.B(); i++)
							{
								base.e.mS(name + "#", values.M(i));
							}
						}
					}
				}

				if (!Lfg.YB(referral))
				{
					base.e.mS("referral:Exception", referral);
				}

				base.e.On();
			}
			catch (System.Exception ex)
			{
				if (ex is LTg)
				{
					pendingError = (LTg)ex;
				}
				else
				{
					pendingError = Lxr.B("LDAP Core Exception", "Error pushing LDAP search result: {0}", new object[] { Lfg.FB(ex) });
				}
			}
		}

		/// <summary>
		/// Each operation's WJ assigns this before Configure, which calls through it.
		/// </summary>
		public Hn m = null;

		/// <summary>
		/// Set by HandleResult and by some operations directly. Configure never resets it, so its
		/// value carries over if the object is reused.
		/// </summary>
		internal bool succeeded = false;

		/// <summary>
		/// The first eg of a page logs a header and clears this flag; A sets it back to true after
		/// each page.
		/// </summary>
		internal bool firstResultOfPage = true;

		/// <summary>
		/// eg sets this during authenticate; once it is set, Configure binds with it in place of
		/// authdn.
		/// </summary>
		internal string foundDn = null;

		internal string operationName = null;

		internal string referral = null;

		/// <summary>
		/// During authorize, eg appends every returned DN here.
		/// </summary>
		internal LCf foundGroups = new LCf();

		/// <summary>
		/// 0 means no limit. Otherwise, once resultCount reaches this value, eg stops recording
		/// entries and A sets cancel[0].
		/// </summary>
		internal int maxResults = 0;

		internal int resultCount = 0;

		internal string logFile = null;

		internal int verbosity = 0;

		/// <summary>
		/// These three values are what Configure passes to m.a for SIMPLE, DIGESTMD5 and NEGOTIATE.
		/// </summary>
		internal int simpleAuth = 0;

		internal int digestMd5Auth = 1;

		internal int negotiateAuth = 2;

		/// <summary>
		/// Codes 0 and 9 count as success, and 9 also stores the referral text. Every other code
		/// sets succeeded to false, but only the ranges below store a pendingError: 16–21
		/// attribute, 34 or 36 naming, 49 authentication, 48 or 50 security, 51–54 service, 64–69
		/// or 71 update. A code such as 32 or 80 fails with no error stored.
		/// </summary>
		protected internal void HandleResult(int code, string description)
		{
			if (code == 0)
			{
				succeeded = true;
			}
			else if (code == 9)
			{
				succeeded = true;
				Log("Attempting to follow referral: " + Lfg.YD(code) + ":" + description, 3, true, false, true);
				referral = Lfg.YD(code) + ":" + description;
			}
			else
			{
				succeeded = false;
				if (code > 15 && code < 22)
				{
					pendingError = Lxr.B("LDAP Core Exception", "LDAP Code: {0}. Error due to an attribute problem: {1}", new object[] { code, description });
				}
				else if ((code > 33 && code < 35) || code == 36)
				{
					pendingError = Lxr.B("LDAP Core Exception", "LDAP Code: {0}. Error due to a naming problem with the DN: {1}", new object[] { code, description });
				}
				else if (code == 49)
				{
					pendingError = Lxr.B("LDAP Core Exception", "LDAP Code: {0}. Error authenticating user {1}", new object[] { code, description });
				}
				else if (code > 47 && code < 51)
				{
					pendingError = Lxr.B("LDAP Core Exception", "LDAP Code: {0}. Error due to a security problem: {1}", new object[] { code, description });
				}
				else if (code > 50 && code < 55)
				{
					pendingError = Lxr.B("LDAP Core Exception", "LDAP Code: {0}. Error due to a service problem: {1}", new object[] { code, description });
				}
				else if ((code > 63 && code < 70) || code == 71)
				{
					pendingError = Lxr.B("LDAP Core Exception", "LDAP Code: {0}. Error due to an update problem: {1}.", new object[] { code, description });
				}
			}
		}

		/// <summary>
		/// Logs the connect status; a nonzero status becomes pendingError, which the next
		/// CheckResult throws.
		/// </summary>
		public void eD(int statusCode, string description)
		{
			Log("LDAP Connected: Status='" + Lfg.YD(statusCode) + "' Description='" + description + "'", 3, true, false, true);
			if (statusCode != 0)
			{
				pendingError = Lxr.B("LDAP Core Exception", "LDAP Code: {0}. Connection error: {1}. ", new object[] { statusCode, description });
			}
		}

		/// <summary>
		/// Unlike eD and eY, this logs nothing; only a nonzero status is recorded, together with
		/// the event text.
		/// </summary>
		public void g(string connectionEvent, int statusCode, string description)
		{
			if (statusCode != 0)
			{
				pendingError = Lxr.B("LDAP Core Exception", "LDAP Code: {0}. Connection status error: {2}. Connection event: {1}", new object[] { statusCode, connectionEvent, description });
			}
		}

		public void eY(int statusCode, string description)
		{
			Log("LDAP Disconnected: Status='" + Lfg.YD(statusCode) + "' Description='" + description + "'", 3, true, false, true);
			if (statusCode != 0)
			{
				pendingError = Lxr.B("LDAP Core Exception", "LDAP Code: {0}. Disconnection error: {1}", new object[] { statusCode, description });
			}
		}

		public void x(int messageId, string dn, int resultCode, string description)
		{
			Log("LDAP Fire Result: messageId='" + Lfg.YD(messageId) + "' DN='" + dn + "' resultCode='" + Lfg.YD(resultCode) + "' Description='" + description + "'", 3, true, false, true);
			HandleResult(resultCode, description);
		}

		/// <summary>
		/// Holds the attributes of the entry eg is building; the next DN triggers PushEntry for it
		/// before it is replaced.
		/// </summary>
		internal LCx<string, LCo<string>> currentEntry = null;

		internal LCq columnFormats = null;

		internal LCq attributeOptions = null;

		internal LCq attributeEncodings = null;

		/// <summary>
		/// Each call first pushes the entry held from the previous DN, then starts a new one and
		/// files the DN according to operationName.
		/// </summary>
		public void eg(int messageId, string dn)
		{
			if (firstResultOfPage)
			{
				Log("LDAP Search Results: messageId='" + Lfg.YD(messageId) + "'", 3, true, false, true);
				firstResultOfPage = false;
			}

			Log("DN='" + dn + "'\t", 3, false, false, false);
			if (currentEntry != null)
			{
				PushEntry();
			}

			currentEntry = new LCx<string, LCo<string>>();

			if (LvS.v(operationName, "authenticate"))
			{
				foundDn = dn;
			}
			else if (LvS.v(operationName, "authorize"))
			{
				foundGroups.Add(dn);
			}
			else if (LvS.v(operationName, "search"))
			{
				// Past the limit, nulling currentEntry means the next eg has nothing to push for
				// this DN.
				if (maxResults != 0 && resultCount >= maxResults)
				{
					currentEntry = null;
					return;
				}

				resultCount++;
				try
				{
					LCo<string> dnValues = new LCo<string>();
					dnValues.Add(dn);
					currentEntry.E("dn", dnValues);
					string name = "";
					LCo<string> values = new LCo<string>();
					// A row for which Lfg.YB(m.E(i)) is true adds to the current attribute's
					// values. A row with a new name first stores the values gathered under the
					// previous name, so multi-valued attributes stay grouped.
					for (int i = 0; i < m.B(); i++)
					{
						if (!Lfg.YB(m.E(i)))
						{
							if (values.B() > 0)
							{
								currentEntry.E(name, values);
								values = new LCo<string>();
							}

							name = m.E(i);
						}

						// BASE64 is chosen per attribute from attributeEncodings, keyed by
						// lower-cased name, and reads the value through m.t(i) and Lfg.Ye instead
						// of m.B(i).
						if (attributeEncodings != null && attributeEncodings.E(name.ToLower()) != null && ((string)attributeEncodings.E(name.ToLower())).Equals("BASE64"))
						{
							values.Add(Lfg.Ye(m.t(i)));
						}
						else
						{
							values.Add(m.B(i));
						}

						if (!Lfg.YB(name))
						{
							Log(name + "='" + m.B(i) + "'\t", 4, false, false, false);
						}
					}

					Log("", 4, true, false, false);
					// The loop leaves the last attribute's values pending, so they are stored
					// here.
					if (values.B() > 0)
					{
						currentEntry.E(name, values);
					}
				}
				catch (System.Exception ex)
				{
					if (ex is LTg)
					{
						pendingError = (LTg)ex;
					}
					else
					{
						pendingError = Lxr.B("LDAP Core Exception", "Error parsing LDAP search result: {0}", new object[] { Lfg.FB(ex) });
					}
				}
			}
		}

		/// <summary>
		/// After each page, this logs, applies HandleResult, sets cancel[0] once maxResults is
		/// reached, and resets firstResultOfPage so the next page logs a new header.
		/// </summary>
		public void A(int messageId, string dn, int resultCode, string description, bool[] cancel)
		{
			Log("LDAP SearchPage: messageId='" + Lfg.YD(messageId) + "' DN='" + dn + "' resultCode='" + Lfg.YD(resultCode) + "' Description='" + description + "'", 3, true, true, true);
			HandleResult(resultCode, description);
			if (maxResults != 0 && resultCount >= maxResults)
			{
				cancel[0] = true;
			}

			firstResultOfPage = true;
		}

		public void C(int messageId, string dn, int resultCode, string description)
		{
			Log("LDAP Search Complete: messageId='" + Lfg.YD(messageId) + "' DN='" + dn + "' resultCode='" + Lfg.YD(resultCode) + "' Description='" + description + "'", 3, true, true, true);
			HandleResult(resultCode, description);
		}

		public void O(int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue)
		{
			Log("LDAP Extended Response: messageId='" + Lfg.YD(messageId) + "' DN='" + dn + "' resultCode='" + Lfg.YD(resultCode) + "' Description='" + description + "'", 3, true, false, true);
			HandleResult(resultCode, description);
		}

		internal Lvy logBuffer = new Lvy();

		public void eF(int code, string description)
		{

		}

		public void eT(int code, string description)
		{

		}

		/// <summary>
		/// Replaces backslash, *, (, ) and NUL with a backslash and two hex digits so the value is
		/// matched literally in a filter; for example, a(b) becomes a\28b\29. Other characters pass
		/// through unchanged, and null returns null.
		/// </summary>
		protected internal static string EscapeFilterValue(string value)
		{
			if (value == null)
			{
				return null;
			}

			StringBuilder escaped = new StringBuilder();
			foreach (char ch in value)
			{
				switch (ch)
				{
					case '\\':
						escaped.Append("\\5c");
						break;
					case '*':
						escaped.Append("\\2a");
						break;
					case '(':
						escaped.Append("\\28");
						break;
					case ')':
						escaped.Append("\\29");
						break;
					case '\0':
						escaped.Append("\\00");
						break;
					default:
						escaped.Append(ch);
						break;
				}
			}

			return escaped.ToString();
		}

		/// <summary>
		/// Each operation's mb inserts this text right after its opening rsb:info tag.
		/// </summary>
		protected internal string commonInfo = "<ns prefix=ldap name=http://www.ops.example/ns?LdapOps/v1/><input name=server                desc='The name or address of the LDAP server.' source=ldap_server required=true/><input name=port                  desc='The LDAP server port.  Try 636 if sslmode is IMPLICIT.' default='389'/><input name=version               desc='The version of LDAP used to connect to and communicate with the server.' values='2,3' default='2' /><input name=timeout               desc='Timeout, in seconds, for the operation to complete.' default='60' /><input name=sslmode               desc='Whether or not to use SSL to secure the connection.  Possible values are NONE, IMPLICIT, and EXPLICIT.' default='NONE' values='NONE,IMPLICIT,EXPLICIT'  /><input name=authmechanism         desc='The authentication mechanism to be used when connecting to the LDAP server.' values='SIMPLE, DIGESTMD5, NEGOTIATE' default='SIMPLE' /><input name=usemanagedsecurityapi desc='Whether or not to use the managed or unmanaged security API' default='FALSE' /><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name='verbosity'         desc='The detail level that the connector will use when logging the exchange/transferred data to the LogFile.'/>";
	}
}
