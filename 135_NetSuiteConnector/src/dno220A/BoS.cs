/*
 * Sends a detach request that unlinks an attachment record from another record, each given by
 * record type and internal id. Unlike the getAll and get requests, the reply is read in full
 * through A.b and then parsed, with status details as errors and writeresponse as the entity.
 */
namespace dno220A {
  internal class BoS : BRN, Wl {
    public string gS() {
      string result = "";
      return result;
    }

    public void Yq(UJv context) {
      this.Y = context;
      this.s("webservicesurl");
      this.s("DetachFromInternalId");
      this.s("DetachFromRecordType");
      this.s("AttachmentInternalId");
      this.s("AttachmentRecordType");
      this.K();
      this.A.M(this.P());
      this.A.G("detach");
      this.A.P("urn:messages_" + context.Jt("nsversion") + ".platform.webservices.netsuite.com");
      // {1} and {2} are the record type and internal id of the record detached from, and {3} and
      // {4} are those of the attachment. Each value passes through ap.Vg before being placed in
      // the XML.
      string requestTemplate = "    <detach xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n      <detachReference xsi:type=\"platformCore:AttachBasicReference\">\r\n        <platformCore:detachFrom xsi:type=\"platformCore:RecordRef\" platformCore:type=\"{1}\" platformCore:internalId=\"{2}\"/>\r\n        <platformCore:detachedRecord xsi:type=\"platformCore:RecordRef\"  platformCore:type=\"{3}\" platformCore:internalId=\"{4}\"/>\r\n      </detachReference>\r\n    </detach>\r\n";
      this.A.i(string.Format(requestTemplate, context.Jt("nsversion"), ap.Vg(context.Jt("detachFromRecordType")), ap.Vg(context.Jt("detachFromInternalId")), ap.Vg(context.Jt("attachmentRecordType")), ap.Vg(context.Jt("attachmentInternalId"))));
      this.A.M(this.d());
      string response = this.A.b();
      Bif parser = new Bif(context);
      UGl<string> exceptionPaths = new UGl<string>();
      // Status details under a detach response are treated as errors.
      exceptionPaths.Add("/envelope/body/detachresponse/writeresponse/status/statusdetail");
      parser.W(exceptionPaths);
      UGl<string> entityPaths = new UGl<string>();
      entityPaths.Add("/envelope/body/detachresponse/writeresponse");
      parser.E(response, entityPaths);
    }
  }
}
