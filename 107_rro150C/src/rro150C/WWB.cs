/*
 * Exceptions tied to a Wux item: WWB puts the item's file and line into the detail text and
 * fields, and the smaller classes fix a code and message or copy another CodedException.
 */
namespace rro150C{   
	/// <summary>
	/// Summary description for WWB.
	/// </summary>
	class WWB : CodedException{
		private static string Location(Wux item){
			string m = "";
			if(item != null && item.r != null && item.r.t != null){
				m = "\n File: " + Vr.Y(item.r.t) + "\n Line: " + (item.C - item.r.cfx);
			}
			return m;
		}
		
		internal Wux bjn;
		/// <summary>
		/// The base gets the Location text as its detail, so detail holds file and line rather than
		/// "code -- message".
		/// </summary>
		internal WWB(string code,string message,Wux item) : base(code,message,Location(item)){
			if(item != null && item.r != null){
				M = Vr.Y(item.r.t);
				this.o = (item.C - item.r.cfx);
			}
			bjn = item;
		}
		internal string M = "";
		internal int o = 0;
	}
	
	sealed class WWM : WWB{
		public WWM(Wux item) : base("rsb:break", "rsb:break can only be used within a loop or call.", item){
		}
	}
	
	sealed class WWx : WWB{
		internal WWx(Wux item) : base("rsb:break", "rsb:break can only be used within a loop or call.", item){
		}
	}
	
	sealed class WWg : CodedException{
		internal WWg() : base("rsb:item", "This item cannot be modified.") {
		}
	}

	sealed class WWt : CodedException{
		/// <summary>
		/// Copies the code, message and detail of e into a new exception.
		/// </summary>
		internal WWt(CodedException e) : base(e.o(), e.s(), e.i()) {
		}
	}
}
