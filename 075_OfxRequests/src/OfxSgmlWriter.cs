/*
 * Rewrites a character stream so that an element whose name is not registered gets an end tag
 * inserted before the next tag that follows it. Names are kept in one space-delimited string, and
 * OpenElement checks a name against it. For an unregistered element that is not self-closing,
 * OpenElement records the name and switches WriteChar into a small state machine. WriteChar then
 * buffers each following tag and, unless that tag is the element's own end tag, writes "/name><"
 * ahead of it. CloseElement and BeginDocument return the machine to pass-through.
 */
using OfxRequests;

namespace OfxRequests
{
	internal sealed class OfxSgmlWriter : OfxReader
	{
		/// <summary>
		/// Seeds the list with one space so that every name can later be matched as " NAME ", with
		/// a space on both sides.
		/// </summary>
		public OfxSgmlWriter(object owner, object options) : base(owner, options)
		{
			tagList.set(" ");
		}

		/// <summary>
		/// Searches for the name padded with a space on each side, so a name that is only a prefix
		/// of a registered one does not count as present. For example, "PMTINFO" is not found
		/// inside " PMTINFO2 ". A name that is already present is skipped, so duplicates are
		/// harmless. The method returns 0 in every case.
		/// </summary>
		public int AddTagName(string name)
		{
			int result = 0;
			TextBuffer entry = new TextBuffer();
			entry.set(" ");
			entry.append(name);
			entry.append(" ");
			int value;
			if (tagList.indexOf(entry.toString()) < 0)
			{
				// Appends entry.get(1) rather than the whole padded entry, so what the list gains
				// depends on what get(1) returns for this buffer.
				tagList.append(entry.get(1));
			}
			value = result;
			return value;
		}

		/// <summary>
		/// Returns the raw space-delimited list, including its leading space.
		/// </summary>
		public string GetTagList()
		{
			string result = tagList.toString();
			return result;
		}

		/// <summary>
		/// State 0 passes characters straight through. State 1 also passes them through until a
		/// '&lt;' appears, and then moves to state 2. In state 2, characters are held in pendingTag
		/// instead of being written, until a '&gt;' arrives.
		/// </summary>
		protected internal override void WriteChar(char c)
		{
			int current = state;
			switch (current)
			{
			case 0:
				base.WriteChar(c);
				break;
			case 1:
				if (c == '<')
				{
					state = 2;
				}
				// The '<' itself is written here, so in state 2 only the text after it is held
				// back.
				base.WriteChar(c);
				break;
			case 2:
				if (c == '>')
				{
					// The end tag of the open element is let through unchanged. Any other tag
					// first gets the open element's end tag. With openTag "NAME", receiving "X>"
					// writes "/NAME><X>", so "<X>" becomes "</NAME><X>", while "/NAME>" writes
					// "/NAME>" alone.
					if (!pendingTag.equals("/" + openTag.toString()))
					{
						WriteText("/");
						WriteText(openTag.toString());
						WriteText("><");
					}
					WriteText(pendingTag.toString());
					WriteText(">");
					// The state stays at 2 after the tag is emitted, so later characters are
					// buffered the same way until CloseElement resets it.
					pendingTag.clear();
				}
				else
				{
					pendingTag.append(c);
				}
				break;
			}
		}

		/// <summary>
		/// Writes through base.WriteChar directly, so text inserted from state 2 is not fed back
		/// into this class's state machine.
		/// </summary>
		private void WriteText(string text)
		{
			for (int index = 0; index < text.Length; ++index)
			{
				base.WriteChar(text[index]);
			}
		}

		/// <summary>
		/// Clears state and openTag before the base class starts the document, so nothing from an
		/// earlier document triggers an insertion. The encoding is set after the base call.
		/// </summary>
		public override void BeginDocument()
		{
			state = 0;
			openTag.clear();
			base.BeginDocument();
			setEncoding("ISO-8859-1");
		}

		/// <summary>
		/// Starts tracking only from state 0, so an element opened while another is already being
		/// tracked does not replace openTag. Self-closing elements and registered names leave the
		/// state unchanged. The state is set before the base call, so the characters the base
		/// writes for this element already pass through state 1.
		/// </summary>
		public override void OpenElement(string uri, string prefix, string tagName, bool selfClosing)
		{
			TextBuffer entry;
			if (state == 0 && !selfClosing)
			{
				entry = new TextBuffer();
				entry.set(" ");
				entry.append(tagName);
				entry.append(" ");
				if (tagList.indexOf(entry.toString()) == -1)
				{
					state = 1;
					openTag.set(tagName);
				}
			}
			base.OpenElement(uri, prefix, tagName, selfClosing);
		}

		/// <summary>
		/// Resets only from state 2. If no '&lt;' has been seen since the element opened, the state
		/// remains 1 after this call.
		/// </summary>
		public override void CloseElement(string uri, string prefix, string tagName, bool selfClosing)
		{
			if (state == 2 && !selfClosing)
			{
				state = 0;
				openTag.clear();
			}
			base.CloseElement(uri, prefix, tagName, selfClosing);
		}

		/// <summary>
		/// Each call goes through AddTagName, so a repeated name is stored once and the order of
		/// the calls has no effect on lookups. Every name registered here is treated by OpenElement
		/// as one that needs no inserted end tag.
		/// </summary>
		public void RegisterTagNames()
		{
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("CLIENTENROLL");
			AddTagName("WEBENROLL");
			AddTagName("OTHERENROLL");
			AddTagName("");
			AddTagName("");
			AddTagName("ENROLLRQ");
			AddTagName("ENROLLRS");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("CHGUSERINFORQ");
			AddTagName("CHGUSERINFORS");
			AddTagName("CHGUSERINFOSYNCRQ");
			AddTagName("CHGUSERINFOSYNCRS");
			AddTagName("ACCTINFORQ");
			AddTagName("ACCTINFORS");
			AddTagName("ACCTINFO");
			AddTagName("");
			AddTagName("");
			AddTagName("SVCADD");
			AddTagName("SVCDEL");
			AddTagName("");
			AddTagName("ACCTSYNCRQ");
			AddTagName("ACCTSYNCRS");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("BANKMAILRQ");
			AddTagName("BANKMAILRS");
			AddTagName("BANKMAILSYNCRQ");
			AddTagName("BANKMAILSYNCRS");
			AddTagName("CHKMAILRQ");
			AddTagName("CHKMAILRS");
			AddTagName("DEPMAILRQ");
			AddTagName("DEPMAILRS");
			AddTagName("USERS.BANKINFO");
			AddTagName("ODPACT");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("STMTENDRQ");
			AddTagName("STMTENDRS");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("INTRARQ");
			AddTagName("INTRARS");
			AddTagName("INTRAMODRQ");
			AddTagName("INTRAMODRS");
			AddTagName("INTRACANRQ");
			AddTagName("INTRACANRS");
			AddTagName("INTRASYNCRQ");
			AddTagName("INTRASYNCRS");
			AddTagName("RECINTRARQ");
			AddTagName("RECINTRARS");
			AddTagName("RECINTRAMODRQ");
			AddTagName("RECINTRAMODRS");
			AddTagName("RECINTRACANRQ");
			AddTagName("RECINTRACANRS");
			AddTagName("RECINTRASYNCRQ");
			AddTagName("RECINTRASYNCRS");
			AddTagName("");
			AddTagName("");
			AddTagName("INTERRQ");
			AddTagName("INTERRS");
			AddTagName("");
			AddTagName("");
			AddTagName("INTERMODRQ");
			AddTagName("INTERMODRS");
			AddTagName("INTERCANRQ");
			AddTagName("INTERCANRS");
			AddTagName("INTERSYNCRQ");
			AddTagName("INTERSYNCRS");
			AddTagName("RECINTERRQ");
			AddTagName("RECINTERRS");
			AddTagName("RECINTERMODRQ");
			AddTagName("RECINTERMODRS");
			AddTagName("RECINTERCANRQ");
			AddTagName("RECINTERCANRS");
			AddTagName("RECINTERSYNCRQ");
			AddTagName("RECINTERSYNCRS");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("WIRERQ");
			AddTagName("WIRERS");
			AddTagName("WIRECANRQ");
			AddTagName("WIRECANRS");
			AddTagName("WIRESYNCRQ");
			AddTagName("WIRESYNCRS");
			AddTagName("WIREBENEFICIARY");
			AddTagName("WIREDESTBANK");
			AddTagName("");
			AddTagName("");
			AddTagName("IMAGERQ");
			AddTagName("IMAGEDATA");
			AddTagName("EXTDNAME");
			AddTagName("USERS.STMT");
			AddTagName("");
			AddTagName("BANKACCTINFO");
			AddTagName("BANKTRANLIST");
			AddTagName("LEDGERBAL");
			AddTagName("AVAILBAL");
			AddTagName("CLOSING");
			AddTagName("DTOPEN");
			AddTagName("");
			AddTagName("CHKRANGE");
			AddTagName("CHKDESC");
			AddTagName("");
			AddTagName("XFERINFO");
			AddTagName("EXTBANKDESC");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("CCCLOSING");
			AddTagName("CCACCTINFO");
			AddTagName("");
			AddTagName("CCACCTTO");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("LOANTRANLIST");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("LOANMAILRQ");
			AddTagName("LOANMAILRS");
			AddTagName("");
			AddTagName("");
			AddTagName("LOANMAILSYNCRQ");
			AddTagName("LOANMAILSYNCRS");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("LOANTRNAMT");
			AddTagName("LOANACCTINFO");
			AddTagName("");
			AddTagName("LOANACCTTO");
			AddTagName("PRINBAL");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("BILLPAYMSGSET");
			AddTagName("BILLPAYMSGSETV1");
			AddTagName("BILLPAYMSGSETV2");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("PMTRQ");
			AddTagName("PMTMODRQ");
			AddTagName("PMTCANCRQ");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("PMTINQRQ");
			AddTagName("PAYEERQ");
			AddTagName("PAYEEMODRQ");
			AddTagName("PAYEEDELRQ");
			AddTagName("PMTRS");
			AddTagName("PMTMODRS");
			AddTagName("PMTCANCRS");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("PMTINQRS");
			AddTagName("PAYEERS");
			AddTagName("PAYEEMODRS");
			AddTagName("PAYEEDELRS");
			AddTagName("BPACCTINFO");
			AddTagName("PMTINFO");
			AddTagName("PMTINFO2");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("INVOICE");
			AddTagName("DISCOUNT");
			AddTagName("ADJUSTMENT");
			AddTagName("LINEITEM");
			AddTagName("EXTDPAYEE");
			AddTagName("PAYEE");
			AddTagName("PMTSYNCRQ");
			AddTagName("");
			AddTagName("PAYEESYNCRQ");
			AddTagName("PMTMAILSYNCRQ");
			AddTagName("PMTSYNCRS");
			AddTagName("");
			AddTagName("PAYEESYNCRS");
			AddTagName("PMTMAILSYNCRS");
			AddTagName("PMTMAILRQ");
			AddTagName("PMTMAILRS");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("INVMAILSYNCRQ");
			AddTagName("INVMAILSYNCRS");
			AddTagName("");
			AddTagName("");
			AddTagName("INVMAILRQ");
			AddTagName("INVMAILRS");
			AddTagName("INVSECLIST");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("SECLISTRQ");
			AddTagName("SECRQ");
			AddTagName("SECID");
			AddTagName("SECLIST");
			AddTagName("SECINFO");
			AddTagName("DEBTINFO");
			AddTagName("MFINFO");
			AddTagName("MFASSETCLASS");
			AddTagName("PORTION");
			AddTagName("FIMFASSETCLASS");
			AddTagName("FIPORTION");
			AddTagName("OPTINFO");
			AddTagName("OTHERINFO");
			AddTagName("STOCKINFO");
			AddTagName("");
			AddTagName("INVACCTTO");
			AddTagName("INVACCTINFO");
			AddTagName("INCTRAN");
			AddTagName("INCPOS");
			AddTagName("INVTRANLIST");
			AddTagName("INVBANKTRAN");
			AddTagName("INVTRAN");
			AddTagName("INVBUY");
			AddTagName("INVSELL");
			AddTagName("BUYDEBT");
			AddTagName("BUYMF");
			AddTagName("BUYOPT");
			AddTagName("BUYOTHER");
			AddTagName("BUYSTOCK");
			AddTagName("CLOSUREOPT");
			AddTagName("INCOME");
			AddTagName("INVEXPENSE");
			AddTagName("");
			AddTagName("");
			AddTagName("MARGININTEREST");
			AddTagName("REINVEST");
			AddTagName("RETOFCAP");
			AddTagName("SELLDEBT");
			AddTagName("SELLMF");
			AddTagName("SELLOPT");
			AddTagName("SELLOTHER");
			AddTagName("SELLSTOCK");
			AddTagName("SPLIT");
			AddTagName("TRANSFER");
			AddTagName("INVOOLIST");
			AddTagName("OO");
			AddTagName("OOBUYDEBT");
			AddTagName("OOBUYMF");
			AddTagName("OOBUYOPT");
			AddTagName("OOBUYOTHER");
			AddTagName("OOBUYSTOCK");
			AddTagName("OOSELLDEBT");
			AddTagName("OOSELLMF");
			AddTagName("OOSELLOPT");
			AddTagName("OOSELLOTHER");
			AddTagName("OOSELLSTOCK");
			AddTagName("");
			AddTagName("INVPOSLIST");
			AddTagName("INVPOS");
			AddTagName("POSDEBT");
			AddTagName("POSMF");
			AddTagName("POSOPT");
			AddTagName("POSOTHER");
			AddTagName("POSSTOCK");
			AddTagName("INVBAL");
			AddTagName("BALLIST");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("AT.FILLIST");
			AddTagName("AT.FILLAGG");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("MAILRQ");
			AddTagName("MAIL");
			AddTagName("MSGBODY");
			AddTagName("MAILRS");
			AddTagName("MAILSYNCRQ");
			AddTagName("MAILSYNCRS");
			AddTagName("GETMIMERQ");
			AddTagName("GETMIMERS");
			AddTagName("OFX");
			AddTagName("STATUS");
			AddTagName("BAL");
			AddTagName("");
			AddTagName("BANKACCTTO");
			AddTagName("CURRENCY");
			AddTagName("ORIGCURRENCY");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("PROFRQ");
			AddTagName("PROFRS");
			AddTagName("MSGSETLIST");
			AddTagName("MSGSETCORE");
			AddTagName("SIGNONINFOLIST");
			AddTagName("SIGNONINFO");
			AddTagName("TAX1099MSGSET");
			AddTagName("TAX1099MSGSETV1");
			AddTagName("TAX1099MSGSETV2");
			AddTagName("XFERPROF");
			AddTagName("");
			AddTagName("EMAILPROF");
			AddTagName("IMAGEPROF");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("");
			AddTagName("SONRQ");
			AddTagName("FI");
			AddTagName("MFACHALLENGEANSWER");
			AddTagName("SONRS");
			AddTagName("");
			AddTagName("");
			AddTagName("CHALLENGERQ");
			AddTagName("CHALLENGERS");
			AddTagName("MFACHALLENGERQ");
			AddTagName("MFACHALLENGERS");
			AddTagName("MFACHALLENGE");
			AddTagName("AMEX.APRLIST");
			AddTagName("APR1");
			AddTagName("APR2");
			AddTagName("APR3");
			AddTagName("APR4");
		}

		/// <summary>
		/// Holds the WriteChar mode: 0 pass-through, 1 waiting for '&lt;', 2 buffering a tag.
		/// </summary>
		private int state;
		private TextBuffer tagList = new TextBuffer();
		/// <summary>
		/// Holds the characters of the tag currently being read between '&lt;' and '&gt;'. It is
		/// cleared after each tag is emitted.
		/// </summary>
		private TextBuffer pendingTag = new TextBuffer();
		/// <summary>
		/// Holds the name of the unregistered element being tracked. It is empty when nothing is
		/// tracked.
		/// </summary>
		private TextBuffer openTag = new TextBuffer();
	}
}
