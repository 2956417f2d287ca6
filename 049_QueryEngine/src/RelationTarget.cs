/*
 * Holds the parts of one relation target: a source table, a left and a right column reference, a
 * column array and an alias, all set once in the constructor.
 */
namespace QueryEngine
{
	internal class RelationTarget
	{
		private readonly	SourceTable	source;
		private readonly	ColumnBase	leftRef;

		private readonly	ColumnBase	rightRef;
		private readonly	ExpressionBase[]	columns;

		private readonly	string	alias;

		public RelationTarget(SourceTable sourceValue, ColumnBase leftValue, ColumnBase rightValue, ExpressionBase[] columnValues, string	aliasValue)
		{
			source = sourceValue;
			leftRef = leftValue;
			rightRef = rightValue;
			this.columns = columnValues;

			alias = aliasValue;
		}

		public string	GetAlias()
		{
			return	alias;
		}

		public SourceTable	GetSource()
		{
			return	source;
		}

		public ColumnBase	GetLeftRef()
		{
			return	leftRef;
		}

		public ColumnBase	GetRightRef()
		{
			return	rightRef;
		}

		/// <summary>
		/// Returns the array itself, so changes to its elements show in this object.
		/// </summary>
		public ExpressionBase[]	GetColumns()
		{
			return	this.columns;
		}
	}
}
