/*
 * A fluent builder that rebuilds a select-list column with a new alias or table. The With methods
 * store values on the instance and return that same instance. Build then picks a constructor based
 * on the column's runtime type. Fields keep their values between Build calls.
 */
namespace QueryRewriting
{
	internal class ColumnBuilder
	{
		public ColumnBuilder()
			: base()
		{
		}

		public ColumnBuilder WithName(string a)
		{
			// WithName always sets the flag to true. WithNameAndFlag passes the flag explicitly.
			alias = a;
			this.aliasFlag = true;
			ColumnBuilder b = this;
			return b;
		}

		public ColumnBuilder WithNameAndFlag(string a, bool b)
		{
			alias = a;
			this.aliasFlag = b;
			ColumnBuilder d = this;
			return d;
		}

		public ColumnBuilder WithColumn(NamedReference a)
		{
			column = a;
			ColumnBuilder b = this;
			return b;
		}

		public ColumnBuilder WithTable(MappingSpec a)
		{
			table = a;
			ColumnBuilder b = this;
			return b;
		}

		public NamedReference Build()
		{
			// Applies to routine, ignorable routine, wrapper and exists columns. If an alias is
			// set, Build creates a new column with that alias and flag. If there is no alias, an
			// undelimited column is returned as the same instance and a delimited one is rebuilt
			// without an alias. The ignorable type is tested before RoutineReference so it keeps
			// its ignore option.
			if (column is IgnorableRoutineReference)
			{
				if (alias != null)
				{
					return new IgnorableRoutineReference(column.GetName(), alias, ((IgnorableRoutineReference)column).GetArguments(), aliasFlag, ((IgnorableRoutineReference)column).GetName(), ((IgnorableRoutineReference)column).GetIgnoreOption());
				}
				if (!column.IsDelimited())
				{
					return column;
				}
				return new IgnorableRoutineReference(column.GetName(), ((RoutineReference)column).GetArguments(), ((RoutineReference)column).GetName(), ((IgnorableRoutineReference)column).GetIgnoreOption());
			}
			if (column is RoutineReference)
			{
				if (alias != null)
				{
					return new RoutineReference(column.GetName(), alias, ((RoutineReference)column).GetArguments(), aliasFlag, ((RoutineReference)column).GetName());
				}
				if (!column.IsDelimited())
				{
					return column;
				}
				return new RoutineReference(column.GetName(), ((RoutineReference)column).GetArguments(), ((RoutineReference)column).GetName());
			}
			if (column is ExprWrapper)
			{
				ExprWrapper a = (ExprWrapper)column;
				if (alias != null)
				{
					return new ExprWrapper(alias, (ColumnPair)a.GetParentNode(), aliasFlag);
				}
				if (!column.IsDelimited())
				{
					return column;
				}
				return new ExprWrapper(a.GetName(), (ColumnPair)a.GetParentNode(), false);
			}
			if (column is ExistsPredicate)
			{
				ColumnReference b = (ColumnReference)column.GetParentNode();
				if (alias != null)
				{
					return new ExistsPredicate(alias, aliasFlag, b);
				}
				if (!column.IsDelimited())
				{
					return column;
				}
				return new ExistsPredicate(b);
			}
			// Computed columns drop any alias. Here and for named expressions, table replaces the
			// column's owner when it is set.
			if (column is ComputedColumn)
			{
				return new ComputedColumn(table != null ? table : column.GetOwner());
			}
			if (column is NamedExpression)
			{
				if (alias == null)
				{
					return new NamedExpression(table != null ? table : column.GetOwner(), column.GetName());
				}
				return new NamedExpression(table != null ? table : column.GetOwner(), column.GetName(), alias, null, aliasFlag);
			}
			// Constant and binary predicate columns are always rebuilt, and alias is passed even
			// when it is null.
			if (column is ConstNode)
			{
				return new ConstNode(alias, (RowMatch)column.GetParentNode());
			}
			if (column is BinaryPredicate)
			{
				BinaryPredicate d = (BinaryPredicate)column;
				return new BinaryPredicate(d.GetName(), alias, d.GetLeft(), d.GetAlias(), d.GetQualifiedName());
			}
			// Other kinds come back unchanged, and so does a null column, because it matches none
			// of the type tests.
			return column;
		}

		private string alias = null;

		private bool aliasFlag = false;

		private NamedReference column = null;

		private MappingSpec table = null;
	}
}
