/*
 * Performs a workflow action on a report. Ao builds a WorkflowAction XML body, posts it to the
 * workflowaction path for WorkflowId, and parses the /ActionStatus element of the reply with a PS
 * parser that has this object as its IS handler. BX throws with the reply's message when the
 * status equals "failure".
 */
using System;
using System.Drawing.Design;
using System.Data.Common;

namespace fn220P {
  internal class Iux : Iye, Mj, IS {
    private PS statusParser;
    public void Ao(EvdeFen.ODBCm.SAPConcur.kwM input) {
      O(input, true);
      string action = input.fl("Action");
      string comment = input.fl("Comment");
      string workflowId = input.fl("WorkflowId");
      string url = s + "expense/expensereport/v1.1/report/" + workflowId + "/workflowaction";
      kqk body = new kqk();
      body.Tz("<WorkflowAction xmlns=\"http://www.concursolutions.com/api/expense/expensereport/2011/03\">\n");
      // The Action and Comment text each carry a leading space inside their elements.
      body.Tz("  <Action> " + fc.UT(action) + "</Action>\n");
      // An empty comment is allowed except with the "send back to employee" action, which fails
      // before anything is sent; a non-empty comment is always added.
      if (fc.UY(comment)) {
        if (fc.wO(action, "send back to employee")) {
          throw Iyv.L("500", "Comment is required when action is set to {0}", action);
        }
      } else {
        body.Tz("  <Comment> " + fc.UT(comment) + "</Comment>\n");
      }
      body.Tz("</WorkflowAction>\n");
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
      statusParser = new PS(input);
      statusParser.m((IS)this);
      statusParser.s(ctd.Q(), "/ActionStatus");
      cte.Du("Success", "true");
      cte.Nc();
    }
    public string yS() {
      string result = null;
      return result;
    }
    public void BX(EvdeFen.ODBCm.SAPConcur.kwM input) {
      string status = input.NE().TD("status");
      string message = input.NE().TD("message");
      if (fc.wO(status, "failure")) {
        throw Iyv.L("500", "{0}", message);
      }
    }
    public void BB(Nou<EvdeFen.ODBCm.SAPConcur.kbh> rows) {
    }
  }
}
