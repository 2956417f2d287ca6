/*
 * Gives clashing column names in an ExpandExpression numeric suffixes when the tree is a plain
 * term. RenameDuplicateColumns takes the list from nU(), rewrites it in place with nR() as the
 * fallback table, and stores it back through WV. Other query types are left as they are, and
 * exceptions go to errors.
 */
using System;

namespace Compression
{
	internal sealed class CopyExpansionRule : NormalizationRule
	{
		public CopyExpansionRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.ab, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			try
			{
				RenameDuplicateColumns((SchemaRestrictions)tree);
			}
			catch (Exception thrown)
			{
				errors.Add(thrown);
			}
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}

		private static SchemaRestrictions RenameDuplicateColumns(SchemaRestrictions query)
		{
			SchemaRestrictions result;
			if (query is ExpandExpression)
			{
				ExpandExpression expand = (ExpandExpression)query;
				IExpressionList<EntityProperty> columns = expand.nU();
				MakeAliasesUnique(columns, expand.nR());
				expand.WV(columns);
				result = expand;
			}
			else
			{
				result = query;
			}
			return result;
		}

		private static void MakeAliasesUnique(IExpressionList<EntityProperty> columns, UriResolver table)
		{
			if (columns == null)
			{
				return;
			}
			// Walks backwards and writes each rename back at once, so earlier columns are compared
			// with the new names; if StringHelper2.y matches only equal names, three unqualified
			// EntityTypeMarker columns named id become id, id1 and id2.
			for (int index = columns.j() - 1; index >= 0; index--)
			{
				EntityProperty column = columns.o(index);
				// Only an EntityTypeMarker that is not a ComplexTypeMarker, or a DistinctSpec,
				// goes on; a null name leaves duplicates at zero.
				if ((!(column is EntityTypeMarker) || column is ComplexTypeMarker) && !(column is DistinctSpec))
				{
					continue;
				}
				string text = column.w();
				int duplicates = 0;
				if (text != null)
				{
					for (int other = 0; other < columns.j(); other++)
					{
						EntityProperty otherColumn = columns.o(other);
						if (other == index || otherColumn.w() == null)
						{
							continue;
						}
						bool flag = false;
						if (!StringHelper2.y(text, otherColumn.w()))
						{
							continue;
						}
						// Qualifiers decide a match: both nY() values are compared by h(), or the
						// one present is compared with the fallback table's h(), and no qualifier
						// on either side counts as a match.
						if (otherColumn.nY() != null && column.nY() != null)
						{
							string otherTable = otherColumn.nY().h();
							string columnTable = column.nY().h();
							if (StringHelper2.y(otherTable, columnTable))
							{
								flag = true;
							}
						}
						else if (otherColumn.nY() != null)
						{
							string otherTable = otherColumn.nY().h();
							string tableName = table.h();
							if (StringHelper2.y(otherTable, tableName))
							{
								flag = true;
							}
						}
						else if (column.nY() != null)
						{
							string columnTable = column.nY().h();
							string tableName = table.h();
							if (StringHelper2.y(columnTable, tableName))
							{
								flag = true;
							}
						}
						else
						{
							flag = true;
						}
						if (flag)
						{
							duplicates++;
						}
					}
				}
				if (duplicates <= 0)
				{
					continue;
				}
				string text2 = text + duplicates.ToString();
				if (column is EntityTypeMarker)
				{
					column = new EntityTypeMarker(column.nY(), column.i(), text2, column.ng());
				}
				else if (column is Hgi)
				{
					column = new Hgi(column.i(), text2, ((Hgi)column).c(), true, ((Hgi)column).P(), ((Hgi)column).Q());
				}
				else if (column is DistinctSpec)
				{
					column = new DistinctSpec(column.i(), text2, ((DistinctSpec)column).c(), ((DistinctSpec)column).P());
				}
				columns.P(index, column);
			}
		}
	}
}
