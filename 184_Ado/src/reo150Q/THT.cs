using EvdeFen.ODBCm;

namespace reo150Q {
	/// <summary>
	/// Searches the messages in the selected mailbox of an IMAP server.
	/// </summary>
	class THT : TbU, xO {

		/// <summary>
		/// The name of this procedure.
		/// </summary>
		static private string procedureName = "search";

		/// <summary>
		/// executes the procedure once the connections and procedures are setup
		/// </summary>
		/// <param name="rsCtx">an object with all MelmeTro context.</param>
		public void eV(TgS rsCtx) {
			// A new connection object is built from the context on every call, so no state carries
			// over between executions.
			TLA conn = new TLA(rsCtx);
			// A missing isgmailspecial input counts as false, so the Gmail-specific mode is
			// opt-in.
			bool isGmailSpecial = Tqg.C(rsCtx.Se("isgmailspecial"), false);
			
			// The Gmail switch must be set before the search runs, because Nu is called right
			// after on the same connection.
			if (isGmailSpecial) {
				conn.m(true);
			}
			// Runs the search on the mailbox and criteria given in the context inputs.
			conn.Nu();

		}

		/// <summary>
		/// Returns the xml meta information for this procedure in the form of an xml string
		/// </summary>
		/// <returns>procedure meta information in xml</returns>
		public string WB() {
			// The returned XML lists the inputs and outputs the driver exposes for this procedure,
			// so each input name here must match what the connection reads from the context.
			TRj insertInfo = new TRj();
			insertInfo.Oy("<rsb:info desc='Search the messages in the selected mailbox.'>");
			insertInfo.Oy(G);
			insertInfo.Oy(c);
			insertInfo.Oy(Tmx.b("imap"));
			insertInfo.Oy("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
			insertInfo.Oy("<input name=mailbox             desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
			insertInfo.Oy("<input name=maxitems            desc='The maximum number of messages to list. The default lists all messages matching the search.' />");
			// searchcriteria defaults to ALL, so leaving it out returns every message, up to
			// maxitems.
			insertInfo.Oy("<input name=searchcriteria      desc='The search criteria to use for the search operation (ie, SENTSINCE dd-MMM-yyyy).' required='true' default='ALL'/>");
			insertInfo.Oy("<input name=sortcriteria        desc='List of sort field criteria for the results (i.e.. ARRIVAL, DATE, CC, FROM, SUBJECT, TO, SIZE). The sort order is ascending unless you use the &apos;REVERSE&apos; keyword, as in &apos;REVERSE DATE&apos;.' />");
			insertInfo.Oy("<input name=isGmailSpecial      desc='Whether to accept special IMAP commands for the google server' default='FALSE' />");
			insertInfo.Oy("<output name=id                 desc='The id of the current message that matches the search criteria.'/>");
			insertInfo.Oy("<output name=size               desc='The size of the current message that matches the search criteria.'/>");
			insertInfo.Oy("<output name=subject            desc='The subject of the current message that matches the search criteria.'/>");
			insertInfo.Oy("<output name=date               desc='The date of the current message that matches the search criteria.'/>");
			insertInfo.Oy("<output name=location           desc='The mailbox where the message is located.'/>");
			insertInfo.Oy("<output name=fromname           desc='The from name of the current message that matches the search criteria.'/>");
			insertInfo.Oy("<output name=fromemail          desc='The from email of the current message that matches the search criteria.' />");
			insertInfo.Oy("</rsb:info>");
			string retStr = insertInfo.ToString();
			return retStr;
		}
	}
}
