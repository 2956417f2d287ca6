/*
 * Holds the fields of an RNIF delivery header as text buffers, writes them out as a DeliveryHeader
 * XML document and reads them back from a parsed one. Setters and ResetDefaults fill the buffers
 * through WriteText, which also marks the segment as written. BuildHeaderXml turns the buffers
 * into indented XML with the base class's tag writers. ValidateHeader is called from the base
 * ParseDocument; it refills the same buffers from a document and rejects partner domains that fail
 * the DUNS check. Receiver and sender share one partner-identification layout, which
 * WritePartnerIdentification produces and ReadPartnerIdentification reads.
 */
using System;

namespace ConnectionProperties
{
	sealed class DeliveryHeader : RnifSegmentBase
	{
		private TextBuilder domainFreeText = new TextBuilder();
		private TextBuilder affirmationIndicator = new TextBuilder();
		private TextBuilder dateTimeStamp = new TextBuilder();
		private TextBuilder receiverDomain = new TextBuilder();
		private TextBuilder receiverGlobalId = new TextBuilder();
		private TextBuilder receiverLocationId = new TextBuilder();
		private TextBuilder senderDomain = new TextBuilder();
		private TextBuilder senderGlobalId = new TextBuilder();
		private TextBuilder senderLocationId = new TextBuilder();
		private TextBuilder trackingId = new TextBuilder();
		private bool includeXmlDeclaration = true;
		
		/// <summary>
		/// The "Delivery" name passed to the base appears in its missing-field error text. Defaults
		/// are filled at once, so a header built without any setter still has a value in every
		/// buffer.
		/// </summary>
		public DeliveryHeader(object xmldoc):base(xmldoc, "Delivery")
		{
			ResetDefaults();
		}

		/// <summary>
		/// Restores the defaults: affirmation "Yes", both domains "DUNS", and empty strings for the
		/// timestamp, ids and tracking id. An EdiException from any setter is caught and dropped,
		/// and base.YYW runs in the finally block whether or not one was thrown. domainFreeText and
		/// includeXmlDeclaration are not touched here.
		/// </summary>
		protected internal void ResetDefaults()
		{
			try
			{
				SetAffirmationIndicator(true);
				SetDateTimeStamp("");
				this.SetReceiverIdentifier("DUNS");
				SetReceiverGlobalId("");
				SetReceiverLocationId("");
				this.SetSenderIdentifier("DUNS");
				SetSenderGlobalId("");
				SetSenderLocationId("");
				SetTrackingId("");
			}
			catch (EdiException)
			{
			}
			finally
			{
				base.YYW();
			}
		}
		
		protected internal override System.String BuildHeaderXml()
		{
			TextBuilder result = new TextBuilder();
			// Both domains are given "DUNS" again before writing, so the domain elements carry
			// that value whatever SetReceiverIdentifier or SetSenderIdentifier stored; these calls
			// also set isWritten.
			this.WriteText(receiverDomain, "DUNS");
			this.WriteText(senderDomain, "DUNS");
			// The prolog and DOCTYPE lines come first only when includeXmlDeclaration is true,
			// which is the default; SetIncludeXmlDeclaration(false) drops them.
			if (includeXmlDeclaration)
			{
				result.G("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				result.G("<!DOCTYPE DeliveryHeader SYSTEM \"DeliveryHeader_MS_V02_00.dtd\">\r\n");
			}
			// Elements follow in a fixed order: affirmation, timestamp, receiver, sender, tracking
			// id. ValidateHeader reads the same element paths in the same order.
			this.WriteOpenTag(result, "DeliveryHeader", 0, true);
			this.WriteWrappedElement(result, "isSecureTransportRequired", "AffirmationIndicator", this.affirmationIndicator, 2);
			this.WriteWrappedElement(result, "messageDateTime", "DateTimeStamp", dateTimeStamp, 1);
			this.WritePartnerIdentification("messageReceiverIdentification", result, receiverDomain, receiverGlobalId, receiverLocationId);
			this.WritePartnerIdentification("messageSenderIdentification", result, senderDomain, senderGlobalId, senderLocationId);
			this.WriteWrappedElement(result, "messageTrackingID", "InstanceIdentifier", this.trackingId, 1);
			// At depth 0 WriteCloseTag adds no CRLF, so the returned text ends with
			// "</DeliveryHeader>".
			WriteCloseTag(result, "DeliveryHeader", 0);
			System.String xml = result.w();
			return xml;
		}


		/// <summary>
		/// Writes name and PartnerIdentification at depths 1 and 2, with their children at depth 3.
		/// The domain element appears only when domain.H() is positive and carries domainFreeText's
		/// content as FreeFormText attribute text. GlobalBusinessIdentifier is always written, even
		/// when empty. locationID is written only when locationId.H() is positive.
		/// </summary>
		private void WritePartnerIdentification(System.String name, TextBuilder writer, TextBuilder domain, TextBuilder globalId, TextBuilder locationId)
		{
			this.WriteOpenTag(writer, name, 1, true);
			this.WriteOpenTag(writer, "PartnerIdentification", 2, true);
			if (domain.H() > 0)
			{
				WriteWrappedElementWithContent(writer, "domain", "FreeFormText", domainFreeText.w(), domain, 3);
			}
			this.WriteNestedElement(writer, "GlobalBusinessIdentifier", globalId, 3);
			if (locationId.H() > 0)
			{
				this.WriteWrappedElement(writer, "locationID", "Value", locationId, 3);
			}
			WriteCloseTag(writer, "PartnerIdentification", 2);
			WriteCloseTag(writer, name, 1);
		}

		/// <summary>
		/// Reads a parsed header into the buffers, in the same order BuildHeaderXml writes them.
		/// Every field read here is required, so a missing one throws EdiException 3007 from
		/// TryReadField. A receiver or sender domain that fails the GG("DUNS") check throws 3008,
		/// and fields read before the failure keep their new values.
		/// </summary>
		protected internal override void ValidateHeader()
		{
			WriteFieldValue(this.affirmationIndicator, "/DeliveryHeader/isSecureTransportRequired/AffirmationIndicator", true);
			WriteFieldWithPath(dateTimeStamp, "/DeliveryHeader/messageDateTime/DateTimeStamp", "../..", true);

			ReadPartnerIdentification("messageReceiverIdentification", receiverDomain, receiverGlobalId, receiverLocationId);
			bool b = receiverDomain.GG("DUNS");
			if (!b)
			{
				throw new EdiException(3008, "Unknown value for message receiver domain.");
			}

			ReadPartnerIdentification("messageSenderIdentification", senderDomain, senderGlobalId, senderLocationId);
			b = senderDomain.GG("DUNS");
			if (!b)
			{
				throw new EdiException(3008, "Unknown value for message sender domain.");
			}

			WriteFieldValue(this.trackingId, "/DeliveryHeader/messageTrackingID/InstanceIdentifier", true);
		}

		/// <summary>
		/// The domain and locationID elements are both optional; when domain is absent the buffer
		/// is given "DUNS", so the later check passes. Each field path is followed by a required
		/// step path: '..' after the one-level GlobalBusinessIdentifier and '../..' after the
		/// two-level ones. A final '../..' matches name/PartnerIdentification.
		/// </summary>
		private void ReadPartnerIdentification(System.String name, TextBuilder domain, TextBuilder globalId, TextBuilder locationId)
		{
			this.TryReadField(name + "/PartnerIdentification", true);
			if (this.TryReadField("domain", false))
			{
				WriteFieldWithPath(domain, "FreeFormText/", "../..", true);
			}
			else
			{
				domain.B("DUNS");
			}
			WriteFieldWithPath(globalId, "GlobalBusinessIdentifier", "..", true);
			if (this.TryReadField("locationID", false))
			{
				WriteFieldWithPath(locationId, "Value/", "../..", true);
			}
			this.TryReadField("../..", true);
		}


		/// <summary>
		/// This text is used only as attribute text of the FreeFormText element in BuildHeaderXml;
		/// ValidateHeader does not read it back.
		/// </summary>
		public void SetDomainFreeText(System.String freeText)
		{
			this.WriteText(domainFreeText, freeText);
		}

		public void SetIncludeXmlDeclaration(bool writeProlog)
		{
			includeXmlDeclaration = writeProlog;
		}

		public void SetDateTimeStamp(System.String dateTime)
		{
			this.WriteText(dateTimeStamp, dateTime);
		}

		public void SetReceiverGlobalId(System.String receiverDUNS)
		{
			this.WriteText(receiverGlobalId, receiverDUNS);
		}

		public void SetReceiverIdentifier(System.String receiverDomainValue)
		{
			this.WriteText(receiverDomain, receiverDomainValue);
		}

		public void SetReceiverLocationId(System.String receiverLocationID)
		{
			this.WriteText(receiverLocationId, receiverLocationID);
		}

		public void SetSenderGlobalId(System.String senderDunsValue)
		{
			this.WriteText(senderGlobalId, senderDunsValue);
		}

		public void SetSenderIdentifier(System.String senderDomainValue)
		{
			this.WriteText(senderDomain, senderDomainValue);
		}

		public void SetSenderLocationId(System.String senderLocationID)
		{
			this.WriteText(senderLocationId, senderLocationID);
		}
		
		public void SetTrackingId(System.String instanceIdentifier)
		{
			this.WriteText(this.trackingId, instanceIdentifier);
		}

		/// <summary>
		/// Stored as "Yes" for true and "No" for false, the text written into AffirmationIndicator.
		/// </summary>
		public void SetAffirmationIndicator(bool isSecureTransportRequired)
		{
			WriteYesNo(this.affirmationIndicator, isSecureTransportRequired);
		}
	}
}
