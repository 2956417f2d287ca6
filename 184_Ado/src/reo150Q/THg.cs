using EvdeFen.ODBCm;

namespace reo150Q {
	/// <summary>
	/// Unsubscribe from the specified mailbox.
	/// </summary>
	class THg : TbU, xO {

		/// <summary>
		/// The name of this procedure.
		/// </summary>
		static private string procedureName = "unsubscribe";

		/// <summary>
		/// executes the procedure once the connections and procedures are setup
		/// </summary>
		/// <param name="rsCtx">an object with all MelmeTro context.</param>
		public void eV(TgS rsCtx) {
			TLA conn = new TLA(rsCtx);
			// The mailbox input is read from the context by the connection, so it is required in
			// the metadata below and has no default.
			conn.NI();

		}

		/// <summary>
		/// Returns the xml meta information for this procedure in the form of an xml string
		/// </summary>
		/// <returns>procedure meta information in xml</returns>
		public string WB() {
			TRj insertInfo = new TRj();
			insertInfo.Oy("<rsb:info desc='Unsubscribe from the specified mailbox.'>");
			insertInfo.Oy(G);
			insertInfo.Oy(Tmx.b("imap"));
			insertInfo.Oy("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
			// Unlike the message procedures, the mailbox has no Inbox default, so the caller must
			// name one.
			insertInfo.Oy("<input name=mailbox             desc='The IMAP mailbox to unsubscribe from.' required=true />");
			insertInfo.Oy("<output name=success            desc='Whether or not the unsubscribe was successful.' />");
			insertInfo.Oy("</rsb:info>");
			string retStr = insertInfo.ToString();
			return retStr;
		}
	}
}
