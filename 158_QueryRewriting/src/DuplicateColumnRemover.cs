/*
 * Removes repeated literal items from IN and NOT IN lists, keeping the first of each in its
 * original order, so x IN (1, 2, 1) becomes x IN (1, 2). Other conditions go to the base rewrite.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal sealed class DuplicateColumnRemover : BaseRewriter
	{
		protected override TableRef Rewrite(TableRef condition)
		{
			if (condition is JoinSource)
				return base.Rewrite(condition);
			if (condition is ComparisonExpression)
			{
				ComparisonExpression comparison = (ComparisonExpression)condition;
				ComparisonOp op = comparison.W();
				if ((op == ComparisonOp.IN || op == ComparisonOp.NOT_IN) && comparison.L() is ArrayExpression)
				{
					ArrayExpression array = (ArrayExpression)comparison.L();
					ArrayExpression distinct = RemoveDuplicates(array);
					// RemoveDuplicates hands back the same instance when nothing was dropped, so
					// this reference check decides whether to rebuild the comparison.
					if (distinct != array)
						return new ComparisonExpression(comparison.D(), op, distinct);
				}
				// Comparisons are returned here without going through the base rewrite.
				return condition;
			}
			else
			{
				return base.Rewrite(condition);
			}
		}

		private ArrayExpression RemoveDuplicates(ArrayExpression array)
		{
			SchemaNode[] items = array.GetItems();
			if (items == null || items.Length <= 1)
				return array;
			slK flist = new slK();
			ColumnEncodings dictionary = new ColumnEncodings();
			bool flag = false;
			for (int i = 0; i < items.Length; i++)
			{
				string s = GetKey(items[i]);
				// Items without a key are always kept, since they cannot be matched against each
				// other.
				if (s == null || !dictionary.ContainsKey(s))
				{
					string s1 = GetKey(items[i]);
					if (s1 != null)
						dictionary.u(s1, s1);
					flist.Add(items[i]);
				}
				else
				{
					flag = true;
				}
			}

			if (!flag)
				return array;
			SchemaNode[] distinctItems = new SchemaNode[flist.h()];
			for (int i = 0; i < flist.h(); i++)
				distinctItems[i] = (SchemaNode)flist.N(i);

			return new ArrayExpression(distinctItems);
		}

		private static string GetKey(SchemaNode node)
		{
			if (!(node is RowMatch))
				return null;
			RowMatch literal = (RowMatch)node;
			if (literal.C() || literal.o())
				return null;
			LiteralValue value = literal.GetSqlValue();
			if (value == null)
				return null;
			if (value.E())
				return "NULL";
			// The Y() prefix and the '|' keep values with equal W("") text but different Y()
			// apart. Literals with C() or o(), non-literals and missing values get no key.
			return (value.Y() + "|" + value.W("") + "");
		}
	}
}
