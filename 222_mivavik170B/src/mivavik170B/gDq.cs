namespace mivavik170B {
	/// <summary>
	/// Provides functionality to create a parser for a recordset without known metadata.
	/// </summary>
	internal sealed class gDq : gDo {
		protected internal gDq(gHI parameters){
			X = parameters;
		}
		/// <summary>
		/// Creates a parser for a recordset whose metadata is not known beforehand.
		/// </summary>
		/// <param name="batch">The buffered bson document batch of records.</param>
		/// <returns>A parser that fills the batch.</returns>
		internal override ggq YI(ggM batch){
			// Used when the columns are not known beforehand.
			ggq parser = new ggN(X, batch);
			return parser;
		}
	}
}
