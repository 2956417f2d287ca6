using EvdeFen.ODBCm;

namespace reo150Q {
	/// <summary>
	/// Set the specified labels to the specified message.
	/// </summary>
	class THC : TbU, xO {

		/// <summary>
		/// The name of this procedure.
		/// </summary>
		static private string procedureName = "setlabels";

		/// <summary>
		/// executes the procedure once the connections and procedures are setup
		/// </summary>
		/// <param name="rsCtx">an object with all MelmeTro context.</param>
		public void eV(TgS rsCtx) {
			// The mailbox, id and labels inputs are read from the context by the connection, not
			// passed in here.
			TLA conn = new TLA(rsCtx);
			conn.X();

		}

		/// <summary>
		/// Returns the xml meta information for this procedure in the form of an xml string
		/// </summary>
		/// <returns>procedure meta information in xml</returns>
		public string WB() {
			TRj insertInfo = new TRj();
			insertInfo.Oy("<rsb:info desc='Set the specified labels to the specified messages.'>");
			insertInfo.Oy(G);
			insertInfo.Oy(Tmx.b("imap"));
			insertInfo.Oy("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
			insertInfo.Oy(c);
			insertInfo.Oy("<input name=mailbox         desc='The Gmail mailbox where the message is located.' default='Inbox' required=true />");
			insertInfo.Oy("<input name=id              desc='The message ID to operate on.' required=true />");
			// Labels are split on spaces and replace any existing labels, so a label name that
			// contains a space cannot be set through this input.
			insertInfo.Oy("<input name=labels          desc='Set the specified labels to the message specified by message set, removing existing labels. These separate are split by space (e.g. Travel Work)' required=true default='' />");
			insertInfo.Oy("<output name=success        desc='Whether or not the operation was successful.' />");
			insertInfo.Oy("</rsb:info>");
			string retStr = insertInfo.ToString();
			return retStr;
		}
	}
}
