using System;

namespace cpo160t {
// QueryItem handler for the PreEmptive Analytics Service resource.
// QueryItems a logical table, support SQL operations like filtering and such.
sealed class INV : Fr
{
   // Factory method for creating a QueryItem.
   public override NL Gd()
   {
      // A new query item is created on every call, so no state is shared between queries.
      return new IND();
   }
}
///<summary>
/// Registers the query item handler and the stored procedures of the PreEmptive Analytics driver.
///</summary>
internal class INq {
   public static bool T = false;
   public static bool V = false;
   public static string[] w = null;
   public static string[] I = null;
   public static IcZ<string, System.Type> D = new IcZ<string, System.Type>();
   public static IcZ<string, System.Type> C = null;
   public static NI S = new NI();

   /// <summary>
   /// The static constructor registers the query item handler and both stored-procedure names, in
   /// full upper case. It runs once, before the class is first used.
   /// </summary>
   static INq() {
      FS.C(new INV());
      D.p("MELMETRO.EVBENIAADOOPS.EVBENIA", typeof(INr));
      D.p("MELMETRO.EVBENIAADOOPS.TESTCONNECTION", typeof(INE));
   }
}
}
