/*
 * Adds an exception to the expense report given by ReportId. It builds an XML body with Index,
 * ObjectType, ExceptionCode and ObjectId, sends it, and parses the error entries in the reply, so
 * yQ throws on any non-empty message.
 */
using System;

namespace fn230e {
  internal class nBx : nBE, Cu , lH {

    private Wn reader;

    public void du(Ofn obj) {
      Y(obj, true);

      string index = obj.ir("Index");
      string reportID = obj.ir("ReportId");
      string objectID = obj.ir("ObjectId");
      string objectType = obj.ir("ObjectType");
      string exceptionCode = obj.ir("ExceptionCode");

      string url = this.D + "expense/expensereport/v1.1/report/" + reportID + "/Exceptions";

      nnx xmlBuffer = new nnx();

      xmlBuffer.Wi(" <Exceptions xmlns=\"http://www.concursolutions.com/api/expense/expensereport/2011/03\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n");
      xmlBuffer.Wi(" <Exception>\n");
      xmlBuffer.Wi("   <Index> " + aB.Vs(index) + "</Index>\n");
      xmlBuffer.Wi("   <ObjectType> " + aB.Vs(objectType) + "</ObjectType>\n");
      xmlBuffer.Wi("   <ExceptionCode> " + aB.Vs(exceptionCode) + "</ExceptionCode>\n");

      // For any ObjectType other than report, the ObjectId property is required. For report,
      // ReportId is sent as ObjectId, e.g. ReportId 42 writes 42 whatever ObjectId holds.
      if (!aB.MC(objectType, "report")) {
        if (aB.yj(objectID))
          throw nBR.Y("500", "ObjectId is required when ObjectType is {0}", new object[] { objectType });
	
        xmlBuffer.Wi("   <ObjectId> " + aB.Vs(objectID) + "</ObjectId>\n");
      } else {
        xmlBuffer.Wi("  <ObjectId> " + aB.Vs(reportID) + "</ObjectId>\n");
      }

      xmlBuffer.Wi(" </Exception>\n");
      xmlBuffer.Wi("</Exceptions>\n");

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
      this.reader.v( this );
      // Each error row reaches yQ, and the first with a message aborts before Success is set.
      this.reader.P(this.m(), "/exception-result/errors/error/");

      // set up the result here
      c.pM("Success", "true");
      c.ab();
    }

    public string Eo() { string rr = null; return rr; }
    public void yQ(Ofn obj) { string message = obj.ad().iN("message"); if (!aB.yj(message)) { throw nBR.Y("500", "{0}", new object[] { message }); } } 
    public void yu(HdJ<nVB> objs) { } 
  }
}
