/*
 * Extends the IMAP connection with the X-GM search terms, labels and message and thread IDs. Each
 * event method first runs the base handling and then repeats the call on driver when the provider
 * implements YR. B stores the three X-GM values of each message, and T(label) and k select a
 * mailbox through SelectMailbox, which sets the label context only for that call. T() checks the
 * CAPABILITY reply, which M gathers into capabilityResponse while inIdle is set.
 */
namespace reo150R
{
	using System;
	
	/// <summary>
	/// <para>
	/// Class encapsulating connecting to an IMAP server.
	/// </para>
	/// </summary>
	internal sealed class YQ : YD, YR, Yo
	{
		/// <summary>
		/// When true, T() sends CAPABILITY and aborts the connection if X-GM-EXT-1 is absent; n
		/// sets it through "CheckGmailExtensions".
		/// </summary>
		private bool m_IsCapabilityGmailExt;
		/// <summary>
		/// True only while T() waits for the CAPABILITY reply, so that M captures just those lines.
		/// </summary>
		private bool inIdle;
		/// <summary>
		/// Criteria that hK appends to the search string.
		/// </summary>
		private Yv mailboxSearch = new Yv();
		/// <summary>
		/// Holds the labels from the last B call, or the label given to T(label), which
		/// SelectMailbox then uses.
		/// </summary>
		private vU gmailLabels = new vU();
		private vU gmailMessageID = new vU();
		private vU gmailThreadID = new vU();
		private vU capabilityResponse = new vU();
		/// <summary>
		/// Stays null unless the provider implements YR, so every forwarding call checks it first.
		/// </summary>
		private YR driver = null;
	
		
		/// <summary>
		/// <para>
		/// Creates a new instance of the YQ class.
		/// </para>
		/// </summary>
		public YQ(object provider, object dataFeedServer) : base(provider, dataFeedServer)
		{
			if (provider is YR)
			{
				this.driver = (YR) provider;
			}
			
			// The item list is the standard IMAP FETCH items plus X-GM-MSGID, X-GM-THRID and
			// X-GM-LABELS.
			oF("(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)");
			this.m_IsCapabilityGmailExt = true;
		}
		
		public void C(string p1, int p2, string p3)
		{
			// The three-argument event goes to the four-argument base.h, with null as the last
			// argument.
			base.h(p1, p2, p3, (string) null);
			
			if (this.driver != null)
			{
				this.driver.C(p1, p2, p3);
			}
		}
		
		public void s(int p1, long p2, int p3, string p4)
		{
			// The base receives p2 narrowed to int, while driver still gets the full long value.
			base.s(p1, (int) p2, p4);
			
			if (this.driver != null)
			{
				this.driver.s(p1, p2, p3, p4);
			}
		}
		
		public override void I(string p1, string p2)
		{
			base.I(p1, p2);
			
			if (this.driver != null)
			{
				this.driver.I(p1, p2);
			}
		}
		
		public override void D(string p1, string p2, string p3)
		{
			
			base.D(p1, p2, p3);
			
			if (this.driver != null)
			{
				this.driver.D(p1, p2, p3);
			}
		}
		
		public void u(string p1, string p2, string p3)
		{
			
			// Here the base work is done by Q rather than by a base override of u.
			Q(p1, p2, p3);
			
			if (this.driver != null)
			{
				this.driver.u(p1, p2, p3);
			}
		}
		
		
		public override void h(string p1, long p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9)
		{
			base.h(p1, p2, p3, p4, p5, p6, p7, p8, p9);
			
			if (this.driver != null)
			{
				this.driver.h(p1, p2, p3, p4, p5, p6, p7, p8, p9);
			}
		}
		
		public override void M(int p1, System.String p2)
		{
			// Each line is followed by CRLF, so capabilityResponse holds the full reply text that
			// T() then searches.
			if (inIdle)
			{
				capabilityResponse.J(p2);
				capabilityResponse.J("\r\n");
			}
			
			
			base.M(p1, p2);
			
			if (this.driver != null)
			{
				this.driver.M(p1, p2);
			}
		}
		
		public override void hQ(int p1)
		{
			base.hQ(p1);
			
			if (this.driver != null)
			{
				this.driver.hQ(p1);
			}
		}
		
		public override void hg(int p1)
		{
			base.hg(p1);
			
			if (this.driver != null)
			{
				this.driver.hg(p1);
			}
		}
		
		public override void F(int p1, string p2)
		{
			base.F(p1, p2);
			
			if (this.driver != null)
			{
				this.driver.F(p1, p2);
			}
		}

		/// <summary>
		/// The criteria are added in a fixed order: raw query, message ID, thread ID, then labels.
		/// For example, "UNSEEN" with thread ID 123 becomes "UNSEEN X-GM-THRID 123".
		/// </summary>
		protected internal override System.String hK(System.String search)
		{
			// If all four criteria are empty, the search string is returned unchanged.
			if (mailboxSearch.N().Length > 0 || mailboxSearch.T().Length > 0 || mailboxSearch.w().Length > 0 || (mailboxSearch.S().Length > 0))
			{
				if (mailboxSearch.N().Length > 0)
				{
					// A separator is added only when the text is non-empty and has no trailing
					// space, so an empty search gets no leading space.
					if (search.Length > 0 && !search.EndsWith(" "))
					{
						search += " ";
					}
					
					// The raw query goes inside quotes; backslashes and quotes within it are escaped and
					// line breaks become spaces.
					search += "X-GM-RAW \"" + mailboxSearch.N().Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", " ").Replace("\n", " ") + "\"";
				}
				
				if (mailboxSearch.T().Length > 0)
				{
					if (search.Length > 0 && !search.EndsWith(" "))
					{
						search += " ";
					}
					
					search += "X-GM-MSGID " + mailboxSearch.T();
				}
				
				
				if (mailboxSearch.w().Length > 0)
				{
					if (search.Length > 0 && !search.EndsWith(" "))
					{
						search += " ";
					}
					
					search += "X-GM-THRID " + mailboxSearch.w();
				}
				
				
				System.String labels = mailboxSearch.S();
				
				// The enclosing parentheses of a label list are handled by Ie before the label
				// text is used.
				if (labels.StartsWith("("))
				{
					labels = Ie.OO(labels, 1);
				}
				
				
				if (labels.EndsWith(")"))
				{
					labels = Ie.G(labels, 0, (labels.Length - 1));
				}
				
				
				// If nothing is left of the labels, no X-GM-LABELS term is added.
				if (labels.Length > 0)
				{
					if (search.Length > 0 && !search.EndsWith(" "))
					{
						search += " ";
					}
					
					search += "X-GM-LABELS " + labels;
				}
			}
			
			return search;
		}
		
		
		public void S(System.String value)
		{
			c(value);
		}
		
		
		
		/// <summary>
		/// The getter and setter pairs for labels, message ID and thread ID share the fields that B
		/// fills for each message.
		/// </summary>
		public System.String d()
		{
			System.String gmailLabels = this.gmailLabels.w();
			
			return gmailLabels;
		}
		
		public void f(System.String gmailLabels)
		{
			this.gmailLabels.O(gmailLabels);
		}
		
		
		public System.String i()
		{
			System.String gmailMessageID = this.gmailMessageID.w();
			
			
			return gmailMessageID;
		}
		
		public void i(System.String gmailMessageID)
		{
			this.gmailMessageID.O(gmailMessageID);
		}
		
		
		public System.String J()
		{
			System.String gmailThreadID = this.gmailThreadID.w();
			
			
			return gmailThreadID;
		}
		
		public void J(System.String gmailThreadID)
		{
			this.gmailThreadID.O(gmailThreadID);
		}

		/// <summary>
		/// The X-GM values are stored before base.B and driver.B run, so code reading d, i or J
		/// during those calls sees this message's values.
		/// </summary>
		public override void B(System.String p1, string p2, string p3, string p4, string p5, long p6, string p7, string p8, string p9)
		{
			i(p7);
			J(p8);
			f(p9);
			
			base.B(p1, p2, p3, p4, p5, p6, p7, p8, p9);
			
			if (this.driver != null)
			{
				this.driver.B(p1, p2, p3, p4, p5, p6, p7, p8, p9);
			}
		}
		
		
		/// <summary>
		/// <para>
		/// Select the mailbox with containing messages with the specified Gmail labels.
		/// </para>
		/// </summary>
		public void T(System.String gmailLabel)
		{
			// Error 630 is raised before any state changes.
			if (((Yt) this).y(gmailLabel) == 0)
			{
				throw new Iv(630, "Labels should not be empty.");
			}
			
			this.gmailLabels.O(gmailLabel);
			SelectMailbox(1);
		}
		
		
		/// <summary>
		/// Uses whatever labels were stored earlier by f, T(label) or B.
		/// </summary>
		public void k()
		{
			SelectMailbox(0);
		}

		/// <summary>
		/// <para>
		/// Verifies that the server supports the Gmail extensions.
		/// </para>
		/// </summary>
		public void T()
		{
			N();
			
			if (this.m_IsCapabilityGmailExt)
			{
				// capabilityResponse is cleared first, so only this reply's lines are tested.
				inIdle = true;
				capabilityResponse.r();
				U("CAPABILITY");
				inIdle = false;
				if (!HasNotificationSupport(capabilityResponse.w()))
				{
					// b() runs before error 635 is thrown.
					b();
					throw new Iv(635, "Gmail extensions are not supported: Connection aborted.");
				}
			}
		}

		/// <summary>
		/// conn.S() selects a read, which returns "True" or "False". "Idle" is read-only: a write
		/// returns "" and changes nothing. Other names go to the base.
		/// </summary>
		protected internal override System.String n(IQ conn)
		{
			if (conn.d("CheckGmailExtensions"))
			{
				if (conn.S())
				{
					return Convert.ToString(this.m_IsCapabilityGmailExt);
				}
				
				
				this.m_IsCapabilityGmailExt = conn.O();
				
				return "";
			}
			
			
			if (conn.d("Idle"))
			{
				if (conn.S())
				{
					return Convert.ToString(this.Nb());
				}
				
				return "";
			}
			
			else
			{
				return base.n(conn);
			}
		}
		

		/// <summary>
		/// Type 0 calls Qf, type 1 calls k with QJ(), type 2 calls Qh, and any other value does
		/// nothing. The X-GM-LABELS setting and the mailbox value are reset in finally, even when
		/// the call throws.
		/// </summary>
		private void SelectMailbox(int type)
		{
			vU finalMailboxList = new vU();
			
			H("X-GM-LABELS");
			finalMailboxList.J(gmailLabels.w());
			base.T(finalMailboxList.w());
			
			try
			{
				if (type == 0)
				{
					Qf();
				}
				else if (type == 1)
				{
					this.k(QJ());
				}
				else if (type == 2)
				{
					Qh();
				}
			}
			finally
			{
				H("");
				base.T("");
			}
		}
		
		private bool HasNotificationSupport(string capabilityList)
		{
			// A plain substring test over the whole reply text.
			bool result = capabilityList.Contains("X-GM-EXT-1");
			
			return result;
		}
	}
}
