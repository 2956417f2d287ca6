/*
 * Runs the getDeleted operation for one object after checking its inputs.
 */
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Data.SqlClient;

namespace rfo230H {
internal class xVQ : xJP, VI {
   public string gy() {
      string result = null;
      return result;
   }
   public void Pc(AVM context) {
      bool valid;
      // objectname is required, and startdate and enddate must both be present; if either is
      // missing, the same error is raised.
      valid = !Ec.DA(context.yE("objectname"));
      if (!valid) {
         throw xVn.Y("QueryException", "The 'objectname' input attribute must be specified.", new object[0]);
      }
      valid = !Ec.DA(context.yE("startdate")) && !Ec.DA(context.yE("enddate"));
      if (!valid) {
         throw xVn.Y("QueryException", "The 'startdate' or 'enddate' input attribute must be specified.", new object[0]);
      }
      agw = context;
      this.j(context, "getDeleted", context.yE("objectname"));
   }

   public xVQ() {
   }
}
}
