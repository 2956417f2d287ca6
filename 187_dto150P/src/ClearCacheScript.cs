/*
 * Script whose rj runs Initialize and then calls ClearCache for the connectionid setting,
 * reporting success=true through a.Ht and a.fl, but only when ytj.NX returns false for both that
 * id and a second setting.
 */
using rsbdto150P;

namespace dto150P
{
  internal class ClearCacheScript: ExcelServicesScriptBase, BG
   {
     public string HX()
     {
       string a = null;
       return a;
     }

   public void rj(yxw a)
     {
       Initialize(a);
       string connectionId = settings.cm("connectionid");
       string flag = settings.cm("");
       if (!ytj.NX(connectionId) && !ytj.NX(flag))
       {
         ClearCache(connectionId);
         a.Ht("success", "true");
         a.fl();
       }
     }
   }
}
