/*
 * Creates a mail message on the server in SaveOnly mode and then passes it on to lSl, whose SOAP
 * request is a SendItem. EY checks the attachment inputs and reads platform, subject, content and
 * recipients. It builds a CreateItem envelope through BuildEnvelope and BuildBody, posts it, and
 * reads the new item's id and change key from the response. Those keys are stored on row as itemid
 * and itemchangekey, and row goes to dataSource.PH with a new lSl, where they name the item to
 * send. BuildBody reads the attachment, Cc and Bcc inputs from evb, so evb must be set before the
 * envelope is built.
 */
using System;
using System.Net.Mail;
using ceo230;
using CDS;

namespace ceo230G {
	sealed class lSY :
		lem,
		Sw {

		public void EY(dSv dataSource) {

			// Set first, because BuildBody and ParseCreatedItem both read from evb.
			this.evb = dataSource;
			// row is filled later with the created item's keys and handed to lSl at the end.
			lJY row = dataSource.Jg();
			qd.FE(dataSource.JE(), row, false);

			this.R();

			// InputError is thrown only when qd.Ft is false for both Attachments and
			// AttachmentContents.
			if (!qd.Ft(dataSource.oJ("Attachments")) && !qd.Ft(dataSource.oJ("AttachmentContents"))) {
				throw new kU("InputError", "You can only spcify one of this inputs: Attachments or AttachmentContents");
			}

			// Read Parameters
			string ceoVersion;
			string subject;
			string content;
			string toRecipients;
			{
				string platform = dataSource.oJ("platform");
				// Exchange_Online is sent as the version Exchange2013_SP1, and any other platform
				// value is passed through as given.
				if (platform.Equals("Exchange_Online")) {
					ceoVersion = "Exchange2013_SP1";
				} else {
					ceoVersion = dataSource.oJ("platform");
				}
			}
			{
				string subjectValue = dataSource.oJ("Subject");
				subject = subjectValue;
			}
			{
				string contentValue = dataSource.oJ("Content");
				content = contentValue;
			}
			{
				string toRecipientsValue = dataSource.oJ("ToRecipients");
				toRecipients = toRecipientsValue;
			}

			lYJ writer = new lYJ();

			// The XML declaration goes into writer before the envelope so the posted text begins
			// with it.
			writer.Fm("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

			PG envelope = this.BuildEnvelope(ceoVersion, subject, content, 
			                     toRecipients);
			envelope.G("", 
			      writer, true);

			// The request is built from the settings in r, and its body is all the text gathered
			// in writer.
			lO request = new lO(this.r);
			request.I(writer.ToString());

			string response = new Yk().R(
				argWebPost: request);

			// Index 0 is the new item's id and index 1 its change key.
			String[] itemKeys = this.ParseCreatedItem(response);
			row.gg("itemid", itemKeys[0]);
			row.gg("itemchangekey", itemKeys[1]);

			// lSl reads itemid and itemchangekey from row to send the message that was just saved.
			dataSource.PH(new lSl(), argCeRow: row);
		}

		/// <summary>
		/// Maps each Message under the CreateItem response to a row and returns the id and
		/// changekey attributes of the first row. When there are no rows, it throws rq carrying
		/// kJ's result for the response message node.
		/// </summary>
		private String[] ParseCreatedItem(String response) {
			Pm parser = new Pm(this.evb);
			parser.aL(new llb(), "/Envelope/Body/CreateItemResponse/ResponseMessages/CreateItemResponseMessage/Items/Message", true);

			parser.y(response);
			var rows = parser.l();
			if (rows.dW() > 0) {
				return new string[] {
					rows.gY(0).Fb("itemid@id"),
					rows.gY(0).Fb("itemid@changekey")
				};
			} else {
				throw new rq(this.kJ("/Envelope/Body/CreateItemResponse/ResponseMessages/CreateItemResponseMessage", parser, response, "Could not create email. Please verify the inputs are correct, otherwise please contact our support team."));
			}
		}

		/// <summary>
		/// The version header from T is added to the K envelope before the body, so it comes first
		/// in the output.
		/// </summary>
		private PG BuildEnvelope(String ceoVersion, String subject, String content, 
		                  String toRecipients) {
			PG envelope = this.K();
			envelope.B(this.T(ceoVersion));
			envelope.B(BuildBody(subject, content, toRecipients));
			var result = envelope;

			return result;
		}

		private PG BuildBody(String subject, String content, 
		                  String toRecipients) {
			PG body = new PG("soap:Body");
			PG createItem = new PG("m:CreateItem");
			PG items = new PG("m:Items");
			PG message = new PG("t:Message");
			createItem.w("MessageDisposition", "SaveOnly");
			PG subjectNode = new PG("t:Subject");
			subjectNode.A(subject);
			PG bodyNode = new PG("t:Body");
			bodyNode.w("BodyType", "HTML");
			bodyNode.A(content);
			// This empty t:Attachments node is kept and appended to the message when no attachment
			// input is given.
			PG attachments = new PG("t:Attachments");
			// Attachments is checked first, so when it is given, AttachmentContent is never read.
			if (!qd.Ft(evb.oJ("Attachments"))) {
				attachments = this.iE(this.evb.oJ("Attachments"), "SendMail");
			} else {
				if (!qd.Ft(evb.oJ("AttachmentContent"))) {
					if (qd.Ft(this.evb.oJ("AttachmentName"))) {
						throw new kU("InputError", "AttachmentName is required when specifying AttachmentContent");
					}
					attachments.B(this.bV(
					             this.evb.oJ("AttachmentName"),
					             this.evb.oJ("AttachmentContent"), "SendMail"));
				}
			}
			PG toRecipientsNode = this.BuildRecipients(toRecipients, "t:ToRecipients");
			message.B(subjectNode);
			message.B(bodyNode);
			message.B(attachments);
			message.B(toRecipientsNode);
			if (!qd.Ft(this.evb.oJ("CcRecipients"))) {
				message.B(
				         this.BuildRecipients(
				                this.evb.oJ("CcRecipients"),
				                "t:CcRecipients"));
			}
			if (!qd.Ft(this.evb.oJ("BccRecipients"))) {
				message.B(
				         this.BuildRecipients(
				                this.evb.oJ("BccRecipients"),
				                "t:BccRecipients"));
			}
			items.B(message);
			createItem.B(items);
			body.B(createItem);

			var result = body;
			return result;
		}

		/// <summary>
		/// Wraps each item that qd.Fv returns for the address string and "," in
		/// t:Mailbox/t:EmailAddress under an element named by service. Two comma-separated entries
		/// give two Mailbox children.
		/// </summary>
		private PG BuildRecipients(string address, string service) {
			var recipients = new PG(service);
			var addresses = qd.Fv(address, ",");
			foreach (var item in addresses) {
				PG mailbox = new PG("t:Mailbox");
				PG emailAddress = new PG("t:EmailAddress");
				emailAddress.A(item);
				mailbox.B(emailAddress);
				recipients.B(mailbox);
			}

			var result = recipients;

			return result;
		}
		/// <summary>
		/// Returns null, while lSl and lSw return an empty string.
		/// </summary>
		public string SU() {
			string result = null;
			{
				return result;
			}
		}
	}
}
