using MelmeTro;

namespace dwo240f {
	///<summary>
	/// A result transform that looks up the cached schema of a table.
	/// </summary>
	internal class JXf : JXM {
		///<summary>
		/// This holds a guess at if we have more data.
		/// </summary>
		protected internal bool D = false;
		
		///<summary>
		/// Is the filter active?
		/// </summary>
		private bool filterActive = false;
		
		///<summary>
		/// The table name to search for.
		/// </summary>
		protected internal string u;
		
		///<summary>
		/// The cached row's you are looking for.
		/// </summary>
		protected internal XM Q;
		
		///<summary>
		/// Initialize.
		/// </summary>
		public override void TO(MelmeTro.RSBContext context) {
			// Loads the cached schema once. Tq then applies the row's key index to that schema
			// under "other:internalname".
			u = (string)context.GetInput("transform:tableName");
			this.Q = IO.i((kE)(fk)context.GetObject("connection"), this.u);
		}
		
		///<summary>
		/// Look for the cached business object.
		/// </summary>
		public override void Tq(MelmeTro.RSBItem item) {
			IO.i((JAC)(object)item.GetKeyIndex(), this.Q, "other:internalname");
			D = true;
		}
		
		///<summary>
		/// Always we have elements left, filter on
		/// finding the first row.
		/// </summary>
		public override bool fT() {
			// filterActive is never set in the shown code, so this always reports more rows.
			bool more = false;
			if(!filterActive) {
				more = true;
			} else {
				more = !D;
			}
			return more;
		}
	}
}
