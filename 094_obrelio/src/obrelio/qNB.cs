using System;
using System.Web;

namespace obrelio{
  internal class qNB{
    public static bool X = false, e = true;
    public static string[] k = null;
    public static string[] I = new string[] {"CreateInsightSchema.RSB", "CreateAppInsightSchema.RSB"};
    public static qMj<string, System.Type> L = new qMj<string, System.Type>();
    public static qMj<string, System.Type> cfj = null;
    public static NG A = new NG();

    static qNB(){
      dV.O(new qNq());

      A.D("UseOAuth=*");
      A.D("HasEmbeddedOAuthToken=True");

      // Keys are stored fully upper-case, so a lookup must supply names in that form to find a
      // type.
      L.N("MELMETRO.FACEBOOKADOOPS.SELECTOPERATION", typeof(qNu));
      L.N("MELMETRO.FACEBOOKADOOPS.RETRIEVEINSIGHTS", typeof(RetrieveInsightsOperation));
      L.N("MELMETRO.FACEBOOKADOOPS.INSERTOPERATION", typeof(InsertOperation));
      L.N("MELMETRO.FACEBOOKADOOPS.CREATEAPPINSIGHTSCHEMA", typeof(qHd));
      L.N("MELMETRO.FACEBOOKADOOPS.CREATEINSIGHTSCHEMA", typeof(qHP));
      L.N("MELMETRO.FACEBOOKADOOPS.GETACCESSTOKEN", typeof(qNF));
      L.N("MELMETRO.FACEBOOKADOOPS.GETUSERAUTHORIZATIONURL", typeof(GetUserAuthorizationUrlOperation));
      L.N("MELMETRO.FACEBOOKADOOPS.UPDATEOPERATION", typeof(qNc));
      L.N("MELMETRO.FACEBOOKADOOPS.DELETEOPERATION", typeof(qHE));
      L.N("MELMETRO.FACEBOOKADOOPS.TESTCONNECTION", typeof(qNM));
    }
  }
}
