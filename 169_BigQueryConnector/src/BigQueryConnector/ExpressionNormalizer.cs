using System;

namespace BigQueryConnector
{
		/// <summary>
		/// Runs the normalization pass over a query and rewrites expressions so
		/// that they refer to the matching select items, collecting the errors
		/// raised on the way into one exception.
		/// </summary>
	internal sealed class ExpressionNormalizer
	{
		private BigQueryException error;

		/// <summary>
		/// Gets a value indicating whether the exception is an error that
		/// makes the normalization fail.
		/// </summary>
		/// <returns>true for such errors; false otherwise</returns>
		public static bool IsKnownError (Exception c)
		{
			// A column or table ambiguity is always a known error.
			if (c is BigQueryException && StringUtils.EqualsIgnoreCase("Column Ambiguous Exception", ((BigQueryException)c).GetErrorName()))
			{
				return true;
			}
			if (c is BigQueryException && StringUtils.EqualsIgnoreCase("Table Ambiguous Exception", ((BigQueryException)c).GetErrorName()))
			{
				return true;
			}
			// Every other BigQueryException counts as known unless its error name is
			// "Normalization No Support Exception". Exceptions of any other type, and null, return
			// false.
			if (c is BigQueryException && !StringUtils.EqualsIgnoreCase("Normalization No Support Exception", ((BigQueryException)c).GetErrorName()))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Performs the normalization on an entity and keeps the errors
		/// raised on the way.
		/// </summary>
		public CommandSource Normalize(RewriteContext c, CommandSource d, BigQueryConnection e)
		{
			// Errors from the pass are collected here instead of being thrown, so that one run can
			// report all of them together.
			ConditionBatch<Exception> f = new ConditionBatch<Exception>();
			CachedMetadataProvider g = null;
			if (e != null)
			{
				g = new CachedMetadataProvider(e);
			}
			NormalizationPass i = new NormalizationPass(c, g, f);
			i.Run(d);
			// Cached metadata is dropped after each run, so the next call reads fresh schema data.
			if (g != null)
			{
				g.ClearCaches();
			}
			CommandSource j = d;
			// A run with no errors clears the error of an earlier run.
			error = null;
			if (f.Count() > 0)
			{
				error = BuildError(f);
			}
			// The same object is returned. The pass changes the query in place.
			return j;
		}
		/// <summary>
		/// Returns the error of the last normalization.
		/// </summary>
		public Exception GetError()
		{
			return error;
		}
        /// <summary>
        /// Marks each function call without an alias whose name occurs only once
        /// in the list as aliased, by its name or, for user-defined functions, by its alias.
        /// </summary> 
		public static void DisambiguateColumns(ExpressionList<ColumnExpr> c)
		{
			// Collects every function call first, so that a name can be counted across the whole
			// list before any item is changed.
			ConditionBatch<FunctionCall> d = new ConditionBatch<FunctionCall>();
			int e = 0;
			while (e < c.Count())
			{
				ColumnExpr f = c.Get(e);
				if (f is FunctionCall)
				{
					d.Add((FunctionCall) f);
				}
				e = e + 1;
			}
			e = 0;
			int i;
			int j;
			FunctionCall k;
			bool m;
			string n;
			FunctionCall o;
			while (e < c.Count())
			{
				ColumnExpr f = c.Get(e);
				if (f is FunctionCall)
				{
					FunctionCall g = (FunctionCall) f;
					if (!g.HasAlias())
					{
						i = 0;
						j = 0;

						while (j < d.Count())
						{
							k = d.Get(j);
							// Names are compared ignoring case. For example, SUM and sum in one
							// list count as two, so neither one gets an alias.
							if (StringUtils.EqualsIgnoreCase (k.GetName(), g.GetName()))
							{
								i = i + 1;
							}
							j = j + 1;
						}
						if (1 == i)
						{
							// For a call whose category is UDF, the existing alias is kept as its
							// name. Every other call is aliased by its function name.
							m = g.GetCategory() != null && StringUtils.EqualsIgnoreCase ("UDF", g.GetCategory());
							n = m ? g.GetAlias() : g.GetName();
							o = null;
							if (g is AliasedFunctionCall)
							{
								// The window clause of an aliased call is copied over, and its
								// alias flag is set to true.
								o = new AliasedFunctionCall(g.GetName(), n, g.GetArguments(), true, g.GetOwner(), ((AliasedFunctionCall)g).GetWindow());
							}
							else
							{
								o = new FunctionCall(g.GetName(), n, g.GetArguments(), g.GetOwner());
							}
							c.Set(e, o);
						}
					}
				}
				e = e + 1;
			}
		}
		/// <summary>
		/// Rewrites column references in the input entity to the matching
		/// items of the given list, recursing into function arguments,
		/// conditions and binary expressions.
		/// </summary>
		public static ColumnExpr RewriteNode(ColumnExpr c, ExpressionList<ColumnExpr> d)
		{
			ColumnExpr e = c;
			if (c is FunctionCall)
			{
				FunctionCall f = (FunctionCall) c;
				ExpressionList<ConditionOperand> g = new ExpressionList<ConditionOperand>();
				bool i = false;
				Cursor2<ConditionOperand> ad = f.GetArguments().GetCursor();
				try
				{
					while (ad.MoveNext())
					{
						ConditionOperand j = ad.Current;
						// Only ColumnExpr arguments and Condition arguments are rewritten. Other
						// arguments are copied as they are.
						if (j is ColumnExpr)
						{
							ColumnExpr k = RewriteNode((ColumnExpr) j, d);
							g.Add(k);
							if (k != j)
							{
								i = true;
							}
						}
						else
						{
							if (j is Condition)
							{
								Condition m = RewriteCondition((Condition) j, d);
								g.Add(m);
								if (m != j)
								{
									i = true;
								}
							}
							else
							{
								g.Add(j);
							}
						}
					}
				}
				finally
				{
					if (ad != null)
					{
						((IDisposable)ad).Dispose();
					}
				}
				if (i)
				{
					if (f is AliasedFunctionCall)
					{
						e = new AliasedFunctionCall(f.GetName(), f.GetAlias(), g, true, f.GetOwner(), ((AliasedFunctionCall)f).GetWindow());
					}
					else
					{
						e = new FunctionCall(f.GetName(), f.GetAlias(), g, f.GetOwner());
					}
				}
				else
				{
					// When no argument changed, the original call is returned, so callers can use
					// reference equality to see that nothing happened.
					return f;
				}
			}
			else if (c is WrappedExpr)
			{
				WrappedExpr n = (WrappedExpr) c;
				BinaryExpr o = (BinaryExpr) n.GetBinaryExpression();
				ConditionOperand p = o.GetLeft();
				ConditionOperand q = o.GetRight();
				if (p is ColumnExpr)
				{
					p = RewriteNode((ColumnExpr) p, d);
				}
				if (q is ColumnExpr)
				{
					q = RewriteNode((ColumnExpr) q, d);
				}
				e = new WrappedExpr(n.GetAlias(), new BinaryExpr(o.GetOperator(), p, q), n.HasAlias());
			}
			else if (c is ColumnRef && !(c is ColumnReference))
			{
				ColumnRef t = (ColumnRef) c;
				// A reference that already carries an alias is rebuilt from its table and name
				// only, which drops the alias.
				if (t.HasAlias())
				{
					e = new ColumnRef(t.GetTable(), t.GetName());
				}
				else
				{
					OperandPairMatcher u = new OperandPairMatcher();
					ColumnExpr v = null;
					Cursor2<ColumnExpr> af = d.GetCursor();
					try
					{
						while (af.MoveNext())
						{
							ColumnExpr x = af.Current;
							// The first item in list order that matches wins.
							if (u.IsCommutativeMatch(t, x))
							{
								v = x;
								break;
							}
						}
					}
					finally
					{
						if (af != null)
						{
							((IDisposable)af).Dispose();
						}
					}
					if (v is ColumnRef)
					{
						// A table qualifier on the input takes precedence over the one on the
						// matched item.
						if (t.GetTable() != null)
						{
							e = new ColumnRef(t.GetTable(), v.GetName());
						}
						else
						{
							e = new ColumnRef(v.GetTable(), v.GetName());
						}
					}
					else if (v is FunctionCall && v.HasAlias())
					{
						if (v is AliasedFunctionCall)
						{
							e = new AliasedFunctionCall(v.GetName(), v.GetAlias(), ((AliasedFunctionCall)v).GetArguments(), false, ((AliasedFunctionCall)v).GetOwner(), ((AliasedFunctionCall)v).GetWindow());
						}
						else
						{
							e = new FunctionCall(v.GetName(), v.GetAlias(), ((FunctionCall)v).GetArguments(), false, ((FunctionCall)v).GetOwner());
						}
					}
					else if (v != null)
					{
						e = v;
					}
				}
			}
			return e;
		}
		/// <summary>
		/// Rewrites the column references in the operands of a condition
		/// to the matching items of the given list.
		/// </summary>
		private static Condition RewriteCondition (Condition c, ExpressionList<ColumnExpr> d)
		{
			Condition e = c;
			ConditionOperand g;
			ConditionOperand i;
			if (c is CompositeCondition)
			{
				CompositeCondition f = (CompositeCondition) c;
				g = f.GetLeft ();
				i = f.GetRight ();
				if (g is Condition)
				{
					g = RewriteCondition((Condition) g, d);
				}
				if (i is Condition)
				{
					i = RewriteCondition((Condition) i, d);
				}
				e = new CompositeCondition(g, f.GetOperator(), i);
			}
			else if (!(c is CreateTableClause))
			{
				if (c is NotExpr)
				{
					NotExpr k = (NotExpr) c;
					ConditionOperand m = k.GetOperand ();
					// A NOT over a condition is rewritten; a NOT over any other operand is kept as
					// it is.
					if (m is Condition)
					{
						Condition n = RewriteCondition((Condition) m, d);
						e = new NotExpr(n);
					}
				}
				else if (c is Comparison && !(c is QualifiedComparison))
				{
					Comparison p = (Comparison) c;
					g = p.GetLeft();
					i = p.GetRight();
					if (g is ColumnExpr)
					{
						g = RewriteNode((ColumnExpr) g, d);
					}
					if (i is ColumnExpr)
					{
						i = RewriteNode((ColumnExpr) i, d);
					}
					e = new Comparison(g, p.GetOperator(), p.GetOperatorText(), i);
				}
			}
			return e;
		}
		/// <summary>
		/// Constructs an exception summarizing a collection of input exceptions.
		/// If any of the input exceptions, or its inner exception, is a known
		/// error, the summarized result is a fatal error.
		/// </summary>
		private static BigQueryException BuildError (ConditionBatch<Exception> c)
		{
			IndentBuilder d = new IndentBuilder();
			bool e = false;

			SetCursor<Exception> i = c.GetCursor();
			Exception f;
			try
			{
				while (i.MoveNext())
				{
					f = i.Current;
					if (d.Length() > 0)
					{
						d.Append(StringUtils.NewLine);
					}
					d.Append(StringUtils.GetMessage(f));
					// The inner exception is checked as well, so a known error that was wrapped by
					// another exception still makes the summary fatal.
					if (IsKnownError(f))
					{
						e = true;
					}
					else if (IsKnownError(f.InnerException))
					{
						e = true;
					}
				}
			}
			finally
			{
				if (i != null)
				{
					((System.IDisposable)i).Dispose();
				}
			}

			BigQueryException g;
			if (e)
			{
				// A single known error is enough to make the whole summary fatal. The message
				// lists the messages of all the errors, one per line.
				g = ErrorFactory.Create("Fatal error on normalization", d.ToString(), new object[0]);
			}
			else
			{
				g = ErrorFactory.Create("Common error on normalization", d.ToString(), new object[0]);
			}
			return g;
		}
		public static bool EnableTracing = false;
	}
}
