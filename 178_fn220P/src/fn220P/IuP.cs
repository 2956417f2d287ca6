/*
 * Sends a trip approval request. Ao builds a TripApprovalRQ XML body from input fields, hands it
 * to k.r, runs the call against the DoApproval path under s, and then parses the /TripApprovalRS
 * element of ctd's text with a PS parser that has this object as its IS handler. BX throws with
 * the reply's error text when the parsed status equals "failure". Success=true is written only
 * after parsing returns.
 */
using System;
using System.Drawing.Design;
using System.Data.Common;

namespace fn220P {
  internal class IuP : Iye, Mj, IS {
    private PS responseParser;
    public void Ao(EvdeFen.ODBCm.SAPConcur.kwM input) {
      O(input, true);
      string action = input.fl("Action");
      string version = input.fl("Version");
      string transactionId = input.fl("TransactionId");
      string itinLocator = input.fl("ItinLocator");
      string recordLocator = input.fl("RecordLocator");
      string approverLogin = input.fl("ApproverLogin");
      string url = s + "tws/v1.0/TripApproval/DoApproval";
      kqk body = new kqk();
      // Every field value passes through fc.UT before it is spliced into the XML text.
      body.Tz("<TripApprovalRQ TransactionId=\"" + fc.UT(transactionId) + "\">\n");
      body.Tz("   <Version>" + fc.UT(version) + "</Version>\n");
      // ItinLocator wins when both locators are set. RecordLocator is used only when ItinLocator
      // is empty, and with neither set the 500 error is raised before any URL is set.
      if (!fc.UY(itinLocator)) {
        body.Tz("   <ItinLocator>" + fc.UT(itinLocator) + "</ItinLocator>\n");
      } else if (fc.UY(recordLocator)) {
          throw Iyv.L("500", "ItinLocator or RecordLocator must be set.");
      } else {
        body.Tz("   <RecordLocator>" + fc.UT(recordLocator) + "</RecordLocator>\n");
      }
      body.Tz("   <ApproverLogin>" + fc.UT(approverLogin) + "</ApproverLogin>\n");
      body.Tz("   <Action>" + fc.UT(action) + "</Action>\n");
      body.Tz("</TripApprovalRQ>\n");
      ctc.LS(url);
      k.r(body.ToString());
      try {
        try {
          k.m();
          x();
        } catch (Exception ex) {
          throw new hb("", fc.PE(ex));
        }
      } finally {
        k.c();
      }
      // The parser is created only after k.c has run, and it reads the reply from ctd.Q.
      responseParser = new PS(input);
      responseParser.m((IS)this);
      responseParser.s(ctd.Q(), "/TripApprovalRS");
      cte.Du("Success", "true");
      cte.Nc();
    }
    public string yS() {
      string result = null;
      return result;
    }
    public void BX(EvdeFen.ODBCm.SAPConcur.kwM input) {
      string status = input.NE().TD("status");
      string message = input.NE().TD("error");
      if (fc.wO(status, "failure")) {
        throw Iyv.L("500", "{0}", message);
      }
    }
    public void BB(Nou<EvdeFen.ODBCm.SAPConcur.kbh> rows) {
    }
  }
}
