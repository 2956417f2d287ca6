/*
 * Creates an email in Exchange as a saved draft with a CreateItem request, then hands the new item
 * on to Avl for sending. Wf reads subject, content and recipients from the context, builds the
 * SOAP envelope through BuildEnvelope, BuildBody and BuildRecipients, and sends it. GetItemIds
 * takes the created message's id and change key from the reply. Wf stores them as itemid and
 * itemchangekey, the same keys Avl reads to address the item in its SendItem request.
 */
namespace belmelia
{
	internal class AvS : Avv, Yl
	{	
		public void Wf(QQU context)
		{
			c = context;
			QdM parameters = context.mU();
			rH.sr(context.mT(), parameters, false);
			this.X();
			// Setting both attachment inputs at once is rejected before any request is built.
			if (!rH.Le(context.OO("Attachments")) && !rH.Le(context.OO("AttachmentContents")))
			{
				throw new OW("InputError", "You can only spcify one of this inputs: Attachments or AttachmentContents");
			}
			string serverVersion = this.e();
			string subject = context.OO("Subject");
			string content = context.OO("Content");
			string toRecipients = context.OO("ToRecipients");
			QTT builder = new QTT();
			builder.BK("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			Iv envelope = this.BuildEnvelope(serverVersion, subject, content, toRecipients);
			envelope.q("", builder, true);
			QI request = new QI(this.S);
			request.r(builder.ToString());
			string response = (new Qx()).A(request);
			string[] itemIds = this.GetItemIds(response);
			// Index 0 is the item id and index 1 the change key, the order in which GetItemIds
			// returns them.
			parameters.gx("itemid", itemIds[0]);
			parameters.gx("itemchangekey", itemIds[1]);
			// A new Avl is passed to the context together with the parameters that now carry the
			// draft's id and change key.
			context.gJ(new Avl(), parameters);
			return;
		}
		
		private string[] GetItemIds(string response)
		{
			IH parser = new IH(c);
			parser.D(new QOF(), "/Envelope/Body/CreateItemResponse/ResponseMessages/CreateItemResponseMessage/Items/Message", true);
			parser.X(response);
			HBv<QdM> rows = parser.u();
			// No rows means no Message element came back; the error is built from the response
			// message and wrapped in Bd.
			if (rows.SW() <= 0)
			{
				throw new Bd(this.r("/Envelope/Body/CreateItemResponse/ResponseMessages/CreateItemResponseMessage", parser, response, "Could not create email. Please verify the inputs are correct, otherwise please contact our support team."));
			}
			return new string[] { rows.gm(0).BI("itemid@id"), rows.gm(0).BI("itemid@changekey") };
		}
		
		private Iv BuildEnvelope(string serverVersion, string subject, string content, string toRecipients)
		{
			Iv envelope = this.p();
			envelope.e(this.F(serverVersion));
			envelope.e(this.BuildBody(subject, content, toRecipients));
			return envelope;
		}
		
		private Iv BuildBody(string subject, string content, string toRecipients)
		{
			Iv body = new Iv("soap:Body");
			Iv createItem = new Iv("m:CreateItem");
			Iv items = new Iv("m:Items");
			Iv message = new Iv("t:Message");
			// SaveOnly stores the message without sending it; it is sent afterwards through Avl
			// using the returned id.
			createItem.q("MessageDisposition", "SaveOnly");
			Iv subjectElement = new Iv("t:Subject");
			subjectElement.b(subject);
			Iv bodyElement = new Iv("t:Body");
			bodyElement.q("BodyType", "HTML");
			bodyElement.b(content);
			Iv attachments = new Iv("t:Attachments");
			// Attachments takes precedence over AttachmentContent, and a single inline attachment
			// also needs AttachmentName or an InputError is thrown. With neither input set, an
			// empty t:Attachments element is still added.
			if (!rH.Le(c.OO("Attachments")))
			{
				attachments = this.F(c.OO("Attachments"), "SendMail");
			}
			else if (!rH.Le(c.OO("AttachmentContent")))
			{
				if (rH.Le(c.OO("AttachmentName")))
				{
					throw new OW("InputError", "AttachmentName is required when specifying AttachmentContent");
				}
				attachments.e(this.D(c.OO("AttachmentName"), c.OO("AttachmentContent"), "SendMail"));
			}
			Iv recipients = this.BuildRecipients(toRecipients, "t:ToRecipients");
			message.e(subjectElement);
			message.e(bodyElement);
			message.e(attachments);
			message.e(recipients);
			// To recipients are always included, while Cc and Bcc elements are added only when
			// their inputs are non-empty.
			if (!rH.Le(c.OO("CcRecipients")))
			{
				message.e(this.BuildRecipients(c.OO("CcRecipients"), "t:CcRecipients"));
			}
			if (!rH.Le(c.OO("BccRecipients")))
			{
				message.e(this.BuildRecipients(c.OO("BccRecipients"), "t:BccRecipients"));
			}
			items.e(message);
			createItem.e(items);
			body.e(createItem);
			return body;
		}
		
		private Iv BuildRecipients(string addresses, string elementName)
		{
			Iv recipients = new Iv(elementName);
			string[] addressList = rH.Aq(addresses, ",");
			// Each piece of the comma-separated list becomes its own Mailbox, so a list of two
			// addresses yields two Mailbox elements.
			for (int i = 0; i < addressList.Length; i++)
			{
				string address = addressList[i];
				Iv mailbox = new Iv("t:Mailbox");
				Iv emailAddress = new Iv("t:EmailAddress");
				emailAddress.b(address);
				mailbox.e(emailAddress);
				recipients.e(mailbox);
			}
			return recipients;
		}
		
		public string WI()
		{
			return null;
		}
	}
}
