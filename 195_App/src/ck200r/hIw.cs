/*
 * Rule with code 9 that renames duplicate column aliases in an hOp select list by appending a
 * count. DisambiguateAliases acts only on hOp nodes: it edits the column list in place and stores
 * it back with AQ. Other hOC kinds are returned untouched, and exceptions are recorded in the
 * issues list.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIw : hIu
	{
		public hIw(htJ ctx, IList<Exception> issues) : base((hDC)9, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			try
			{
				hIw.DisambiguateAliases((hOC)st);
			}
			catch (Exception item)
			{
				this.issues.Add(item);
			}
		}

		protected internal override bool QA(hDO st)
		{
			bool result = hIu.Qv(st);
			return result;
		}

		private static hOC DisambiguateAliases(hOC node)
		{
			hOC result;
			bool flag = node is hOp;
			if (flag)
			{
				hOp select = (hOp)node;
				hDQ<hDy> columns = select.Qm();
				hXp where = select.L();
				hXp joinConditions = select.QZ();
				hDQ<hMQ> orderElements = select.vE();
				hDQ<hDL> groups = select.vX();
				hDQ<hOX> setOperations = select.c();
				hDQ<hOw> selectWindows = select.W();
				bool distinct = select.vD();
				hDL limit = select.u();
				hDL offset = select.f();
				// fromTable comes from QN(), which Qv has already checked is not null.
				hIw.NumberDuplicateAliases(columns, select.QN());
				select.AQ(columns);
				result = select;
			}
			else
			{
				result = node;
			}
			return result;
		}

		private static void NumberDuplicateAliases(hDQ<hDy> columns, hOX fromTable)
		{
			bool flag = columns == null;
			if (!flag)
			{
				// Columns are scanned from last to first, and a renamed column is written back
				// before earlier columns are compared with it. Example: for aliases a, a, a on the
				// same table, index 2 counts 2 matches and becomes a2, index 1 counts 1 (a2 no
				// longer matches) and becomes a1, and index 0 counts 0 and stays a.
				for (int i = columns.e() - 1; i >= 0; i--)
				{
					hDy column = columns.u(i);
					// Only hXQ columns that are not hOE, and hXs columns, can be renamed. However,
					// a column of any type with a matching alias counts toward the duplicate
					// total.
					bool flag2 = (column is hXQ && !(column is hOE)) || column is hXs;
					if (flag2)
					{
						string alias = column.L();
						int count = 0;
						bool flag3 = alias != null;
						if (flag3)
						{
							for (int j = 0; j < columns.e(); j++)
							{
								hDy other = columns.u(j);
								bool flag4 = j == i;
								if (!flag4)
								{
									flag3 = (other.L() != null);
									if (flag3)
									{
										bool flag5 = false;
										bool flag6 = alias.Equals(other.L());
										if (flag6)
										{
											// Equal aliases count as a duplicate only when the
											// tables agree by RJX.s. When both columns have a vG()
											// table, those two are compared. When only one has a
											// table, it is compared with the FROM table. When
											// neither has a table, they always count.
											flag3 = (other.vG() != null && column.vG() != null);
											if (flag3)
											{
												string tableNameF = other.vG().t();
												string tableName = column.vG().t();
												bool flag7 = RJX.s(tableNameF, tableName);
												if (flag7)
												{
													flag5 = true;
												}
											}
											else
											{
												flag3 = (other.vG() != null);
												if (flag3)
												{
													string tableNameF = other.vG().t();
													string tableName = fromTable.t();
													bool flag7 = RJX.s(tableNameF, tableName);
													if (flag7)
													{
														flag5 = true;
													}
												}
												else
												{
													flag3 = (column.vG() != null);
													if (flag3)
													{
														string tableNameF = column.vG().t();
														string tableName = fromTable.t();
														bool flag7 = RJX.s(tableNameF, tableName);
														if (flag7)
														{
															flag5 = true;
														}
													}
													else
													{
														flag5 = true;
													}
												}
											}
										}
										flag3 = flag5;
										if (flag3)
										{
											count++;
										}
									}
								}
							}
							flag2 = (count > 0);
							if (flag2)
							{
								// The count becomes the suffix, so alias x with two matches
								// becomes x2.
								string expressionAlias = alias + count;
								flag2 = (column is hXQ);
								if (flag2)
								{
									// The replacement keeps the column's vG(), c() and vS()
									// values, and only the alias changes. The hXs branch likewise
									// keeps c(), e() and P().
									column = new hXQ(column.vG(), column.c(), expressionAlias, column.vS());
								}
								else
								{
									flag2 = (column is hXs);
									if (flag2)
									{
										column = new hXs(column.c(), expressionAlias, ((hXs)column).e(), ((hXs)column).P());
									}
								}
								columns.q(i, column);
							}
						}
					}
				}
			}
		}

		private IList<Exception> issues;
	}
}
