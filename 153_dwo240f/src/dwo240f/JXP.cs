using MelmeTro;

namespace dwo240f
{
	///<summary>
	/// A discovery pass transform that sees if the last row
	/// is empty and removes it if it specified.
	/// </summary>
	internal class JXP : JXM {
		/// <summary>
		/// Is the row just a set of null values?
		/// </summary>
		protected internal bool s = false;
		
		/// <summary>
		/// Does the user want empty rows?
		/// </summary>
		protected internal bool g = false;
		
		public JXP():base(true, true)
		{
		}
		
		/// <summary>
		/// Read whether empty rows are wanted.
		/// </summary>
		public override void TO(MelmeTro.RSBContext context) {
			g = LA.LS(context.GetInput("showemptyrows"), false);
		}
		
		///<summary>
		/// Mark ourselves empty if there are no non-null values.
		/// </summary>
		public override void TA(RSBItem item) {
			// A row with no attributes counts as empty.
			s = item.ListAttrs().Length == 0;
		}
		
		///<summary>
		/// Nothin.
		/// </summary>
		public override void Tq(RSBItem item) {
		}
		
		///<summary>
		/// Do we know if we have more?, this class always says YES if empty.
		/// </summary>
		public override bool fT() {
			// Answers true only for an empty row when empty rows are not wanted, so that row is
			// dropped.
			bool more = s && !g;
			return more;
		}
		
		///<summary>
		/// Do we know its empty.
		/// </summary>
		public override bool fI() {
			bool empty = this.fT();
			return empty;
		}
	}
}
