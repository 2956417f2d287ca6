using System;

namespace mivavik170B {
	/// <summary>
	/// Provides functionality to create a parser for a result set of tables, columns and indexes.
	/// </summary>
	internal sealed class gDY : gDo {
		/// <summary>
		/// Tree of tables.
		/// </summary>
		private readonly gDw tables;
		/// <summary>
		/// Array of columns.
		/// </summary>
		private readonly gDw[] columns;
		/// <summary>
		/// Array of indexes.
		/// </summary>
		private readonly gDw[] indexes;

		protected internal gDY(gHI parameters, gDw tables, gDw[] columns, gDw[] indexes){
			X = parameters;
			this.tables = tables;
			this.columns = columns;
			this.indexes = indexes;
		}
		/// <summary>
		/// Creates a parser for a result set.
		/// </summary>
		/// <param name="batch">The buffered bson document batch of records.</param>
		/// <returns>A parser that fills the batch.</returns>
		internal override ggq YI(ggM batch){
			ggq parser = new gLV(X, batch, tables, this.columns, indexes);
			return parser;
		}
	}
}
