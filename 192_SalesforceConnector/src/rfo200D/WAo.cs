/*
 * Deletes a custom object. It rejects targets other than tables, then sends a deleteMetadata SOAP
 * body, naming a CustomObject with the lower-cased object name, through WRz with method "delete".
 * Result rows are ignored.
 */
namespace rfo200D {
  using System;

  internal class WAo : WAg, jM, Nt {
    
    public void HM(fRY context) {
      L(context);
      // Any target type other than TABLE fails with error 300 before a request is built.
      if (!("TABLE".Equals(u.I().Q()))) {
        throw WSj.X("300", "Only Tables can be used as DDL targets.", new object[0]);
      }
      fjL body = new fjL();
      string objectName = WAg.h(crk, this.e, u.X().I()).ToLower();
      body.dV("<deleteMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
      body.dV("<type>CustomObject</type>");
      body.dV(("<fullName>" + (objectName + "</fullName>")));
      body.dV("</deleteMetadata>");
      crh.bu("soapbody", body.ToString());
      crh.bu("method", "delete");
      context.qy(new WRz(), crh, this);
    }
    
    public void MN(fYC row) {
    }
    
    public string HP() {
      string result = "";
      return result;
    }
  }
}
