/*
 * Reports query statistics selected by the statement's Id and ConnectionId arguments. CX passes
 * both to ReadQueryStats, which fetches matching CGx records through CGt.o and turns each into a
 * five-column row with CreateRow. Row order follows the array that CGt.o returns.
 */
using System.Data.Common;

namespace ljo230d {
internal sealed class ClP  : CFB
{ 
	public static readonly int v        = 0;
   public static readonly int G        = 1;
   public static readonly int ccw  = 2;
	public static readonly int C = 3; 
	public static readonly int t         = 4; 
 
   public ClP()   : base("sys_querystats") {}
 
   public override void kh() {
      cct = 5;
      ccu = new Clt[0];
      O = new uNu[this.cct + this.ccu.Length];
      O[ClP.v] = this.o(ClP.v,"Id",255); 
      O[ClP.G] = this.o(ClP.G,"Sql",255); 
      O[ClP.ccw] = this.Y(ClP.ccw,"StartTime"); 
	   O[ClP.C] = this.V(ClP.C,"IsRunning");
      O[ClP.t] = this.e(ClP.t,"AffectedRows"); 
 
      base.kh();
   }
 
	public override Car<ICF> CX(PG connection, CoN statement, uCN arguments) {
      string id = c(statement,"Id",arguments); 
      string prefix = c(statement,"ConnectionId",arguments);

      Car<ICF> result = ReadQueryStats(prefix, id);
      return result;
	}
	
   private Car<ICF> ReadQueryStats(string prefix, string id) {
      Car<ICF> table = new Car<ICF>(); 
      CGx[] statsArray = CGt.o(prefix, id);
       
      foreach(CGx qs in statsArray) { 
         table.Add(CreateRow(qs)); 
      } 
      return table; 
   } 

   private ICF CreateRow(CGx qs) {
      IIv values = new IIv(this.O.Length);
      values.P(this.O.Length);
      values.e(ClP.v, qs.t);
      values.e(ClP.G, qs.U);
      // A null start time stays null, and any other value is written as "yyyy-MM-dd HH:mm:ss",
      // without the 'T' or zone used by the sync-status table.
      values.e(ClP.ccw, qs.y == null ? null : qs.y.pW("yyyy-MM-dd HH:mm:ss"));
      // The running flag and the count are stored as text: "true"/"false", and the number
      // concatenated with string.Empty.
      values.e(ClP.C, qs.cfl ? "true" : "false");
      values.e(ClP.t, qs.P + string.Empty);
      
      ICF record = new ICl(new uzx(string.Empty, new ICS(false, this.p, values, null)), true);
      return record;
   } 
}

}
