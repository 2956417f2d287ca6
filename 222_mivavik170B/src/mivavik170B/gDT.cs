using EvdeFen.Sql;

namespace mivavik170B {
	/// <summary>
	/// Provides functionality to create a parser for a paged recordset with metadata.
	/// </summary>
	internal sealed class gDT : gDo {
		/// <summary>
		/// Represents a tree of label-path relationships.
		/// </summary>
		private readonly gDw tree;
		protected internal gDT(gHI parameters, gDw tree){
			X = parameters;
			this.tree = tree;
		}
		/// <summary>
		/// Creates a parser for a paged recordset with metadata.
		/// </summary>
		/// <param name="batch">The buffered bson document batch of records.</param>
		/// <returns>A parser that fills the batch.</returns>
		internal override ggq YI(ggM batch){
			// One tree is shared by every batch the factory creates.
			ggq parser = new ggP(X, batch, tree);
			return parser;
		}
	}
}
