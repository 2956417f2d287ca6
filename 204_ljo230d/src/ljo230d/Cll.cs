/*
 * Lists table types as two-column rows of a name and a kind, either "TABLE" or "VIEW". CX takes
 * the table-type and view-type names from the provider's KP result, or uses one of each as
 * defaults when KP returns null. All table rows come before all view rows.
 */
using System;
using System.Data.Common;

namespace ljo230d {
internal sealed  class Cll  : CFB
{ 
	public static readonly int T        = 0; 
	public static readonly int u     = 1; 
 
   public Cll()   : base("sys_tableTypes") {}
 
   public override void kh() {
      cct = 2;
      ccu = new Clt[0];
      O = new uNu[this.cct + this.ccu.Length];
      // Both columns are built directly with the uNx constructor rather than a helper, and they
      // differ only in their slot index and column name; every string argument goes through vE.ol
      // when R.U holds.
      O[Cll.T] = new uNx(Cll.T, R.U ? vE.ol("EvdeFen") : "EvdeFen", R.U ? vE.ol("Dynamics365") : "Dynamics365", R.U ? vE.ol(ccs) : ccs, R.U ? vE.ol(ccs) : ccs, R.U ? vE.ol("Name") : "Name", R.U ? vE.ol("Name") : "Name", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
      O[Cll.u] = new uNx(Cll.u, R.U ? vE.ol("EvdeFen") : "EvdeFen", R.U ? vE.ol("Dynamics365") : "Dynamics365", R.U ? vE.ol(ccs) : ccs, R.U ? vE.ol(ccs) : ccs, R.U ? vE.ol("Type") : "Type", R.U ? vE.ol("Type") : "Type", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
 
      base.kh();
   }
 
	public override Car<ICF> CX(PG connection, CoN statement, uCN arguments) {
      oC provider = (oC)((CFx)connection).qp(); 
      Cax tableTypes = provider.KP(); 
      string[] tables,
               views;      
      // Without a KP result, exactly two rows are returned: ("TABLE","TABLE") and ("VIEW","VIEW").
      if (tableTypes != null) { 
         tables = tableTypes.Wh(); 
         views = tableTypes.WS(); 
      } else { 
         tables = new string[] { "TABLE" }; 
         views = new string[] { "VIEW" }; 
      } 

      Car<ICF> result = new Car<ICF>();
      for (int i = 0; i < tables.Length; i++) {
         IIv values = new IIv(this.O.Length); 
         // Values are appended in slot order, name first and kind second. Example: Wh() =
         // {"A","B"} and WS() = {"V"} give (A,TABLE), (B,TABLE), (V,VIEW).
         values.Add(tables[i]); 
         values.Add("TABLE"); 
         ICF record = new ICl(new uzx(string.Empty, new ICS(false, this.p, values, null)), true);
         result.Add(record);
      }

      for (int i = 0; i < views.Length; i++) {
         IIv values = new IIv(this.O.Length); 
         values.Add(views[i]); 
         values.Add("VIEW"); 
         ICF record = new ICl(new uzx(string.Empty, new ICS(false, this.p, values, null)), true);
         result.Add(record);
      }

      return result;
	}
	}

}
