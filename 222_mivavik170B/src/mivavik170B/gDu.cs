namespace mivavik170B {
	/// <summary>
	/// Provides functionality to create a parser for a result set.
	/// </summary>
	internal sealed class gDu : gDo {
		/// <summary>
		/// An array of trees of the paths of the columns.
		/// </summary>
		private readonly gDw[] columns;
		protected internal gDu(gHI parameters, gDw[] columns){
			X = parameters;
			this.columns = columns;
		}
		/// <summary>
		/// Creates a parser for a result set.
		/// </summary>
		/// <param name="batch">The buffered bson document batch of records.</param>
		/// <returns>A parser that fills the batch.</returns>
		internal override ggq YI(ggM batch){
			ggq parser = new gDC(X, batch, this.columns);
			return parser;
		}
	}
}
