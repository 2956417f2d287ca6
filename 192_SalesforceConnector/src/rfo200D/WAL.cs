/*
 * Turns a table definition into a custom object plus its fields. HM rejects anything but a table
 * and splits the column list at ten. It sends a metadata create for the object, then a create for
 * the first columns built by W, and then an update built by R from the field names that W
 * gathered. The remaining columns are wrapped in an XUL statement and run through WAA.
 */
using System;


namespace rfo200D {
  class WAL : WAg, jM, Nt {
    public void HM(fRY context) {
      L(context); 
      if(u.T() != XSX.T)
        throw WSj.X("300", "Only Tables can be used as DDL targets.");

 	    fjL columns = new fjL();
      XUp<XAf> createColumns = cri.Vh();
      XUp<XAf> remainingColumns = new XUp<XAf>(); // columns beyond the first 10
      // The loop stops once createColumns.U() is 10 or less. Each pass moves the entry at U(10)
      // into remainingColumns.
      while(createColumns.U() > 10) {
        XAf column = createColumns.U(10);
        remainingColumns.Add(createColumns.U(10));
        createColumns.Remove(column);
      }
      // A table named Invoice gives invoice__c as the fullName, while the labels keep its case:
      // Invoice and Invoices.
      string tableName = u.X().I().ToLower();
      string objectName = tableName + "__c";

      columns.dV("<createMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
      columns.dV("<metadata xsi:type=\"CustomObject\">");
      columns.dV("<fullName>" + objectName + "</fullName>");
      columns.dV("<label>"+ u.X().I()+"</label>");
      columns.dV("<pluralLabel>"+ u.X().I()+"s</pluralLabel>");
      columns.dV("<deploymentStatus>Deployed</deploymentStatus>");
      columns.dV("<sharingModel>ReadWrite</sharingModel>");
      columns.dV("<enableActivities>true</enableActivities>");
      columns.dV("<nameField>");
      columns.dV("<fullName>"+objectName+"</fullName>");
      columns.dV("<label>Name</label>");
      columns.dV("<type>Text</type>");
      columns.dV("</nameField>");
      columns.dV("</metadata>");
      columns.dV("</createMetadata>");	

	    crh.bu("soapbody", columns.ToString());
 	    crh.bu("method", "create");    
      // The object create is sent before the field requests, which all refer to objectName.
      context.qy((jM)new WRz(), crh, (Nt)this);
	
      if(createColumns.U() > 0) {  // create the first columns, then update them
        Xki<string> fieldNames = new Xki<string>();
        // R reads the fieldNames that W fills, so W has to run first.
        String soapBody = this.W(createColumns, objectName, fieldNames);
		    crh.bu("method", "create");
        crh.bu("soapbody", soapBody);
        context.qy((jM)new WRz(), crh, (Nt)this);   

        soapBody = this.R(fieldNames);
        crh.bu("method", "update");
        crh.bu("soapbody", soapBody);
        context.qy((jM)new WRz(), crh, (Nt)this);   

      }

      if(remainingColumns.U() > 0) {  // we have some missing columns
        XUL alter = new XUL((RS)null);
        XDt definitions = new XDt(remainingColumns, false, false);
        alter.D(definitions);
        // crk chooses whether the statement targets the plain table name or the __c object name.
        alter.kN(crk ? new XRS(tableName) : new XRS(objectName));

        context.MO("query", new Xtz(alter));
        context.MG((jM)new WAA(), crh);   
      }
    }
    

    public void MN(fYC item) {
	}
    
    public string HP() {
      string result = "";
      
      return result;
    }
  }
}
