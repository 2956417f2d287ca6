/*
 * Reference schema node pairing an optional owning table with a constraint definition; its base
 * column list starts empty and all flags are false.
 */
namespace QueryEngine {
	internal sealed class ReferenceNode : SchemaNode2 {
		private readonly TableInfo table;
		private readonly ConstraintDefinition constraint;

		public ReferenceNode(TableInfo table, ConstraintDefinition constraint) : base(ColumnCategory.Reference) {
			this.table = table;
			this.constraint = constraint;
		}

		/// <summary>
		/// Leaves the owning table null.
		/// </summary>
		public ReferenceNode(ConstraintDefinition constraint) : this(null, constraint) {
		}

		/// <summary>
		/// Returns the stored constraint definition, not a flag.
		/// </summary>
		public ConstraintDefinition IsDescending() {
			ConstraintDefinition result = this.constraint;
			return result;
		}

		public TableInfo GetOwner() {
			TableInfo result = this.table;
			return result;
		}
	}
}
