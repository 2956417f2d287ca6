using System;
using EvdeFen.ODBCm;

namespace reo150Q {
	/// <summary>
	/// set mailbox access control rights for a specific user.
	/// </summary>
	class THj : TbU, xO {

		/// <summary>
		/// The name of this procedure.
		/// </summary>
		static private string procedureName = "setmailboxacl";

		/// <summary>
		/// executes the procedure once the connections and procedures are setup
		/// </summary>
		/// <param name="rsCtx">an object with all MelmeTro context.</param>
		public void eV(TgS rsCtx) {
			TLA conn = new TLA(rsCtx);
			// The mailbox, user and rights inputs are read from the context by the connection, so
			// their names in WB must match it.
			conn.Nq();

		}

		/// <summary>
		/// Returns the xml meta information for this procedure in the form of an xml string
		/// </summary>
		/// <returns>procedure meta information in xml</returns>
		public string WB() {
			TRj insertInfo = new TRj();
			insertInfo.Oy("<rsb:info desc='Sets mailbox access control rights for a specific user.'>");
			insertInfo.Oy(G);
			insertInfo.Oy(Tmx.b("imap"));
			insertInfo.Oy("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
			insertInfo.Oy("<input name=mailbox         desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
			insertInfo.Oy("<input name=user            desc='The user whose permissions you would like to set.' default='' required=true/>");
			// When rights is not given, the default lr is used.
			insertInfo.Oy("<input name=rights          desc='The permissions that you would like to grant to permitUser.' default='lr'/>");
			insertInfo.Oy("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
			insertInfo.Oy("</rsb:info>");
			string retStr = insertInfo.ToString();
			return retStr;
		}
	}
}
