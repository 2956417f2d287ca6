/*
 * Formatter derived from hf. Its HV and oD overrides forward to a private wyf instance, and oD
 * calls wyf.N with the same two arguments.
 */
using efdR;
using rsbdto150P;

namespace dto150P
{
  internal class DelegatingFormatter: hf
   {
     private wyf inner = new wyf();

   public override yrG<string> HV()
     {
       yrG<string> a = this.inner.HV();
       return a;
     }

   public override string oD(string a, SS b)
     {
       string c = this.inner.N(a, b);
       return c;
     }
   }
}
