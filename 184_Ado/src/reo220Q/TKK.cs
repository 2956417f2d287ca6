/*
 * Runs POP operations for a context whose named values come from base.j.dq. Jr filters messages by
 * dateAfter, JJ handles a numbered range with optional paging, JB fills "content" from one part,
 * and JE acts on the message named by Id. Each of these calls Connect, works through the
 * connection field, writes fields with Hd onto base.j.UW() and commits with base.j.UJ(), then
 * calls Disconnect in finally. With sharedConnection set, connections sit in the static
 * connectionPool under syncRoot, keyed by GetConnectionKey.
 */
using System;
using System.Security;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace reo220Q
{
	internal class TKK : Tx, NL, Nm
	{
		/// <summary>
		/// When true, Connect goes through the static pool instead of making a private connection,
		/// and Disconnect leaves the connection open.
		/// </summary>
		private bool sharedConnection;

		private NK connection;

		/// <summary>
		/// JJ sets this to the next page, or to -1 when the current page reaches the end; c(item)
		/// writes it only when it is positive.
		/// </summary>
		private int nextPageIndex = 0;

		private bool includeMessage = false;

		private bool downloadAttachments = false;

		/// <summary>
		/// Only JB sets localFile, partFileName and partId. The part walk in c uses partId first,
		/// else partFileName, to choose the part that fills "content".
		/// </summary>
		private string localFile = "";

		private string partFileName = "";

		private string partId = "";

		/// <summary>
		/// n sets searchingUid and searchedUid, then U records the matching message number in
		/// foundMessageIndex.
		/// </summary>
		private bool searchingUid = false;

		private int foundMessageIndex = 0;

		private string searchedUid = "";

		public TKK(NYN context)
		{
			base.j = context;
		}

		/// <summary>
		/// The shared path prunes and fills the pool inside syncRoot, while the private path always
		/// makes a fresh connection. Either way, ConfigureConnection and B() run only when f() is
		/// false, and any failure from B() is rethrown through TKO.T as the connecting error.
		/// </summary>
		private void Connect()
		{
			bool flag = this.sharedConnection;
			if (flag)
			{
				string text = this.GetConnectionKey();
				bool flag2 = false;
				object obj = TKK.syncRoot;
				try
				{
					Monitor.Enter(obj, ref flag2);
					this.AcquirePooledConnection(text);
				}
				finally
				{
					bool flag3 = flag2;
					if (flag3)
					{
						Monitor.Exit(obj);
					}
				}
			}
			else
			{
				this.connection = new NK(this);
			}
			bool flag4 = !this.connection.f();
			if (flag4)
			{
				this.ConfigureConnection();
				try
				{
					this.connection.B();
				}
				catch (Exception ex)
				{
					throw TKO.T("POP Core", "Error while connecting to the POP server {0}", new object[]
					{
						gS.NE(ex)
					});
				}
			}
		}

		public void Q()
		{
			this.Connect();
		}

		/// <summary>
		/// Under syncRoot, walks the keys K, K1, K2 and so on, stopping at the first absent one.
		/// Each entry whose S() is true gets A(this) and fq(), is removed, and adds "Disconnected:
		/// &lt;v()&gt; for user: &lt;h()&gt; " to the result; the result stays "" when nothing
		/// matches.
		/// </summary>
		public string h()
		{
			object obj = TKK.syncRoot;
			string text;
			lock (obj)
			{
				string baseKey = this.GetConnectionKey();
				string key = baseKey;
				string text3 = "";
				for (int i = 1; TKK.connectionPool.ContainsKey(key); i++)
				{
					NK pooled = (NK)TKK.connectionPool.X(key);
					bool flag = pooled.S();
					if (flag)
					{
						pooled.A(this);
						pooled.fq();
						TKK.connectionPool.Remove(key);
						text3 = text3 + "Disconnected: " + pooled.v() + " for user: " + pooled.h() + " ";
					}
					key = baseKey + i;
				}
				text = text3;
			}
			return text;
		}

		/// <summary>
		/// Walks the same key chain as h, removing each entry whose S() is true and calling fq()
		/// first when f() also holds. If this object has no connection, it then stores a new one
		/// under the first absent key. Example: with entries at K and K1, the loop ends on K2, so
		/// the new connection goes in as K2 even if K was just removed.
		/// </summary>
		private void AcquirePooledConnection(string baseKey)
		{
			string key = baseKey;
			for (int i = 1; TKK.connectionPool.ContainsKey(key); i++)
			{
				NK pooled = (NK)TKK.connectionPool.X(key);
				bool flag = !pooled.S();
				if (!flag)
				{
					bool flag3 = pooled.f();
					if (flag3)
					{
						pooled.fq();
					}
					TKK.connectionPool.Remove(key);
				}
				key = baseKey + i;
			}
			bool flag4 = this.connection == null;
			if (flag4)
			{
				this.AddPooledConnection(key);
			}
		}

		private void AddPooledConnection(string key)
		{
			this.connection = new NK(this);
			TKK.connectionPool.I(key, this.connection);
		}

		/// <summary>
		/// Runs fq() only for a private connection that exists and reports f(). The field is then
		/// cleared, but if fq() throws, the rethrown error leaves the field set.
		/// </summary>
		private void Disconnect()
		{
			bool flag = this.connection == null || this.sharedConnection || !this.connection.f();
			if (!flag)
			{
				try
				{
					this.connection.fq();
				}
				catch (Exception ex)
				{
					throw TKO.T("POP Core", "Error while disconnecting from the POP server {0}", new object[]
					{
						gS.NE(ex)
					});
				}
			}
			this.connection = null;
		}

		/// <summary>
		/// Builds connectionid&amp;server&amp;port&amp;login&amp;password| with "*" for each value
		/// gS.Wp holds for. The port goes through gS.sx with "110", and the login is email, or user
		/// when gS.Wp holds for email. Example: c1, S, 110, e and p give
		/// "c1&amp;S&amp;110&amp;e&amp;p|".
		/// </summary>
		private string GetConnectionKey()
		{
			NRO keyBuilder = new NRO();
			bool flag = gS.Wp(base.j.dq("connectionid"));
			if (flag)
			{
				keyBuilder.UH("*");
			}
			else
			{
				keyBuilder.UH(base.j.dq("connectionid"));
			}
			keyBuilder.UH("&");
			bool flag2 = gS.Wp(base.j.dq("server"));
			if (flag2)
			{
				keyBuilder.UH("*");
			}
			else
			{
				keyBuilder.UH(base.j.dq("server"));
			}
			keyBuilder.UH("&");
			keyBuilder.UH(gS.sx(base.j.dq("port"), "110"));
			keyBuilder.UH("&");
			bool flag3 = gS.Wp(base.j.dq("email"));
			if (flag3)
			{
				bool flag4 = gS.Wp(base.j.dq("user"));
				if (flag4)
				{
					keyBuilder.UH("*");
				}
				else
				{
					keyBuilder.UH(base.j.dq("user"));
				}
			}
			else
			{
				keyBuilder.UH(base.j.dq("email"));
			}
			keyBuilder.UH("&");
			bool flag5 = gS.Wp(base.j.dq("password"));
			if (flag5)
			{
				keyBuilder.UH("*");
			}
			else
			{
				keyBuilder.UH(base.j.dq("password"));
			}
			keyBuilder.UH("|");
			return keyBuilder.ToString();
		}

		/// <summary>
		/// Called by Connect only while f() is false. Email takes precedence over user for the
		/// login, and login, password and each firewall value are passed only when gS.Wp does not
		/// hold for them.
		/// </summary>
		private void ConfigureConnection()
		{
			this.connection.V(this.GetSslStartMode());
			this.connection.k(base.j.dq("server"));
			this.connection.B(gS.sF(base.j.dq("port"), 110));
			bool flag = gS.Wp(base.j.dq("email"));
			if (flag)
			{
				bool flag2 = !gS.Wp(base.j.dq("user"));
				if (flag2)
				{
					this.connection.L(base.j.dq("user"));
				}
			}
			else
			{
				this.connection.L(base.j.dq("email"));
			}
			bool flag3 = !gS.Wp(base.j.dq("password"));
			if (flag3)
			{
				this.connection.R(base.j.dq("password"));
			}
			int num = gS.sF(base.j.dq("timeout"), 60);
			this.connection.n(num);
			// firewall_type is lowercased and maps none to 0, tunnel to 1, socks4 to 2 and socks5
			// to 3; any other text leaves w() uncalled.
			bool flag4 = !gS.Wp(base.j.dq("firewall_server"));
			if (flag4)
			{
				this.connection.i();
				this.connection.T(base.j.dq("firewall_server"));
				string text = gS.sx(base.j.dq("firewall_type"), "none").ToLower();
				bool flag5 = text.Equals("none");
				if (flag5)
				{
					this.connection.w(0);
				}
				else
				{
					bool flag6 = text.Equals("tunnel");
					if (flag6)
					{
						this.connection.w(1);
					}
					else
					{
						bool flag7 = text.ToLower().Equals("socks4");
						if (flag7)
						{
							this.connection.w(2);
						}
						else
						{
							bool flag8 = text.Equals("socks5");
							if (flag8)
							{
								this.connection.w(3);
							}
						}
					}
				}
				bool flag9 = !gS.Wp(base.j.dq("firewall_port"));
				if (flag9)
				{
					// TKP.e trims the port text and throws JT when it is not a number, and the
					// long it returns is cast to int.
					this.connection.g((int)TKP.e(base.j.dq("firewall_port")));
				}
				bool flag10 = !gS.Wp(base.j.dq("firewall_user"));
				if (flag10)
				{
					this.connection.o(base.j.dq("firewall_user"));
				}
				bool flag11 = !gS.Wp(base.j.dq("firewall_password"));
				if (flag11)
				{
					this.connection.s(base.j.dq("firewall_password"));
				}
			}
			this.connection.C("SynchronizeEvents=false");
			this.connection.C("SSLIncludeCertChain=true");
			bool flag12 = gS.sb(base.j.dq("UseManagedSecurityAPI"), false);
			if (flag12)
			{
				this.connection.C("UseManagedSecurityAPI=true");
			}
			else
			{
				this.connection.C("UseManagedSecurityAPI=false");
			}
			string text2 = base.j.dq("recordtofile");
			bool flag13 = !gS.Wp(text2);
			if (flag13)
			{
				this.connection.C("RecordToFile=\"" + text2 + "\"");
			}
		}

		/// <summary>
		/// Port text "995" gives 1 whatever sslmode says. Otherwise sslmode, ignoring case, maps
		/// explicit to 2, implicit to 1, none to 3 and anything else to 0, and null gives 3.
		/// Example: port 110 with "Explicit" gives 2.
		/// </summary>
		private int GetSslStartMode()
		{
			string text = gS.sx(base.j.dq("sslmode"), "NONE");
			string text2 = gS.sx(base.j.dq("port"), "110");
			int result;
			bool flag = text2 != null && !text2.Equals("") && text2.Equals("995");
			if (flag)
			{
				result = 1;
			}
			else
			{
				bool flag2 = text != null;
				if (flag2)
				{
					bool flag3 = text.ToLower().Equals("explicit");
					if (flag3)
					{
						result = 2;
					}
					else
					{
						bool flag4 = text.ToLower().Equals("implicit");
						if (flag4)
						{
							result = 1;
						}
						else
						{
							bool flag5 = text.ToLower().Equals("none");
							if (flag5)
							{
								result = 3;
							}
							else
							{
								result = 0;
							}
						}
					}
				}
				else
				{
					result = 3;
				}
			}
			return result;
		}

		public void Jr()
		{
			string dateAfterText = base.j.dq("dateAfter");
			bool flag = !gS.Wp(dateAfterText);
			if (flag)
			{
				// When dateAfter is set, JT is thrown unless gS.si matches maxitems and startid to
				// "0" and gS.Wp holds for itemsperpage and startpageindex.
				bool flag2 = !gS.si(gS.sx(base.j.dq("maxitems"), "0"), "0") || !gS.Wp(base.j.dq("itemsperpage")) || !gS.Wp(base.j.dq("startpageindex")) || !gS.si(gS.sx(base.j.dq("startid"), "0"), "0");
				if (flag2)
				{
					throw new JT("PopCore", "the maxitems, itemsperpage and startpageindex attributes must be empty when dateafter was been set");
				}
				Jb dateAfter = null;
				try
				{
					// Text accepted by gS.NA becomes new Jb(0L) when gS.sF gives 0 or less, or
					// goes to Jb.w otherwise; other text goes to Jb.Q. Any failure in this block
					// becomes one JT.
					bool flag3 = gS.NA(dateAfterText);
					if (flag3)
					{
						int num = gS.sF(dateAfterText, 0);
						bool flag4 = num <= 0;
						if (flag4)
						{
							dateAfter = new Jb(0L);
						}
						else
						{
							dateAfter = Jb.w(gS.se(dateAfterText, 0L), true);
						}
					}
					else
					{
						dateAfter = Jb.Q(dateAfterText);
					}
				}
				catch (Exception)
				{
					throw new JT("PopCore", "parse dateAfter error, please check whether dateAfter is set to a legal unix timeStamp or date format");
				}
				try
				{
					this.Connect();
					this.includeMessage = gS.sb(base.j.dq("IncludeMessage"), false);
					this.downloadAttachments = gS.sb(base.j.dq("DownloadAttachments"), false);
					// Counts down from connection.X(). A message for which
					// messageDate.Us(dateAfter) is positive is written and committed. Otherwise
					// the loop breaks once dateAfter.m(messageDate, 1) reaches 1, and skips
					// messages that fail both tests.
					for (int i = this.connection.X(); i > 0; i--)
					{
						this.connection.j(i);
						this.connection.fl();
						Jb messageDate = Jb.Q(this.connection.k());
						bool flag5 = messageDate.Us(dateAfter) > 0;
						if (flag5)
						{
							bool flag6 = this.includeMessage;
							if (flag6)
							{
								this.connection.fr();
								this.c(base.j.UW(), i, this.connection.w(), this.connection.d(), "");
								this.y(base.j.UW(), i);
							}
							else
							{
								this.connection.fl();
								this.y(base.j.UW(), i);
							}
							base.j.UJ();
						}
						else
						{
							bool flag7 = dateAfter.m(messageDate, 1) >= 1L;
							if (flag7)
							{
								break;
							}
						}
					}
				}
				finally
				{
					this.Disconnect();
				}
			}
		}

		public void JJ()
		{
			try
			{
				this.Connect();
				int num2 = 0;
				try
				{
					// If gS.sF throws on startid and uidmode holds, n takes startid as a UID,
					// which needs the connection opened above; otherwise the start stays 0.
					num2 = gS.sF(base.j.dq("startid"), 0);
				}
				catch (Exception)
				{
					bool flag = gS.sb(base.j.dq("uidmode"), false);
					if (flag)
					{
						num2 = this.n(gS.sx(base.j.dq("startid"), "0"));
					}
				}
				int num = num2;
				int num3 = gS.sF(base.j.dq("maxitems"), 0);
				int num4 = 0;
				// A positive start caps maxitems at that start, and a maxitems of 0 or less, or
				// above connection.X(), becomes X().
				bool flag2 = num > 0 && num3 > num;
				if (flag2)
				{
					num3 = num;
				}
				bool flag3 = num3 <= 0;
				if (flag3)
				{
					num3 = this.connection.X();
				}
				else
				{
					bool flag4 = num3 > this.connection.X();
					if (flag4)
					{
						num3 = this.connection.X();
					}
				}
				// Example where X() gives 50, itemsperpage 10 and startpageindex 2, with no start:
				// num4 = 20, num = 30 and nextPageIndex = 3. Since 20 + 10 < 50 the page holds 10,
				// so o(30, 20) handles 30 down to 21.
				bool flag5 = !gS.Wp(base.j.dq("itemsperpage")) && gS.WA(base.j.dq("itemsperpage")) > 0;
				int num5;
				if (flag5)
				{
					bool flag6 = !gS.Wp(base.j.dq("startpageindex"));
					if (flag6)
					{
						num4 = gS.WA(base.j.dq("startpageindex")) * gS.WA(base.j.dq("itemsperpage"));
						if (num == 0)
						{
							num = num3;
						}
						num -= num4;
						this.nextPageIndex = gS.WA(base.j.dq("startpageindex")) + 1;
					}
					else
					{
						bool flag7 = num == 0;
						if (flag7)
						{
							num = num3;
						}
						this.nextPageIndex = 1;
					}
					// With startpageindex 4 instead, num4 = 40 and num = 10. Because 40 + 10 >= 50
					// the page holds 10 and nextPageIndex is -1, so o(10, 0) handles 10 down to 1.
					bool flag8 = num4 + gS.WA(base.j.dq("itemsperpage")) >= num3;
					if (flag8)
					{
						num5 = num3 - num4;
						this.nextPageIndex = -1;
					}
					else
					{
						num5 = gS.WA(base.j.dq("itemsperpage"));
					}
				}
				else
				{
					bool flag9 = num == 0;
					if (flag9)
					{
						num = num3;
					}
					this.nextPageIndex = -1;
					num5 = num3;
				}
				int last = num - num5;
				this.o(num, last);
			}
			catch (Exception ex)
			{
				throw new Av(ex);
			}
			finally
			{
				this.Disconnect();
			}
		}

		/// <summary>
		/// Only U writes foundMessageIndex, so finding a match depends on ff() leading to U being
		/// called with the searched UID. A value of 0 means no match, and Av is thrown naming the
		/// UID.
		/// </summary>
		public int n(string uid)
		{
			this.searchingUid = true;
			this.searchedUid = uid;
			this.connection.ff();
			bool flag = this.foundMessageIndex == 0;
			if (flag)
			{
				throw new Av("MessageUID (" + uid + ") not found.");
			}
			return this.foundMessageIndex;
		}

		/// <summary>
		/// Handles first down to last + 1, so last itself is excluded and first &lt;= last does
		/// nothing. For each message: j(i), then fr() and the part walk when IncludeMessage holds,
		/// else fl(); then y, c(item) and UJ.
		/// </summary>
		public void o(int first, int last)
		{
			this.includeMessage = gS.sb(base.j.dq("IncludeMessage"), false);
			this.downloadAttachments = gS.sb(base.j.dq("DownloadAttachments"), false);
			for (int i = first; i > last; i--)
			{
				this.connection.j(i);
				bool flag = this.includeMessage;
				if (flag)
				{
					this.connection.fr();
					this.c(base.j.UW(), i, this.connection.w(), this.connection.d(), "");
					this.y(base.j.UW(), i);
				}
				else
				{
					this.connection.fl();
					this.y(base.j.UW(), i);
				}
				this.c(base.j.UW());
				base.j.UJ();
			}
		}

		/// <summary>
		/// Id is the index through gS.WR, or connection.C() when uidmode holds. Headers is added
		/// only when includeMessage is set.
		/// </summary>
		public void y(NmI item, int index)
		{
			bool flag = !gS.sb(base.j.dq("uidmode"), false);
			if (flag)
			{
				item.Hd("Id", gS.WR(index));
			}
			else
			{
				item.Hd("Id", this.connection.C());
			}
			item.Hd("Size", gS.WR(this.connection.j()));
			item.Hd("Subject", this.connection.P());
			item.Hd("Date", this.connection.k());
			item.Hd("From", this.connection.O());
			item.Hd("To", this.connection.U());
			item.Hd("CC", this.connection.T());
			bool flag2 = this.includeMessage;
			if (flag2)
			{
				item.Hd("Headers", this.connection.w());
			}
		}

		/// <summary>
		/// Records each non-multipart part on item and recurses into multipart parts, extending
		/// partPrefix with the 1-based number and a dot, so ids read like 2.1. The top level is the
		/// call with partPrefix "".
		/// </summary>
		public void c(NmI item, int index, string messageHeaders, string messageText, string partPrefix)
		{
			SEL mime = new SEL();
			mime.n(messageHeaders);
			mime.D(messageText);
			string attachmentFolder = gS.sx(base.j.dq("AttachmentFolder"), "");
			string emlFolder = gS.sx(base.j.dq("EMLFolder"), "");
			string subFolder = "";
			bool flag = attachmentFolder.Contains("\\");
			if (flag)
			{
				attachmentFolder = attachmentFolder.Replace("\\\\", "/");
			}
			bool flag2 = !gS.Wp(attachmentFolder) && !attachmentFolder.EndsWith("/");
			if (flag2)
			{
				attachmentFolder += "/";
			}
			bool flag3 = emlFolder.Contains("\\");
			if (flag3)
			{
				emlFolder = emlFolder.Replace("\\\\", "/");
			}
			bool flag4 = !gS.Wp(emlFolder) && !emlFolder.EndsWith("/");
			if (flag4)
			{
				emlFolder += "/";
			}
			// subFolder is "<index>/" only when X() is above 1. Example: EMLFolder "out", index 7
			// and X() 12 give "out/7/7.eml".
			bool flag5 = this.connection.X() > 1;
			if (flag5)
			{
				subFolder = index + "/";
			}
			bool overwrite = gS.sb(base.j.dq("Overwrite"), false);
			// The .eml step runs only at the top level, with downloadAttachments and an EMLFolder.
			// With Overwrite off, it is skipped when gS.D holds for the path.
			bool flag7 = this.downloadAttachments && !gS.Wp(emlFolder) && gS.Wp(partPrefix);
			if (flag7)
			{
				bool flag8 = !overwrite;
				bool flag9;
				if (flag8)
				{
					flag9 = gS.D(string.Concat(new object[]
					{
						emlFolder,
						subFolder,
						index,
						".eml"
					}));
				}
				else
				{
					flag9 = false;
				}
				bool flag10 = !flag9;
				if (flag10)
				{
					gS.o(base.j, messageHeaders, string.Concat(new object[]
					{
						emlFolder,
						subFolder,
						index,
						".eml"
					}));
					gS.M(base.j, messageText, string.Concat(new object[]
					{
						emlFolder,
						subFolder,
						index,
						".eml"
					}), true);
				}
			}
			try
			{
				mime.b();
			}
			catch (SEv ex)
			{
				// When ex.I() is 282, empty part:* fields and messageText as the body are written
				// and the method returns normally. Any other failure is rethrown through TKO.T
				// with the index.
				bool flag11 = ex.I() == 282;
				if (flag11)
				{
					item.Hd("part:contenttype#", "");
					item.Hd("part:filename#", "");
					item.Hd("part:id#", "");
					item.Hd("part:size#", "");
					item.Hd("body", messageText);
					return;
				}
				throw TKO.T("POP Core", "Could not decode MimeMessage for index id: {0} {1}", new object[]
				{
					index,
					gS.NE(ex)
				});
			}
			catch (Exception ex2)
			{
				throw TKO.T("POP Core", "Could not decode MimeMessage for index id: {0} {1}", new object[]
				{
					index,
					gS.NE(ex2)
				});
			}
			bool bodyFound = false;
			for (int i = 0; i < mime.y(); i++)
			{
				bool flag13 = mime.j(i).ToLower().StartsWith("multipart");
				if (flag13)
				{
					this.c(item, index, mime.R(i), gS.Ng(mime.o(i)), partPrefix + (i + 1).ToString() + ".");
				}
				else
				{
					string contentType = mime.j(i);
					// A part becomes the body only if item has no body yet, w(i) is "", NRJ.e
					// matches text/plain or text/html, and this call has not already taken one;
					// bodyFound is local to each call.
					bool flag14 = item.dp("body") != 0 || !mime.w(i).Equals("") || (!NRJ.e(contentType, "text/plain") && !NRJ.e(contentType, "text/html")) || bodyFound;
					if (!flag14)
					{
						bodyFound = true;
						string text5 = mime.s(i).ToLower();
						// The charset text starts right after the 8 characters of "charset=" in
						// the lowered s(i). A following ';' bounds it through NRJ.n, and quotes
						// and outer spaces are stripped before it is passed to gS.UG.
						int num = text5.IndexOf("charset=");
						bool flag16 = num == -1;
						if (flag16)
						{
							item.Hd("body", gS.Ng(mime.o(i)));
						}
						else
						{
							num += "charset=".Length;
							string text6 = NRJ.g(text5, num);
							num = text6.IndexOf(';');
							bool flag17 = num != -1;
							if (flag17)
							{
								text6 = NRJ.n(text6, 0, num);
							}
							text6 = text6.Replace("\"", "").Trim();
							item.Hd("body", gS.UG(mime.o(i), text6));
						}
					}
					else
					{
						// With AttachmentFolder set, mime.o(i) goes to gS.J at folder + subFolder
						// + the name's last segment; with Overwrite off, gS.v and gS.b supply the
						// path and the reported name. Without a folder, gS.bk fills
						// AttachmentData#.
						bool flag18 = this.downloadAttachments && !gS.Wp(mime.w(i));
						if (flag18)
						{
							string text7 = mime.w(i);
							bool flag19 = !gS.Wp(attachmentFolder);
							if (flag19)
							{
								gS.R(attachmentFolder + subFolder);
								string attachmentName = TKK.GetAttachmentFileName(mime.w(i));
								string text8 = attachmentFolder + subFolder + attachmentName;
								bool flag20 = overwrite;
								if (flag20)
								{
									text7 = mime.w(i);
								}
								else
								{
									try
									{
										text8 = gS.v(attachmentName, attachmentFolder + subFolder);
										text7 = gS.b(text8);
									}
									catch (System.IO.IOException ex3)
									{
										throw new JT("IOException", gS.NE(ex3));
									}
								}
								gS.J(base.j, mime.o(i), text8);
								item.Hd("AttachmentData#", "Saved to: " + attachmentFolder);
							}
							else
							{
								bool flag21 = gS.Wp(attachmentFolder);
								if (flag21)
								{
									item.Hd("AttachmentData#", gS.bk(mime.o(i)));
								}
							}
							item.Hd("Attachments#", text7);
						}
					}
					// With partId set, parts whose partPrefix plus number differs hit continue,
					// which also skips their part:* fields; otherwise partFileName is compared
					// with w(i). The matching part goes to localFile, with "content" holding that
					// path, or else into "content" itself, through gS.bI for popgetpart.
					bool flag22 = !gS.Wp(this.partId);
					if (flag22)
					{
						bool flag23 = !this.partId.Equals(partPrefix + (i + 1));
						if (flag23)
						{
							continue;
						}
						bool flag24 = !gS.Wp(this.localFile);
						if (flag24)
						{
							gS.J(base.j, mime.o(i), this.localFile);
							item.Hd("content", this.localFile);
						}
						else
						{
							bool flag25 = !gS.Wp(item.dU("operation")) && item.dU("operation").ToLower().Equals("popgetpart");
							if (flag25)
							{
								item.Hd("content", gS.Ng(gS.bI(mime.o(i))));
							}
							else
							{
								item.Hd("content", gS.Ng(mime.o(i)));
							}
						}
					}
					else
					{
						bool flag26 = !gS.Wp(this.partFileName);
						if (flag26)
						{
							bool flag27 = !this.partFileName.Equals(gS.sx(mime.w(i), ""));
							if (flag27)
							{
								continue;
							}
							bool flag28 = !gS.Wp(this.localFile);
							if (flag28)
							{
								gS.J(base.j, mime.o(i), this.localFile);
								item.Hd("content", this.localFile);
							}
							else
							{
								bool flag29 = !gS.Wp(item.dU("operation")) && item.dU("operation").ToLower().Equals("popgetpart");
								if (flag29)
								{
									item.Hd("content", gS.Ng(gS.bI(mime.o(i))));
								}
								else
								{
									item.Hd("content", gS.Ng(mime.o(i)));
								}
							}
						}
					}
					bool flag30 = !gS.Wp(item.dU("operation")) && item.dU("operation").ToLower().Equals("popgetpart");
					if (flag30)
					{
						this.y(item, 0);
					}
					item.Hd("part:contenttype#", gS.sx(mime.j(i), ""));
					item.Hd("part:filename#", gS.sx(mime.w(i), ""));
					item.Hd("part:id#", partPrefix + (i + 1));
					item.Hd("part:size#", gS.WR(mime.A(i)));
				}
			}
			// At the top level, if no part became the body and item has none, the whole
			// messageText is used.
			bool flag31 = !bodyFound && gS.Wp(partPrefix) && item.dp("body") == 0;
			if (flag31)
			{
				item.Hd("body", messageText);
			}
		}

		/// <summary>
		/// The checks run after Connect, so Disconnect in finally follows them too. id is required,
		/// plus partid or partfilename, and partid wins when both are given. A null "content" after
		/// the walk means no part matched, and the not-found error is thrown.
		/// </summary>
		public void JB()
		{
			try
			{
			this.Connect();
			bool flag = gS.Wp(base.j.dq("id"));
			if (flag)
			{
				throw TKO.T("POP Core", "Id must be specified.", new object[0]);
			}
			bool flag2 = gS.Wp(base.j.dq("partid")) && gS.Wp(base.j.dq("partfilename"));
			if (flag2)
			{
				throw TKO.T("POP Core", "PartId or PartFileName must be specified.", new object[0]);
			}
			bool flag3 = !gS.Wp(base.j.dq("partid"));
			if (flag3)
			{
				this.partId = base.j.dq("partid");
			}
			else
			{
				bool flag4 = !gS.Wp(base.j.dq("partfilename"));
				if (flag4)
				{
					this.partFileName = base.j.dq("partfilename");
				}
			}
			bool flag5 = !gS.Wp(base.j.dq("localfile"));
			if (flag5)
			{
				this.localFile = base.j.dq("localfile");
			}
			this.downloadAttachments = false;
			int index = gS.WA(base.j.dq("id"));
			this.connection.j(index);
			this.connection.fr();
			this.c(base.j.UW(), index, this.connection.w(), this.connection.d(), "");
			NmI item = base.j.UW();
			bool flag6 = item.dU("content") == null;
			if (flag6)
			{
				throw TKO.T("POP Core", "The requested attachment part or file could not be found.", new object[0]);
			}
			base.j.UJ();
			}
			finally
			{
				this.Disconnect();
			}
		}

		public void c(NmI item)
		{
			bool flag = this.nextPageIndex > 0;
			if (flag)
			{
				item.Hd("nextpageindex", gS.WR(this.nextPageIndex));
			}
		}

		/// <summary>
		/// Any failure, including one from Connect, is rethrown through TKO.T as the deleting
		/// error, and Disconnect still runs.
		/// </summary>
		public void JE()
		{
			try
			{
				this.Connect();
				this.connection.j(gS.WA(base.j.dq("Id")));
				this.connection.Z();
			}
			catch (Exception ex)
			{
				throw TKO.T("POP Core", "Error deleting POP message. {0}", new object[]
				{
					gS.NE(ex)
				});
			}
			finally
			{
				this.Disconnect();
			}
		}

		public void U(int messageNumber, string messageUid, int messageSize)
		{
			bool flag = this.searchingUid;
			if (flag)
			{
				bool flag2 = this.searchedUid.Equals(messageUid);
				if (flag2)
				{
					this.foundMessageIndex = messageNumber;
					this.searchingUid = false;
				}
			}
		}

		public void F(int direction, long bytesTransferred, int percentDone, byte[] text, bool endOfLine)
		{
		}

		public void YG(string field, string value)
		{
		}

		/// <summary>
		/// Prefixes types 0, 1 and 2 as POP Client, Server and Status; other types get no prefix.
		/// Writes only when verbosity is 2 and the type is 2, or when verbosity is above 2. Every
		/// exception is swallowed, so a logging failure never reaches the caller.
		/// </summary>
		public void Yl(int type, string message)
		{
			string text = "";
			bool flag = type == 0;
			if (flag)
			{
				text = "POP Client: ";
			}
			else
			{
				bool flag2 = type == 1;
				if (flag2)
				{
					text = "POP Server: ";
				}
				else
				{
					bool flag3 = type == 2;
					if (flag3)
					{
						text = "POP Status: ";
					}
				}
			}
			try
			{
				bool flag4 = base.j != null;
				if (flag4)
				{
					string text2 = base.j.dq("logfile");
					int num = gS.sF(base.j.dq("verbosity"), 0);
					string text3 = base.j.dq("connectionid");
					bool flag5 = !gS.Wp(text3);
					if (flag5)
					{
						text = gS.UK("[Connection: {0}]\t{1}", new string[]
						{
							text3,
							text
						});
					}
					bd log = bd.v(text2);
					// The whole client line is replaced when it contains "PASS" (case-sensitive),
					// so the password text is not written to the log.
					bool flag6 = type == 0 && message.Contains("PASS");
					if (flag6)
					{
						message = "PASS *****";
					}
					bool flag7 = log != null && ((num == 2 && type == 2) || num > 2);
					if (flag7)
					{
						log.m((type == 2) ? 2 : 3, "{0}{1}", new string[]
						{
							text,
							message
						});
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Keeps what follows the last '/', '\' or ':'. "C:\docs\a.pdf" gives "a.pdf", and a name
		/// with none of them is returned whole because the index is -1.
		/// </summary>
		private static string GetAttachmentFileName(string name)
		{
			int num = Math.Max(name.LastIndexOf('/'), Math.Max(name.LastIndexOf('\\'), name.LastIndexOf(':')));
			return name.Substring(num + 1);
		}

		private static object syncRoot = new object();

		private static Ndd connectionPool = new Ndd();
	}
}
