/*
 * Creates file attachments on an existing item through an Exchange SOAP CreateAttachment call.
 * at() checks that only one source of attachment data is given and builds the envelope with N().
 * It posts the envelope over the transport that W() builds and stores the ids of the new
 * attachments, joined by commas, in the "AttachmentIds" output. N() reads its inputs from cwv
 * rather than from parameters, so at() must assign cwv before building the request.
 */
using System;
using MelmeTro;

using System.Data.SqlTypes;
using DT = System.Data;
using System.Net.NetworkInformation;
using System.IO;
using System.Net.Mail;

namespace caldeRa {
  class NEC : NEM, dE {

    /// <summary>
    /// Always returns null, because nothing is assigned between the declaration and the return.
    /// </summary>
    public String nB() {
      String __RSBResult = null;

      return __RSBResult;
    }

    /* Makes the call to the provider, execut the command*/
    public void at(RjO __RSBInput) {
      // Must come before W() and N(), since both read the request values through cwv.
      cwv = __RSBInput;
      RUG props = __RSBInput.Ei();

      MF.SW(__RSBInput.Et(), props, false);
      // Builds the transport E from the connection properties; the RI client created further down
      // wraps it, so this call has to come first.
      W();

      //if both Attachments and AttachmentContent are provided - raise exception.
      String attachmentsPath = __RSBInput.Cv("Attachments");
      String attachmentsContent = __RSBInput.Cv("AttachmentContent");
      // Giving both a path list and inline content is rejected. Giving neither is allowed, and N()
      // then falls back to the stream:content input.
      if (!MF.OO(attachmentsPath) && !MF.OO(attachmentsContent)) {
        throw new Wh("InputError", "You can only specify one of this inputs: Attachments or AttachmentContents");
      }

      if (!MF.OO(attachmentsPath)) {
        bG conn = (bG)__RSBInput.Ch("connection");
        conn.W(UV.V, "CreateAttachment");
      }
      // "Exchange_Online" is sent as the version "Exchange2013_SP1", and every other platform
      // value is passed through unchanged.
      String platform = __RSBInput.Cv("platform").Equals("Exchange_Online")? "Exchange2013_SP1" : __RSBInput.Cv("platform");
      String itemId = __RSBInput.Cv("ItemId");


      ROM response = new ROM();
      // The declaration goes into the buffer first so that the serialized envelope follows it in
      // the same request text.
      response.En("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

      // Create the input XML body, then push
      xV pushDoc = X(platform, itemId);
      pushDoc.G("", response, true);

      RI httpClient = new RI(this.E);
      httpClient.Y(response.ToString());

      String serverResponse = new Nx().R(httpClient);

      // Passes the response to the string overload of X, which either returns the ids or throws
      // when no attachment comes back.
      String returnAttachmentIds = X(serverResponse);


      __RSBInput.hQ("AttachmentIds", returnAttachmentIds);
      // Record that 1 row was (affected|returned) on the stream.
      __RSBInput.Ez();
    }

    /**
  	* This method will build a SOAP request to be sent to the Exchange Server
  	*/
    private xV X(String platform, String itemId) {

      //This will create the SOAP Header
      xV s0 = this.b();
      s0.b(H(platform));
      s0.b(this.N(itemId));

      return s0;
    }

    /// <summary>
    /// Branch order sets the rules. A path list wins and needs no AttachmentName. Otherwise
    /// AttachmentName is required, and the content comes from AttachmentContent or else from
    /// stream:content. With a name but no content, the m:Attachments element stays empty.
    /// </summary>
    private xV N(String itemId) {
      //This will create the SOAP Body
      xV body = new xV("soap:Body");
      xV createAttachment = new xV("m:CreateAttachment");
      xV parentItemId = new xV("m:ParentItemId");
      parentItemId.Y("Id", itemId);

      xV attachmentsNode = new xV("m:Attachments");

      if(!MF.OO(cwv.Cv("Attachments"))) {
      	attachmentsNode = o(cwv.Cv("Attachments"), "CreateAttachment");

      } else if (MF.OO(cwv.Cv("AttachmentName"))) {
        throw new Wh("InputError", "AttachmentName is required when specifying AttachmentContent or Content");

      } else if (!MF.OO(cwv.Cv("AttachmentContent"))) {
        attachmentsNode.b(o(cwv.Cv("AttachmentName"), cwv.Cv("AttachmentContent"), "CreateAttachment"));

      } else if (cwv.Ch("stream:content") != null) {
        RjN fileInputStream = (RjN)cwv.Ch("stream:content");
        attachmentsNode.b (o(cwv.Cv("AttachmentName"), MF.OA(MF.K(fileInputStream)), "CreateAttachment"));

      }

      createAttachment.b(parentItemId);
      createAttachment.b(attachmentsNode);

      body.b(createAttachment);
      xV __RSBResult = body;

      return __RSBResult;
    }

    /// <summary>
    /// Maps every FileAttachment element in the response to a row and joins their AttachmentId@id
    /// values. For example, two rows with ids "a" and "b" give "a,b". The ternary adds a comma only
    /// once q() reports that something has been appended.
    /// </summary>
    private string X(String responseXml) {
      //Build query to extract AttachmentId from the XML Stream
      ROM responseReturn = new ROM();
      xb parser = new xb(this.cwv);

      RFI fields = new RFI();
      parser.D(fields, "/Envelope/Body/CreateAttachmentResponse/ResponseMessages/CreateAttachmentResponseMessage/Attachments/FileAttachment", true);


      parser.c(responseXml);
      kTY<RUG> rst = parser.T();

      if (rst.xy() > 0) {
      	RFU<RUG> enumdata = rst.d();
        try
        {
          while (enumdata.MoveNext())
          {
            RUG row = enumdata.Current;

            responseReturn.En(responseReturn.q() > 0 ? "," + row.Cw("AttachmentId@id") : row.Cw("AttachmentId@id"));
          }
        }
        finally
        {
          // The enumerator is disposed even when reading a row throws.
          if (enumdata != null)
            ((IDisposable)enumdata).Dispose();
        }
		

		return responseReturn.ToString();

      } else {
        // With no attachment rows, R() turns a response class of "Error" into "code. text";
        // otherwise the fixed message is used.
        throw new MW(R("/Envelope/Body/CreateAttachmentResponse/ResponseMessages/CreateAttachmentResponseMessage", parser, responseXml, "Create Attachment procedure failed. Please verify the inputs are correct, otherwise please contact our support team."));
      }   
    }

  }

}
