/*
 * lw sets w to 750 and registers the single column "Id" for V through t.K.
 */
using System.Security.Cryptography;
using rfo200D;
using EvdeFen.Sdk;

namespace rfo200D{
   internal class Wtt : WWz{

      public override void lw()
      {
         this.w=750;
         t.K(this.V,new string[1] {  "Id"});
      }
   }
}
