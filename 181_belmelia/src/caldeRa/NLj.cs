/*
 * Moves a message: jB builds the request URL messages/{MessageId}/move from the url input and cwd,
 * with the DestinationId as a JSON body, and jz then reads the reply under the /json/ path that jB
 * set.
 */
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.XPath;

namespace caldeRa
{
	/// <summary>
	/// Moves a message to another folder.
	/// </summary>
	internal class NLj : NLs {
		private string responsePath;
		public override void jB() {
			this.responsePath = "/json/";
			string url = this.v.Cw("url");
			string destinationId = this.v.Cw("DestinationId");
			string messageId = this.v.Cw("MessageId");
			this.i = url + this.cwd + "messages/" + messageId + "/move";
			this.Y = "{\"DestinationId\":\"" + destinationId + "\"}";
		}
		public override void jz() {
			NF response = new NF(this.coa);
			response.Jp(false);
			response.R(this.A, this.responsePath);
		}
	}
}
