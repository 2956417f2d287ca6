/*
 * Sends a detach request that unlinks a contact from the record given by DetachFromRecordType and
 * DetachFromInternalId. The whole reply is then parsed, with status details as errors and
 * writeresponse as the entity. Unlike the attachment detach, it uses a DetachBasicReference,
 * declares platformCore inline, and fixes the detached record's type as contact.
 */
namespace dno220A {
  internal class Boy : BRN, Wl {
    public string gS() {
      string result = "";
      return result;
    }

    public void Yq(UJv context) {
      this.Y = context;
      this.s("webservicesurl");
      this.s("DetachFromInternalId");
      this.s("DetachFromRecordType");
      this.s("ContactInternalId");
      this.K();
      this.A.M(this.P());
      this.A.G("detach");
      this.A.P("urn:messages_" + context.Jt("nsversion") + ".platform.webservices.netsuite.com");
      // {0} is nsversion for both the messages and platformCore namespaces. {1} is the internal id
      // and {2} the type of the record detached from, and {3} is the contact's internal id; each
      // value passes through ap.Vg.
      string requestTemplate = "    <detach xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n      <detachReference xsi:type=\"platformCore:DetachBasicReference\"\r\n      xmlns:platformCore=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n        <platformCore:detachFrom internalId=\"{1}\" type=\"{2}\" xsi:type=\"platformCore:RecordRef\">\r\n             </platformCore:detachFrom>\r\n      <platformCore:detachedRecord internalId=\"{3}\" type=\"contact\" xsi:type=\"platformCore:RecordRef\"/>\r\n      </detachReference>\r\n    </detach>\r\n";
      this.A.i(string.Format(requestTemplate, context.Jt("nsversion"), ap.Vg(context.Jt("DetachFromInternalId")), ap.Vg(context.Jt("DetachFromRecordType")), ap.Vg(context.Jt("ContactInternalId"))));
      this.A.M(this.d());
      string response = this.A.b();
      Bif parser = new Bif(context);
      UGl<string> exceptionPaths = new UGl<string>();
      exceptionPaths.Add("/envelope/body/detachresponse/writeresponse/status/statusdetail");
      parser.W(exceptionPaths);
      UGl<string> entityPaths = new UGl<string>();
      entityPaths.Add("/envelope/body/detachresponse/writeresponse");
      parser.E(response, entityPaths);
    }
  }
}
