/*
 * Handles an execute-operation request. It first requires an operation name. For
 * salesforceGetCustomReport it builds the report POST data, taken from the reportFilter input if
 * one is given, otherwise from the table's ReportFilter property. It then picks a handler from the
 * SSO settings and operation name and runs it through context.MG with the shared input crh.
 */
namespace rfo200D {
  using System;

  internal class WAM : WAg, jM {
    
    private string operationName = "";
    
    public WAM() {
    }
    
    public void HM(fRY context) {
      L(context);
      Dz.gE(context.dH(), crh, false);
      operationName = context.eq("operationname");
      // An empty operation name stops here with error code 300.
      if (Dz.CT(operationName)) {
        string code = "300";
        string message = "The attribute {0} is required by {1}.";
        object[] args = new object[2];
        args[0] = "OperationName";
        args[1] = "ExecuteOperation";
        throw WSj.X(code, message, args);
      }
      crh.bu("connectionobject", this.y);
      crf.Clear();
      if (this.operationName.Equals("salesforceGetCustomReport")) {
        if ((!(Dz.CT(crh.eu("reportFilter"))) == true)) {
          crh.bu("customReportPostData", this.o(crh.eu("reportFilter")));
        }
        else {
          XAD properties;
          // Without a table, properties stays null and vR.SK reads the filter from null
          // properties.
          if ((u.X() != null)) {
            properties = u.X().kP();
          }
          else  {
            properties = null;
          }
          jz schema = null;
          if (((u.X() != null) 
                && (crh.eu("allcolumns") != null))) {
            // A schema lookup failure is only logged through crn.af, and Q then runs with a null
            // schema.
            try {
              schema = vR.U(context, u.X().I());
            }
            catch (System.Exception ex) {
              this.crn.af(2, "300", ex);
            }
          }
          string reportFilter = vR.SK(properties, "ReportFilter");
          if ((!(Dz.CT(reportFilter)) == true)) {
            crh.bu("ReportFilter", reportFilter);
            crh.bu("customReportPostData", this.Q(reportFilter, schema));
          }
        }
      }
      jM handler = null;
      // With an SSO token URL and AzureAD as IdP, only the auth, refresh and authorization-URL
      // operations get a handler; any other name leaves handler null.
      if ((!(Dz.CT(crh.eu("SSOTokenUrl"))) 
            && Dz.ly(crh.eu("IdPName"), "AzureAD"))) {
        if ((Dz.ly(operationName, "SalesforceAuth") 
              || Dz.ly(operationName, "SalesforceRefreshSession"))) {
          if (Dz.ly(operationName, "SalesforceRefreshSession")) {
            crh.bu("AuthMode", "WEB");
            crh.bu("GrantType", "REFRESH");
          }
          handler = new WRo();
        }
        else  {
          if (Dz.ly(operationName, "SalesforceGetUserAuthorizationURL")) {
            handler = new WRU();
          }
        }
      }
      else  {
        if ((this.e is Yg)) {
          ((Yg)(this.e)).R(context.eq("ConstraintType"), operationName);
        }
        // A refresh is run as a WEB-mode request with a REFRESH grant, the same settings the
        // AzureAD branch uses.
        if (Dz.ly(operationName, "SalesforceRefreshSession")) {
          crh.bu("AuthMode", "WEB");
          crh.bu("GrantType", "REFRESH");
        }
        handler = WAg.v(operationName);
      }
      context.MG(handler, crh);
    }
    
    public string HP() {
      string result = null;
      return result;
    }
  }
}
