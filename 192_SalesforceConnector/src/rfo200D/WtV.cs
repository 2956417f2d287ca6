/*
 * HM clears crf after L(request), then passes a new WSq, crh and itself to request.qy. MN ignores
 * rows, and HP returns an empty string.
 */
using System.Security.Cryptography;
using rfo200D;
using EvdeFen.Sdk;

namespace rfo200D{
   internal class Wtv : WAg, jM, Nt {
      public void HM(fRY request)
      {
         this.L(request);
         this.crf.Clear();
         ((fRv) request).qy(new WSq(),this.crh,this);
      }


      public string HP()
      {
         string result="";
         return result;
      }


      public void MN(fYC row)
      {
      }
   }
}
