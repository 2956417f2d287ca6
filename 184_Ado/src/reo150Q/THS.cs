using System;
using EvdeFen.ODBCm;

namespace reo150Q {
	/// <summary>
	/// Sets the specified flags to the message specified by message set.
	/// </summary>
	class THS : TbU, xO {

		/// <summary>
		/// The name of this procedure.
		/// </summary>
		static private string procedureName = "setflags";

		/// <summary>
		/// executes the procedure once the connections and procedures are setup
		/// </summary>
		/// <param name="rsCtx">an object with all MelmeTro context.</param>
		public void eV(TgS rsCtx) {
			TLA conn = new TLA(rsCtx);
			// The mailbox, id and flags inputs are read from the context by the connection, so
			// their names in WB must stay in step with it.
			conn.o();

		}

		/// <summary>
		/// Returns the xml meta information for this procedure in the form of an xml string
		/// </summary>
		/// <returns>procedure meta information in xml</returns>
		public string WB() {
			TRj insertInfo = new TRj();
			insertInfo.Oy("<rsb:info desc='Sets the specified flags to the messages specified by message set.'>");
			insertInfo.Oy(G);
			insertInfo.Oy(c);
			insertInfo.Oy(Tmx.b("imap"));
			insertInfo.Oy("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
			insertInfo.Oy("<input name=mailbox         desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
			insertInfo.Oy("<input name=id              desc='The message ID to operate on.' required=true />");
			// The default flag is written with a doubled backslash because this is a C# literal;
			// the XML receives a single one, as in \Seen.
			insertInfo.Oy("<input name=flags           desc='Sets the specified flags to the message specified by message set. (e.g., \\Seen, \\Deleted, \\Draft)' required=true default='\\Seen' />");
			insertInfo.Oy("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
			insertInfo.Oy("</rsb:info>");
			string retStr = insertInfo.ToString();
			return retStr;
		}
	}
}
