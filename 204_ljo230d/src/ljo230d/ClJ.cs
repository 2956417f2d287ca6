/*
 * Lists replication status records for the connection's provider, optionally narrowed by the
 * statement's Query argument. CX only takes out the Query text and the provider. ReadSyncStatus
 * parses the text into a filter, passes it to the CGB reader and copies each record into a
 * 10-column row. Unlike the sibling tables, it sets row values by column name through lq, so these
 * names must match the ones registered in kh.
 */
using System.Data.Common;

namespace ljo230d {
internal sealed class ClJ  : CFB
{ 
	public static readonly int ccx        = 0; 
	public static readonly int h        = 1; 
 
	public static readonly int I   = 2; 
	public static readonly int W       = 3; 
	public static readonly int j      = 4; 
	public static readonly int q      = 5; 
	public static readonly int A         = 6; 
	public static readonly int o        = 7; 
	public static readonly int G      = 8; 
	public static readonly int Y       = 9; 
 
   public ClJ()   : base("sys_syncstatus") {}
 
   public override void kh() {
      // The ten index fields 0 to 9 fix cct at 10; the empty ccu array adds no slots.
      cct = 10;
      ccu = new Clt[0];
      O = new uNu[this.cct + this.ccu.Length];
      O[ClJ.ccx] = this.o(ClJ.ccx,"ReplicateId",255); 
      O[ClJ.h] = this.o(ClJ.h,"Source",4000); 
      O[ClJ.I] = this.o(ClJ.I,"Destination",4000); 
      O[ClJ.W] = this.o(ClJ.W,"Query",4000); 
      O[ClJ.j] = this.Y(ClJ.j,"LastModTime"); 
      O[ClJ.q] = this.Y(ClJ.q,"LastRunTime"); 
	   O[ClJ.A] = this.o(ClJ.A,"Status",255);
      O[ClJ.o] = this.o(ClJ.o,"Info",255);
      O[ClJ.G] = this.e(ClJ.G,"AffectedRows");
      O[ClJ.Y] = this.o(ClJ.Y,"Other",4000); 
 
      base.kh();
   }

   public override Car<ICF> CX(PG connection, CoN statement, uCN arguments) {
      oC provider = (oC) ((CFx) connection).qp();
      string query = c(statement, "Query", arguments); 

      Car<ICF> table = ReadSyncStatus(query, provider); 
      return table; 
   } 

   private Car<ICF> ReadSyncStatus(string query, oC provider) { 
      Car<ICF> rows = new Car<ICF>(); 
      CoC filter = null; 
      // The query is parsed only when vE.qq does not hold for it; otherwise filter stays null and
      // null is what status.V receives.
      if (!vE.qq(query)) 
         filter = CxH.T(query).Kb(); 
      CGB status = CGB.s(provider, provider.bW());
      status.V(filter);
      // One row is produced for each pass in which status.s() returns true.
      while (status.s()) {
         ICF row = CrW.V();
         row.lq("ReplicateId", status.F());
         row.lq("Source", status.Q());
         row.lq("Destination", status.L());
         row.lq("Query", status.Y());
         if (status.w() != null) {
            // A present time is written with the pattern "yyyy-MM-dd'T'HH:mm:ssZ"; an absent one
            // is stored as a null string rather than being omitted.
            row.lq("LastModTime", status.w().pW("yyyy-MM-dd'T'HH:mm:ssZ"));
         } else {
            row.lq("LastModTime", (string)null);
         }
         if (status.m() != null) {
            row.lq("LastRunTime", status.m().pW("yyyy-MM-dd'T'HH:mm:ssZ"));
         } else {
            row.lq("LastRunTime", (string)null);
         }
         row.lq("Status", status.e());
         row.lq("Info", status.H());
         // Concatenating string.Empty turns the affected-row count into text, because lq is given
         // strings throughout.
         row.lq("AffectedRows", status.a() + string.Empty);
         row.lq("Other", status.N());
        
         rows.Add(row);
         
      }

      return rows;
	}
	}
	

}
