/*
 * Immutable holder for a CHECK clause: the constructor stores a PivotKind, two expressions, an
 * Expr array and a name, and the getters return them unchanged.
 */
namespace QueryEngine
{
	/// <summary>CHECK clause specification.</summary>
	/// <remarks>CHECK clause specification.</remarks>
	internal class ForeignKeyDefinition
	{
		public ForeignKeyDefinition(PivotKind resId, Expression search, Expression filter, Expr[] options, string base64Data)
		{
			this.source = resId;
			this.left = search;
			this.right = filter;
			this.constraints = options;
			this.name = base64Data;
		}

		public string GetName()
		{
			return this.name;
		}

		public PivotKind GetSource()
		{
			return this.source;
		}

		public Expression GetLeft()
		{
			return this.left;
		}

		public Expression GetRight()
		{
			return this.right;
		}

		public Expr[] GetConstraints()
		{
			// The stored array itself is returned, so element changes made through it are seen by
			// every caller and by this object.
			return this.constraints;
		}

		private readonly PivotKind source;

		private readonly Expression left;

		private readonly Expression right;

		private readonly Expr[] constraints;

		private readonly string name;
	}
}
