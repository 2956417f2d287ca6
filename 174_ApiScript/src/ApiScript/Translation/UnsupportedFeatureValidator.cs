/*
 * Rejects binary comparisons the translation does not handle by throwing the "not yet been
 * implemented" error; only Expression2 visits do work. For a binary expression whose left operand
 * is a ColumnReference, it finds the column's definition. It then derives a type number from the
 * definition's data-source type or i() and checks the operator against it.
 */
namespace ApiScript.Translation
{
	internal sealed class UnsupportedFeatureValidator : IElementVisitor
	{
		private readonly Cursor columns;

		private readonly Cursor otherColumns;

		/// <summary>
		/// Uses a new Cursor as the second source of definitions.
		/// </summary>
		public UnsupportedFeatureValidator(Cursor c)
			: this(c, new Cursor())
		{
		}

		public UnsupportedFeatureValidator(Cursor c, Cursor d)
		{
			this.columns = c;
			this.otherColumns = d;
		}

		public void Visit(QueryShape c)
		{
		}

		public void Visit(FindRequest c)
		{
		}

		public void Visit(Document c)
		{
		}

		public void Visit(Expression2 c)
		{
			bool flag = !(c is BinaryExpression);
			if (!flag)
			{
                BinaryExpression expression = (BinaryExpression)c;
				bool flag2 = !(expression.U() is ColumnReference);
				if (!flag2)
				{
                    Document column = (Document)expression.U();
					ColumnDefinition definition = null;
					// With no RN() or an empty second cursor, the reference's own b().X()
					// definition is used when b() is set, else the first cursor looked up by L().
					// With RN() set and a non-empty second cursor, that cursor is searched by L().
					bool flag3 = column.RN() == null || this.otherColumns.K() == 0;
					if (flag3)
					{
						bool flag4 = ((ColumnReference)expression.U()).b() != null;
						if (flag4)
						{
							definition = ((ColumnReference)expression.U()).b().X();
						}
						else
						{
							definition = this.columns.n(expression.L());
						}
					}
					else
					{
						definition = this.otherColumns.n(expression.L());
					}
					// The other:datasourcedatatype property wins over i() when present.
					bool flag5 = definition.Wx("other:datasourcedatatype") != null;
					int num;
					if (flag5)
					{
						num = CollectionSchemaBase.SqlNameToBsonType(definition.Wx("other:datasourcedatatype"));
					}
					else
					{
						num = CollectionSchemaBase.SqlNameToBsonType(definition.i());
					}
					// Like passes only for type number 2, and the four ordering operators only for
					// the numbers listed in the switch; other operators are not checked.
					bool flag6 = expression.t() == ExpressionOperator.Like && num != 2;
					if (flag6)
					{
						throw ErrorMessages.CreateException(null, "This feature has not yet been implemented.", new object[0]);
					}
					bool flag7 = expression.t() == ExpressionOperator.LessThan || expression.t() == ExpressionOperator.LessThanOrEqual || expression.t() == ExpressionOperator.GreaterThan || expression.t() == ExpressionOperator.GreaterThanOrEqual;
					if (flag7)
					{
                        bool flag9;
                        switch (num)
						{
						case 1:
						case 2:
						case 7:
						case 9:
						case 16:
						case 17:
						case 18:
						case 19:
							flag9 = true;
							break;
						default:
							flag9 = false;
							break;
						}
						bool flag8 = !flag9;
						if (flag8)
						{
							throw ErrorMessages.CreateException(null, "This feature has not yet been implemented.", new object[0]);
						}
					}
				}
			}
		}

		public void Visit(SelectItem c)
		{
		}
	}
}
