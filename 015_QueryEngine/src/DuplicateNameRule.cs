/*
 * Gives repeated output aliases in a grouped query distinct numeric suffixes. Apply runs for every
 * spec but acts only when the ColumnDef is an IReferenceGroup. It renames within the group's
 * column list, checking against the group's table, and then writes the list back. Any exception is
 * recorded in the shared error list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class DuplicateNameRule : RuleBase
	{
		private IList<Exception> errors;
		public DuplicateNameRule(IQueryResolver options, IList<Exception> errors) : base(RuleCode.DuplicateName, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			try
			{
				ColumnDef columnDef = (ColumnDef)spec;
				if (columnDef is IReferenceGroup)
				{
					IReferenceGroup group = (IReferenceGroup)columnDef;
					IReferenceList<INode> columns = group.GetColumns();
					OrderSpec filter = group.GetFilter();
					OrderSpec groupFilter = group.GetGroupFilter();
					IReferenceList<IOrderItem> orderItems = group.GetOrderItems();
					IReferenceList<ITerm> groupTerms = group.GetGroupTerms();
					IReferenceList<IQueryClause> tables = group.GetTables();
					IReferenceList<ParameterMarker> parameters = group.GetParameters();
					bool distinct = group.IsDistinct();
					ITerm limit = group.GetLimit();
					ITerm offset = group.GetOffset();
					DuplicateNameRule.RenameDuplicates(columns, group.GetTable());
					group.SetColumns(columns);
				}
			}
			catch (Exception item)
			{
				this.errors.Add(item);
			}
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = true;
			return result;
		}

		private static void RenameDuplicates(IReferenceList<INode> columns, IQueryClause table)
		{
			if (columns == null)
			{
				return;
			}
			// Walks from the last column to the first, so later duplicates are renamed before
			// earlier ones are compared. Example with three columns aliased x and no table refs:
			// index 2 sees two matches and becomes x2; index 1 then sees one match and becomes x1,
			// since x2 no longer matches; index 0 keeps x.
			for (int i = columns.GetCount() - 1; i >= 0; i--)
			{
				INode column = columns.Get(i);
				// Only column expressions that are not NameAdapter, and group terms, get renamed.
				// Other nodes with an alias still count as matches when compared against.
				if ((column is ColumnExpr && !(column is NameAdapter)) || column is IGroupTerm)
				{
					string text = column.GetAlias();
					int num = 0;
					if (text != null)
					{
						for (int j = 0; j < columns.GetCount(); j++)
						{
							INode other = columns.Get(j);
							if (j != i && other.GetAlias() != null)
							{
								bool flag = false;
								if (text.Equals(other.GetAlias()))
								{
									// Two equal aliases collide when both table refs name the same
									// table, as compared by TextUtil.AreEqual.
									if (other.GetTableRef() != null && column.GetTableRef() != null)
									{
										string p = other.GetTableRef().GetName();
										string p2 = column.GetTableRef().GetName();
										if (TextUtil.AreEqual(p, p2))
										{
											flag = true;
										}
									}
									else
									{
										// When one table ref is missing, the ref that is present
										// is compared with the group's own table. When both are
										// missing, equal aliases count as a collision.
										if (other.GetTableRef() != null)
										{
											string p = other.GetTableRef().GetName();
											string p2 = table.GetName();
											if (TextUtil.AreEqual(p, p2))
											{
												flag = true;
											}
										}
										else
										{
											if (column.GetTableRef() != null)
											{
												string p = column.GetTableRef().GetName();
												string p2 = table.GetName();
												if (TextUtil.AreEqual(p, p2))
												{
													flag = true;
												}
											}
											else
											{
												flag = true;
											}
										}
									}
								}
								if (flag)
								{
									num++;
								}
							}
						}
					}
					// The suffix is the number of colliding columns. The node is rebuilt with the
					// new alias, keeping its other parts, and stored back at the same index.
					if (num > 0)
					{
						string text2 = text + num.ToString();
						if (column is ColumnExpr)
						{
							column = new ColumnExpr(column.GetTableRef(), column.GetColumnName(), text2, column.GetDataType());
						}
						else
						{
							if (column is IGroupTerm)
							{
								column = new IGroupTerm(column.GetColumnName(), text2, ((IGroupTerm)column).GetFunction(), ((IGroupTerm)column).GetArguments());
							}
						}
						columns.Set(i, column);
					}
				}
			}
		}
	}
}
