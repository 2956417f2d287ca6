/*
 * Applies a workflow action to the expense report named by WorkflowId. It builds an XML body with
 * the Action and optional Comment, sends it, and parses the reply at /ActionStatus, where yQ
 * raises an error for a failure status.
 */
using System;

namespace fn230e {
  internal class nBu : nBE, Cu , lH {

    private Wn reader;

    public void du(Ofn obj) {
      Y(obj, true);

      string action = obj.ir("Action");
      string comment = obj.ir("Comment");
      string workflowId = obj.ir("WorkflowId");

      string url = this.D + "expense/expensereport/v1.1/report/" + workflowId + "/workflowaction";

      nnx xmlBuffer = new nnx();

      xmlBuffer.Wi("<WorkflowAction xmlns=\"http://www.concursolutions.com/api/expense/expensereport/2011/03\">\n");
      xmlBuffer.Wi("  <Action> " + aB.Vs(action) + "</Action>\n");
      
      // An empty Comment is rejected only for 'send back to employee'; for other actions the
      // Comment element is left out.
      if (aB.yj(comment)) {
        if (aB.MC(action, "send back to employee"))
          throw nBR.Y("500", "Comment is required when action is set to {0}", new object[] {action});
      } else {
        xmlBuffer.Wi("  <Comment> " + aB.Vs(comment) + "</Comment>\n");
      }
      
      xmlBuffer.Wi("</WorkflowAction>\n");

      this.o.br(url);
      this.n.X(xmlBuffer.ToString());

      try {
        this.n.X();
      } catch (Exception e) {
        throw new EP("", aB.lt(e));
      } finally {
        this.n.A();
      }

      this.reader = new Wn(obj);
      this.reader.v(this);
      // Parsing runs before the Success output, so a failure status thrown from yQ leaves no
      // result.
      this.reader.P(this.m(), "/ActionStatus");

      // set up the result here
      c.pM("Success", "true");
      c.ab();
    }

    public string Eo() { string rr = null; return rr; }
    public void yQ(Ofn obj) { string status = obj.ad().iN("status"); string message = obj.ad().iN("message"); if (aB.MC(status, "failure")) { throw nBR.Y("500", "{0}", new object[] { message }); } } 
    public void yu(HdJ<nVB> objs) { } 
  }
}
