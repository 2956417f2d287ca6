/*
 * Builds and reads a DeliveryHeader XML document, keeping each header value as text in its own
 * Slot. Callers fill the slots through the Set methods, and BuildDocument serializes them with the
 * indenting helpers of RnifWriterBase. In the other direction, StartDocument in the base parses
 * incoming text and calls ValidateDocument, which walks the parsed tree and copies the values back
 * into the same slots. Receiver and sender share one identification layout, handled by a paired
 * writer and reader helper, and both domains must be DUNS.
 */
namespace NetSuiteConnector {
    using System;

    internal sealed class DeliveryHeaderWriter : RnifWriterBase {
      /// <summary>
      /// Becomes the attribute string on each FreeFormText element at build time. ResetFields does
      /// not touch it, so it keeps its value across resets.
      /// </summary>
      private Slot freeFormDomain = new Slot();
      private Slot secureTransportRequired = new Slot();
      private Slot messageDateTime = new Slot();
      private Slot receiverDomain = new Slot();
      private Slot receiverGlobalId = new Slot();
      private Slot receiverLocation = new Slot();
      private Slot senderDomain = new Slot();
      private Slot senderGlobalId = new Slot();
      private Slot senderLocation = new Slot();
      private Slot trackingId = new Slot();
      private Boolean writeXmlDeclaration = true;

      public DeliveryHeaderWriter(Object owner) : base(owner, "Delivery") {
        this.ResetFields();
      }

      /// <summary>
      /// Restores the defaults: secure transport "Yes", both domains DUNS and every other field
      /// empty; freeFormDomain and the XML-declaration flag are left alone. An EdiException from a
      /// setter is swallowed, and AcceptChanges in finally runs either way, so the defaults become
      /// the accepted state.
      /// </summary>
      protected internal void ResetFields() {
        try {
          this.SetSecureTransportRequired(true);
          this.SetDateTime("");
          this.SetReceiverDomain("DUNS");
          this.SetReceiverGlobalId("");
          this.SetReceiverLocation("");
          this.SetSenderDomain("DUNS");
          this.SetSenderGlobalId("");
          this.SetSenderLocation("");
          this.SetTrackingId("");
        } catch (EdiException) {
        } finally {
          base.AcceptChanges();
        }
      }

      protected internal override String BuildDocument() {
        Slot buffer = new Slot();
        // Both domain slots are overwritten with DUNS before output, replacing whatever a caller
        // set. This means the domain element in WritePartnerIdentification is always emitted, and
        // these writes also set HasContent.
        this.WriteText(this.receiverDomain, "DUNS");
        this.WriteText(this.senderDomain, "DUNS");
        if (this.writeXmlDeclaration) {
          buffer.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
          buffer.Append("<!DOCTYPE DeliveryHeader SYSTEM " + '"' + "DeliveryHeader_MS_V02_00.dtd" + '"' + ">\r\n");
        }

        this.WriteStartElement(buffer, "DeliveryHeader", 0, true);
        this.WriteWrappedBuffer(buffer, "isSecureTransportRequired", "AffirmationIndicator", this.secureTransportRequired, 2);
        // At indent 1 this yields two spaces and <messageDateTime> with CRLF, then four spaces and
        // <DateTimeStamp>value</DateTimeStamp> with CRLF, then two spaces and </messageDateTime>
        // with CRLF.
        this.WriteWrappedBuffer(buffer, "messageDateTime", "DateTimeStamp", this.messageDateTime, 1);
        this.WritePartnerIdentification("messageReceiverIdentification", buffer, this.receiverDomain, this.receiverGlobalId, this.receiverLocation);
        this.WritePartnerIdentification("messageSenderIdentification", buffer, this.senderDomain, this.senderGlobalId, this.senderLocation);
        this.WriteWrappedBuffer(buffer, "messageTrackingID", "InstanceIdentifier", this.trackingId, 1);
        this.WriteEndElement(buffer, "DeliveryHeader", 0);
        String result = buffer.GetText();
        return result;
      }

      /// <summary>
      /// Writes tagName, then PartnerIdentification, then its children at indents 1, 2 and 3.
      /// Domain and locationID appear only when their slot is non-empty, while
      /// GlobalBusinessIdentifier is always written, even when empty.
      /// </summary>
      private void WritePartnerIdentification(String tagName, Slot buffer, Slot domain, Slot globalId, Slot location) {
        this.WriteStartElement(buffer, tagName, 1, true);
        this.WriteStartElement(buffer, "PartnerIdentification", 2, true);
        if (domain.Length() > 0) {
          this.WriteWrappedElement(buffer, "domain", "FreeFormText", this.freeFormDomain.GetText(), domain, 3);
        }

        this.WriteBufferedElement(buffer, "GlobalBusinessIdentifier", globalId, 3);
        if (location.Length() > 0) {
          this.WriteWrappedBuffer(buffer, "locationID", "Value", location, 3);
        }

        this.WriteEndElement(buffer, "PartnerIdentification", 2);
        this.WriteEndElement(buffer, tagName, 1);
      }

      /// <summary>
      /// Reads rather than writes: it copies each value from the parsed tree into its slot. The
      /// absolute messageDateTime read climbs "../.." back to DeliveryHeader, which is where the
      /// partner reads expect the selection to be. Every field here is required, so a missing one
      /// raises EdiException 3007, and a non-DUNS domain raises 3008.
      /// </summary>
      protected internal override void ValidateDocument() {
        this.WriteField(this.secureTransportRequired, "/DeliveryHeader/isSecureTransportRequired/AffirmationIndicator", true);
        this.WriteFieldWithPath(this.messageDateTime, "/DeliveryHeader/messageDateTime/DateTimeStamp", "../..", true);
        this.ReadPartnerIdentification("messageReceiverIdentification", this.receiverDomain, this.receiverGlobalId, this.receiverLocation);
        Boolean isDuns = this.receiverDomain.Matches("DUNS");
        if (!isDuns) {
          throw new EdiException(3008, "Unknown value for message receiver domain.");
        }

        this.ReadPartnerIdentification("messageSenderIdentification", this.senderDomain, this.senderGlobalId, this.senderLocation);
        isDuns = this.senderDomain.Matches("DUNS");
        if (!isDuns) {
          throw new EdiException(3008, "Unknown value for message sender domain.");
        }

        this.WriteField(this.trackingId, "/DeliveryHeader/messageTrackingID/InstanceIdentifier", true);
      }

      /// <summary>
      /// Selects tagName/PartnerIdentification, reads the optional domain's FreeFormText and climbs
      /// two levels, reads GlobalBusinessIdentifier and climbs one level, and handles the optional
      /// locationID like domain. It then climbs two levels back to DeliveryHeader. An absent domain
      /// defaults to DUNS, and an absent locationID leaves the location slot unwritten.
      /// </summary>
      private void ReadPartnerIdentification(String tagName, Slot domain, Slot globalId, Slot location) {
        this.RequireField(tagName + "/PartnerIdentification", true);
        if (this.RequireField("domain", false)) {
          this.WriteFieldWithPath(domain, "FreeFormText/", "../..", true);
        } else {
          domain.Set("DUNS");
        }

        this.WriteFieldWithPath(globalId, "GlobalBusinessIdentifier", "..", true);
        if (this.RequireField("locationID", false)) {
          this.WriteFieldWithPath(location, "Value/", "../..", true);
        }

        this.RequireField("../..", true);
      }

      public void SetFreeFormDomain(String text) {
        this.WriteText(this.freeFormDomain, text);
      }

      public void SetWriteXmlDeclaration(Boolean flag) {
        this.writeXmlDeclaration = flag;
      }

      public void SetDateTime(String text) {
        this.WriteText(this.messageDateTime, text);
      }

      public void SetReceiverGlobalId(String text) {
        this.WriteText(this.receiverGlobalId, text);
      }

      public void SetReceiverDomain(String text) {
        this.WriteText(this.receiverDomain, text);
      }

      public void SetReceiverLocation(String text) {
        this.WriteText(this.receiverLocation, text);
      }

      public void SetSenderGlobalId(String text) {
        this.WriteText(this.senderGlobalId, text);
      }

      public void SetSenderDomain(String text) {
        this.WriteText(this.senderDomain, text);
      }

      public void SetSenderLocation(String text) {
        this.WriteText(this.senderLocation, text);
      }

      public void SetTrackingId(String text) {
        this.WriteText(this.trackingId, text);
      }

      public void SetSecureTransportRequired(Boolean flag) {
        // Stored as "Yes" or "No" through WriteBoolean.
        this.WriteBoolean(this.secureTransportRequired, flag);
      }
    }
}
