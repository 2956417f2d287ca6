/*
 * Binds one function call from a statement to its catalog definition and evaluates it against a
 * row. J builds and validates an instance, and @if then runs Invoke. Invoke evaluates each
 * argument through the recursive Evaluate and passes the values to the definition's iB. Evaluate
 * reads column values either by name from a CFH row or by index from an Fr result, and the indexes
 * into an Fr are cached per instance in columnIndexes, keyed by column node.
 */
using System;

namespace eo160m
{
	internal class CyX : Sp
	{
		private Xo context;
		private CoC statement;
		private CJo function;
		private CCE catalog;
		private XQ definition;
		private string tableName;
		private CyU provider;
		private ZW tableInfo;
		private string scope;
		/// <summary>
		/// Per-instance cache of column positions; a -1 result is cached as well.
		/// </summary>
		private ClW<Con, int> columnIndexes;
		/// <summary>
		/// A single comparer shared by every instance.
		/// </summary>
		private static CIp comparer = new CIp();
		private CyX()
		{
			this.tableInfo = null;
			this.columnIndexes = new ClW<Con, int>();
		}
		/// <summary>
		/// Looks up the definition by statement name (Dummy when there is no statement), function
		/// name and scope. Validation then throws before the instance is returned if the call does
		/// not fit the definition.
		/// </summary>
		public static CyX J(Xo context, CyU provider, CoC statement, CJo function, string tableName, ZW tableInfo, string scope)
		{
			CyX instance = new CyX();
			instance.context = context;
			instance.provider = provider;
			instance.catalog = context.iQ();
			instance.statement = statement;
			instance.function = function;
			instance.scope = scope;
			string statementName = statement == null ? "Dummy" : statement.Y();
			instance.definition = CCU.V(instance.catalog, statementName, function.D(), scope);
			instance.tableName = tableName;
			instance.Validate();
			instance.tableInfo = tableInfo;
			CyX result = instance;
			return result;
		}
		private void Validate()
		{
			if (this.definition == null)
			{
				string code = "sql:function";
				string message = "Unknown function: {0}";
				object[] array = new object[1];
				array[0] = this.function.D();
				throw CyE.I(code, message, array);
			}
			// An ih() of -1 means no upper bound. For example, with ih() 2, a call with three
			// arguments throws "accepts at most 2 arguments."
			if (this.definition.ih() != -1 && this.function.j().e() > this.definition.ih())
			{
				string code = "sql:function";
				object[] parts = new object[5];
				parts[0] = "Function '";
				parts[1] = this.function.D();
				parts[2] = "' accepts at most ";
				parts[3] = this.definition.ih();
				parts[4] = " arguments.";
				throw new HK(code, string.Concat(parts));
			}
			// The lower bound ia() is checked in every case.
			if (this.function.j().e() < this.definition.ia())
			{
				string code = "sql:function";
				object[] parts = new object[5];
				parts[0] = "Function '";
				parts[1] = this.function.D();
				parts[2] = "' accepts at least ";
				parts[3] = this.definition.ia();
				parts[4] = " arguments.";
				throw new HK(code, string.Concat(parts));
			}
		}
		public Xo v()
		{
			Xo result = this.context;
			return result;
		}

		public ZW W()
		{
			ZW result = this.tableInfo;
			return result;
		}

		public CoC Y()
		{
			CoC result = this.statement;
			return result;
		}

		public CJo kz()
		{
			CJo result = this.function;
			return result;
		}

		public XQ @in()
		{
			XQ result = this.definition;
			return result;
		}

		public object @if(object row)
		{
			object result = CyX.Invoke(this, row);
			return result;
		}

		/// <summary>
		/// Only an Fr source gets an index; any other source yields -1. On a cache miss, the index
		/// is found through a ZW built over the result's columns, then stored. That lookup uses the
		/// table name only when statement.e() is true, and the alias only when UseColumnAliases is
		/// set.
		/// </summary>
		private static int GetColumnIndex(ClW<Con, int> cache, object source, CoC statement, Con column)
		{
			int index = -1;
			if (source is Fr)
			{
				bool qualify = statement != null && statement.e();
				if (!cache.ContainsKey(column))
				{
					ZW info = new ZW(((Fr)source).@if());
					string tableName = null;
					if (qualify)
					{
						CmI table = column.pV();
						tableName = ((table == null) ? null : table.Y());
					}
					string name = column.D();
					string alias;
					if (EBQ.j.v(CAm.UseColumnAliases, false))
					{
						alias = column.t();
					}
					else
					{
						alias = null;
					}
					index = info.N(tableName, name, alias);
					cache.m(column, index);
				}
				else
				{
					index = cache.K(column);
				}
			}
			int result = index;
			return result;
		}

		private static object GetColumnValue(ClW<Con, int> cache, object source, CoC statement, Con column, ZW info)
		{
			object result;
			if (source == null)
			{
				result = null;
			}
			else
			{
				// For a CFH row, the key starts from the text after the last dot of t(), mapped
				// through ResolveColumnName. It is prefixed by K() when present and lowercased
				// when dd() is true. For example, t() T.price with K() T gives T_price when dd()
				// is false and t.price when it is true.
				if (source is CFH)
				{
					CFH row = (CFH)source;
					string text = column.t();
					string[] parts = text.Split(new char[]
					{
						'.'
					});
					if (parts.Length > 0)
					{
						text = CyX.ResolveColumnName(parts[parts.Length - 1], info);
						if (column.K() != null && !column.K().Equals(""))
						{
							if (row.dd())
							{
								text = string.Concat(new object[]
								{
									column.K(),
									'.',
									text
								});
							}
							else
							{
								text = string.Concat(new object[]
								{
									column.K(),
									'_',
									text
								});
							}
						}
						if (row.dd())
						{
							text = text.ToLower();
						}
					}
					result = row.Mu(text);
				}
				else
				{
					if (!(source is Fr))
					{
						result = null;
					}
					else
					{
						Fr rows = (Fr)source;
						try
						{
							int index = CyX.GetColumnIndex(cache, rows, statement, column);
							// A negative index means the column is not in the result, which gives
							// null instead of a read.
							result = ((index > -1) ? rows.iJ(index) : null);
						}
						catch (System.Exception ex)
						{
							throw new HK("", EUJ.c(ex));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Walks an expression tree recursively and returns a plain value for each node kind; a
		/// kind not handled below gives null.
		/// </summary>
		private static object Evaluate(object node, CyX owner, object row, ZW info)
		{
			object obj;
			if (node is CJo)
			{
				// A nested call is bound again with the same context, table and scope, so it is
				// validated anew and gets its own index cache.
				obj = CyX.Invoke(CyX.J(owner.context, owner.provider, owner.statement, (CJo)node, owner.tableName, owner.tableInfo, owner.scope), row);
			}
			else
			{
				if (node is Con)
				{
					// Column values need a row; without one, this throws.
					if (row == null)
					{
						throw new HK("Formula", "This function is result dependent and cannot be evaluated statically.");
					}
					Con column = (Con)node;
					CoC statement = owner.Y();
					if (statement != null)
					{
						// The statement's own column for this qualifier and name is preferred, but
						// only if the row can supply it: either it has an index in an Fr, or the
						// row is a CFH.
						Con resolved = statement.Y(column.K(), column.D());
						if (resolved != null && (CyX.GetColumnIndex(owner.columnIndexes, row, owner.statement, resolved) > -1 || row is CFH))
						{
							column = resolved;
						}
					}
					obj = CyX.GetColumnValue(owner.columnIndexes, row, owner.statement, column, info);
				}
				else
				{
					if (node is CAC)
					{
						obj = ((CAC)node).K;
					}
					else
					{
						if (node is CJT)
						{
							CJT operation = (CJT)node;
							Cov left = operation.Eo();
							// Column and arithmetic operands are evaluated first and turned into
							// literals, so that pB can fold the operation. A null value becomes a
							// Null literal, and any value that is not a string or a bool is
							// written as a Number from its ToString text.
							if (left is Con || left is CJT)
							{
								object value = CyX.Evaluate(operation.Eo(), owner, row, info);
								if (value == null)
								{
									left = new Cmp(Cmd.Null, (string)null);
								}
								else
								{
									if (value is string)
									{
										left = new Cmp(Cmd.String, value.ToString());
									}
									else
									{
										if (value is bool)
										{
											left = new Cmp(Cmd.Boolean, value.ToString());
										}
										else
										{
											left = new Cmp(Cmd.Number, value.ToString());
										}
									}
								}
							}
							Cov right = operation.Ep();
							if (right is Con || right is CJT)
							{
								object value = CyX.Evaluate(operation.Ep(), owner, row, info);
								if (value == null)
								{
									right = new Cmp(Cmd.Null, (string)null);
								}
								else
								{
									// The right operand keeps its kind, as the left one does.
									if (value is string)
									{
										right = new Cmp(Cmd.String, value.ToString());
									}
									else
									{
										if (value is bool)
										{
											right = new Cmp(Cmd.Boolean, value.ToString());
										}
										else
										{
											right = new Cmp(Cmd.Number, value.ToString());
										}
									}
								}
							}
							try
							{
								// The folded literal is mapped back to a value: Null gives null,
								// Number goes through v(0), Boolean through e(false), and anything
								// else through m(null). Failures are rethrown as HK.
								CmA literal = new CJT(operation.Ek(), left, right).pB();
								Cmd kind = literal.O();
								if (kind == Cmd.Null)
								{
									obj = null;
								}
								else if (kind == Cmd.Number)
								{
									obj = literal.v(0);
								}
								else if (kind == Cmd.Boolean)
								{
									obj = literal.e(false);
								}
								else
								{
									obj = literal.m(null);
								}
							}
							catch (System.Exception ex)
							{
								throw new HK("", EUJ.c(ex));
							}
						}
						else
						{
							// Other expressions for which pr() is true are folded the same way,
							// without evaluating their parts first.
							if (node is Cov && ((Cov)node).pr())
							{
								try
								{
									CmA literal = ((Cov)node).pB();
									Cmd kind = literal.O();
									if (kind == Cmd.Null)
									{
										obj = null;
									}
									else
									{
										if (kind == Cmd.Number)
										{
											obj = literal.v(0);
										}
										else
										{
											if (kind == Cmd.Boolean)
											{
												obj = literal.e(false);
											}
											else
											{
												obj = literal.m(null);
											}
										}
									}
								}
								catch (System.Exception ex)
								{
									throw new HK("", EUJ.c(ex));
								}
							}
							else
							{
								if (node is CoH)
								{
									CoH logical = (CoH)node;
									object leftValue = CyX.Evaluate(logical.l(), owner, row, info);
									object rightValue = CyX.Evaluate(logical.R(), owner, row, info);
									// Both sides are evaluated first. The result is true only when
									// both sides are bool and the operator holds, so a null or
									// non-bool side gives false. Operators other than And and Or
									// also give false.
									if (logical.m() == CJK.And)
									{
										obj = (leftValue is bool && rightValue is bool && (bool)leftValue && (bool)rightValue);
									}
									else
									{
										if (logical.m() == CJK.Or)
										{
											obj = (leftValue is bool && rightValue is bool && ((bool)leftValue || (bool)rightValue));
										}
										else
										{
											obj = false;
										}
									}
								}
								else
								{
									if (node is CoS)
									{
										CoS comparison = (CoS)node;
										object leftValue = CyX.Evaluate(comparison.F(), owner, row, info);
										object rightValue = CyX.Evaluate(comparison.x(), owner, row, info);
										try
										{
											// A comparison that throws counts as false.
											obj = CyX.comparer.m(leftValue, rightValue, comparison.b());
										}
										catch (System.Exception)
										{
											obj = false;
										}
									}
									else
									{
										if (node is CoF)
										{
											CoF negation = (CoF)node;
											object value = CyX.Evaluate(negation.c(), owner, row, info);
											try
											{
												// Negation compares the value with false for
												// equality, so only a value equal to false yields
												// true; an error yields false.
												obj = CyX.comparer.m(false, value, CIG.Equal);
											}
											catch (System.Exception)
											{
												obj = false;
											}
										}
										else
										{
											if (node is CJI)
											{
												CJI list = (CJI)node;
												Cov[] items = list.O();
												object[] values = new object[items.Length];
												int num = 0;
												while (num < items.Length)
												{
													values[num] = CyX.Evaluate(items[num], owner, row, info);
													num++;
												}
												// A list becomes an object array of its evaluated
												// items, in the same order.
												obj = values;
											}
											else
											{
												obj = null;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return obj;
		}

		private static object Invoke(CyX function, object row)
		{
			object result;
			// A missing instance, catalog or definition gives null instead of an error.
			if (function == null || function.catalog == null)
			{
				result = null;
			}
			else
			{
				CGr<object> arguments = new CGr<object>();
				XQ definition = function.@in();
				if (definition == null)
				{
					result = null;
				}
				else
				{
					// An XK definition receives the CyX itself and the row ahead of the evaluated
					// arguments. For example, a call with two arguments then passes four values to
					// iB.
					if (definition is XK)
					{
						arguments.Add(function);
						arguments.Add(row);
					}
					ZW info = function.W();
					CJo call = function.kz();
					int count = call.j().e();
					int num = 0;
					while (num < count)
					{
						object argument = call.j().j(num);
						arguments.Add(CyX.Evaluate(argument, function, row, info));
						num++;
					}
					object[] values = arguments.e(typeof(object));
					result = definition.iB(values);
				}
			}
			return result;
		}

		/// <summary>
		/// Mapping runs only when MapInternalColumnNames is on and info is present. A null or empty
		/// mapped name, or any exception, leaves the name as it was given.
		/// </summary>
		private static string ResolveColumnName(string name, ZW info)
		{
			string text = name;
			if (EBQ.j.N(CAm.MapInternalColumnNames) && info != null)
			{
				try
				{
					if (info.m(null, name))
					{
						text = info.Cn(name, "internalcolumnname");
					}
					if (text == null || text.Length <= 0)
					{
						text = name;
					}
				}
				catch (System.Exception)
				{
				}
			}
			string result = text;
			return result;
		}
	}
}
