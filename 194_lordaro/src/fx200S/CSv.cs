using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Data.SqlTypes;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Transactions;
using System.Web;
using System.Web.UI;
using System.Security.Cryptography;

namespace fx200S
{
    internal class CSv
    {
        private XAb statementType;
		private EQ queryContext;
		private XlZ query;
		/// <summary>
		/// Defaults to true, so non-equal operators in a Select and logical conditions are skipped
		/// rather than rejected until c(false) is called.
		/// </summary>
		private bool lenientFilters = true;
		/// <summary>
		/// Set by L from the other:columncount property of a matched equality column; stays 0 until
		/// such a match happens.
		/// </summary>
		private int columnCount;
		public void c(bool value)
		{
			lenientFilters = value;
		}
		public int T()
		{
			int result = columnCount;
			return result;
		}
		public void v(XAb value)
		{
			this.statementType = value;
		}
		public void s(EQ value)
		{
			this.queryContext = value;
		}
		public void G(XlZ value)
		{
			query = value;
		}
		/// <summary>
		/// Only Select, Export and XcRR statements are scanned; any other type, or a null WHERE
		/// condition, yields an empty collection.
		/// </summary>
		public dKb L()
		{
			dKb filters = new dKb();
			dKb result;
			if (statementType == XAb.Select || statementType == XAb.Export || statementType == XAb.XcRR)
			{
				CollectFilters(query.Cl(), filters);
			}
			result = filters;
			return result;
		}
		protected internal dKb I()
		{
			dKb values = new dKb();
			dKb result;
			if (statementType == XAb.Insert || statementType == XAb.XcRR)
			{
				XSG<XSb> columns = query.CS();
				if (columns != null)
				{
					XSA<XSb> enumerator = columns.k();
					try
					{
						while (enumerator.MoveNext())
						{
							XSb column = enumerator.Current;
							string name = column.Y();
							if (!dKQ.T(name, "Id"))
							{
								try
								{
									// Keys are uppercased, so a column named siteId is stored as
									// SITEID; any failure while reading the value is rethrown as
									// wG with code 500.
									values.o(name.ToUpper(), column.X().CA(""));
								}
								catch (Exception ex)
								{
									throw new wG("500", lQ.WO(ex));
								}
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}
			result = values;
			return result;
		}
		private void CollectFilters(XSj condition, dKb filters)
		{
			string code;
			if (condition != null)
			{
				// A logical node (XSo) is not descended into: in lenient mode none of its
				// comparisons become filters, otherwise the whole condition is rejected.
				if (!(condition is XSo))
				{
					if (condition is XSH)
					{
						XSH comparison = (XSH)condition;
						string operation = comparison.a();
						pS leftOperand = new pG();
						pS rightOperand = new pG();
						// Continues only when bS.c resolves the comparison into a column on the
						// left and a value on the right.
						if (bS.c(comparison, leftOperand, rightOperand, queryContext, comparison.s(), null))
						{
							XKo column = leftOperand.ui();
							if (query.q().ToLower().Equals("worksheets"))
							{
								string text = column.P().ToLower();
								if (text.Equals("workbookid"))
								{
									if (operation.Equals("="))
									{
										filters.o(text, rightOperand.uC());
									}
									else
									{
										if (operation.ToLower().Equals("in"))
										{
											// For workbookid IN (1, 2, 3) the values are joined as
											// "1,2,3", with a comma only before the second and
											// later items.
											XvA<string> items = rightOperand.uR();
											dEI joined = new dEI();
											dKE<string> enumerator = items.c();
											try
											{
												while (enumerator.MoveNext())
												{
													string current = enumerator.Current;
													joined.wF((joined.o() == 0) ? current : ("," + current));
												}
											}
											finally
											{
												if (enumerator != null)
												{
													((IDisposable)enumerator).Dispose();
												}
											}
											filters.o(text, joined.ToString());
										}
									}
								}
							}
							// An equality is kept only for columns marked other:filterable or
							// whose name matches Id; -1 is passed to lQ.W as the fallback for the
							// column count.
							if (operation.Equals("="))
							{
								bool flag = lQ.e(column.Cd("other:filterable"), false);
								if (flag || lQ.xj(column.P(), "Id"))
								{
									filters.o(column.P().ToLower(), rightOperand.uC());
									columnCount = lQ.W(column.Cd("other:columncount"), -1);
								}
							}
							else
							{
								// Non-equal operators pass only in a lenient Select; for Export
								// and XcRR they always throw, even after an IN on workbookid was
								// recorded above.
								if (statementType == XAb.Select)
								{
									if (!lenientFilters)
									{
										string a3 = "500";
										string a4 = "[{0}] statement supports only equal(=) operator.";
										object[] array = new object[1];
										array[0] = bS.Xv(statementType);
										throw CSn.q(a3, a4, array);
									}
								}
								else
								{
									code = "500";
									string a5 = "[{0}] statement supports only equal(=) operator.";
									object[] array = new object[1];
									array[0] = bS.Xv(statementType);
									throw CSn.q(code, a5, array);
								}
							}
						}
					}
				}
				else
				{
					XSo logical = (XSo)condition;
					if (!lenientFilters)
					{
						code = "500";
						throw new wG(code, string.Concat(logical.L().ToString(), "operator is not supported in the WHERE clause"));
					}
				}
			}
		}
    }
}
