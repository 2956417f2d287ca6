/*
 * Static tests and rewriters over parsed SQL expression and table trees. LEM answers structural
 * questions about them: whether select items contain functions accepted by LUC.f or LUC.c, whether
 * a query with no aW() entries calls for an empty template, and whether a chain of joined tables
 * can be treated as one derived table. LEB and LEH compare expressions and tables by matching
 * names crosswise. Each LNM class pairs an XG test with an Xb rewrite, turning NULLIF, IIF,
 * COALESCE and IF calls into CASE functions and @@ references into SYSTEM_VARIABLE calls. LEz
 * collects an alias, an expression and a table through chained setters, and B() rebuilds the
 * expression from them.
 */
using System;

namespace rho230R
{
	internal sealed class LEM
	{
		/// <summary>
		/// Returns true as soon as one item passes J, and the loop stops at that first match. An
		/// empty list gives false.
		/// </summary>
		public static bool g(LOj<LBt> items)
		{
			bool found = false;
			LOz<LBt> enumerator = items.P();
			try
			{
				while(enumerator.MoveNext())
				{
					LBt item = enumerator.get_Current();
					bool matches = J(item);
					if(matches)
					{
						found = true;
						break;
					}
				}
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}

			return found;
		}
		/// <summary>
		/// Depth-first search. A function whose name passes LUC.f answers true at once; otherwise
		/// each argument is searched in turn. Any expression that is not an LBz ends its branch
		/// with false.
		/// </summary>
		public static bool J(LBL expression)
		{
			bool found = false;
			if(expression is LBz)
			{
				LBz function = (LBz)expression;

				LOj<LBL> arguments = function.Q();

				if(!LUC.f(function.N()))
				{
					LOz<LBL> enumerator = arguments.P();
					try
					{
						while(enumerator.MoveNext())
						{
							LBL argument = enumerator.get_Current();
							bool matches = J(argument);
							if(matches)
							{
								found = true;
								break;
							}
						}
					}
					finally
					{
						if(enumerator != null)
						{
							enumerator.Dispose();
						}
					}
				}
				else
				{
					found = true;
				}
			}

			return found;
		}

		/// <summary>
		/// Same any-match scan as g, but each item is tested with r.
		/// </summary>
		public static bool y(LOj<LBt> items)
		{
			bool found = false;
			LOz<LBt> enumerator = items.P();
			try
			{
				while(enumerator.MoveNext())
				{
					LBt item = enumerator.get_Current();
					bool matches = r(item);
					if(matches)
					{
						found = true;
						break;
					}
				}
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}

			return found;
		}
		/// <summary>
		/// Only the top-level function name is tested with LUC.c. Its arguments are searched with
		/// J, so below the first level only names accepted by LUC.f count.
		/// </summary>
		public static bool r(LBL expression)
		{
			bool found = false;
			if(expression is LBz)
			{
				LBz function = (LBz)expression;

				LOj<LBL> arguments = function.Q();

				if(!LUC.c(function.N()))
				{
					LOz<LBL> enumerator = arguments.P();
					try
					{
						while(enumerator.MoveNext())
						{
							LBL argument = enumerator.get_Current();
							bool matches = J(argument);
							if(matches)
							{
								found = true;
								break;
							}
						}
					}
					finally
					{
						if(enumerator != null)
						{
							enumerator.Dispose();
						}
					}
				}
				else
				{
					found = true;
				}
			}

			return found;
		}

		/// <summary>
		/// True only for an LGy whose o() holds more than one entry, as counted by x(). Any other
		/// query type gives false.
		/// </summary>
		protected internal static bool e(LGK query)
		{
			bool result = false;
			if(query is LGy)
			{
				LGy union = (LGy)query;
				if(union.o().x() > 1)
				{
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Check if we need an empty query template for non-table sql queries.
		/// </summary>
		protected internal static bool s(LGK query)
		{
			// Any entry in aW() rules the template out before the items are looked at.
			bool check = query.aW().x() <= 0;
			if(!check)
			{
				return false;
			}

			// needed records an item that calls for the template, and other records an item that
			// rules it out. other wins after the loop, so items that set neither flag leave the
			// answer to the rest. An empty item list gives false.
			bool needed = false;
			bool other = false;
			LOj<LBt> items = query.Wq();
			LOz<LBt> enumerator = items.P();
			try
			{
				while(enumerator.MoveNext())
				{
					LBt item = enumerator.get_Current();
					check = item is LBz;
					if(check)
					{
						LBz function = (LBz)item;
						string name = function.N();
						// A SUM, COUNT or COUNT_BIG item returns false at once; the finally block
						// still disposes the enumerator.
						check = KO.RE("SUM", KO.Ao(name)) || KO.RE("COUNT", KO.Ao(name)) || KO.RE("COUNT_BIG", KO.Ao(name));
						if(check)
						{
							return false;
						}
						check = LUC.f(name);
						if(check)
						{
							LOj<LBL> arguments = function.Q();
							// A function accepted by LUC.f counts as needed only when its first
							// argument is an LUS. Any other first argument marks the query as
							// other. Functions not accepted by LUC.f set neither flag.
							check = arguments.L(0) is LUS;
							if(check)
							{
								needed = true;
							}
							else
							{
								other = true;
							}
						}
					}
					else
					{
						check = item is LBM;
						if(check)
						{
							// An LBM item is needed only when the query has no Wk() or its H()
							// equals NO_TABLE_QUERY_TABLE; otherwise it is neutral.
							check = query.Wk() == null || KO.RE("NO_TABLE_QUERY_TABLE", query.H());
							if(check)
							{
								needed = true;
							}
						}
						else
						{
							// Any item that is neither LBz nor LBM makes the result false.
							other = true;
						}
					}
				}
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}

			if(other)
			{
				return false;
			}

			return needed;
		}

		/// <summary>
		/// Walks the join chain through V().B() and returns true at the first table whose KK()
		/// holds. Reaching a table with neither KK() nor KG() gives false.
		/// </summary>
		protected internal static bool o(LGB table)
		{
			bool result = false;
			bool check = table.KK();
			if(check)
			{
				return true;
			}
			check = table.KG();
			if(check)
			{
				LHr join = table.V();
				return o(join.B());
			}

			return result;
		}

		#region Derived Table

		/// <summary>
		/// Check if the query is derived table/left association.
		/// </summary>
		protected internal static bool T(LGB table)
		{
			// The nested side comes first: a KK() table must itself pass T on A(), and a failure
			// returns false before the join is examined.
			bool result = false;
			bool check = table.KK();
			if(check)
			{
				result = T(table.A());
			}
			else
			{
				result = true;
			}

			check = !result;
			if(check)
			{
				return result;
			}
			check = table.KG();
			if(check)
			{
				// The left side is the last table of A()'s join chain when KK() holds, otherwise
				// the table itself. The right side is the innermost A() of the joined table.
				LHr join = table.V();
				LGB left = table, right;
				check = table.KK();
				if(check)
				{
					left = ResolveJoined(table.A());
				}

				right = ResolveNested(join.B());
				bool conditionMatches, joinTypeMatches;
				// A join with no condition counts as matching. N runs first and yields false for a
				// null condition, since null is not an LBF.
				conditionMatches = N(join.P(), left, right) ||  null == join.P();
				// When the right table carries its own join, both joins must have the same f().
				joinTypeMatches = right.KG()? join.f() == right.V().f(): true;

				check = !conditionMatches || !joinTypeMatches;
				if(check)
				{
					result = false;
				}
				else
				{
					result = true;
				}

				check = result;
				if(check)
				{
					// Both checks passed, so the rest of the chain is checked recursively from the
					// right table.
					result = T(right);
				}
			}
			else
			{
				// A table with no join passes.
				return true;
			}

			return result;
		}



		/// <summary>
		/// True only for an LBF accepted by LNN.A whose two operands, cast to LHL, name the left
		/// and right tables in either order. A match is either T() against r(), or u() against the
		/// operand's aF().u().
		/// </summary>
		protected internal static bool N(LBr condition, LGB left, LGB right)
		{
			bool result = false;

			if(condition is LBF)
			{
				if(LNN.A(condition))
				{
					LHL first = (LHL)((LBF)condition).H();
					LHL second = (LHL)((LBF)condition).I();
					bool g, h, j, k;
					g = KO.RE(left.T(), first.r()) && KO.RE(right.T(), second.r());
					h = KO.RE(left.T(), second.r()) && KO.RE(right.T(), first.r());
					j = KO.RE(left.u(), first.aF().u()) && KO.RE(right.u(), second.aF().u());
					k = KO.RE(left.u(), second.aF().u()) && KO.RE(right.u(), first.aF().u());

					bool noMatch = !g && !h && !j && !k;
					if(!noMatch)
					{
						result = true;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Follows KG() joins through V().B() and returns the last table of the chain, or the table
		/// itself when it has no join.
		/// </summary>
		private static LGB ResolveJoined(LGB table)
		{
			LGB result = table;

			bool check = table.KG();
			if(check)
			{
				LHr join = table.V();
				LGB joined = join.B();

				result = ResolveJoined(joined);
			}

			return result;
		}


		#endregion

		/// <summary>
		/// True when every join reached through B().V() has a condition accepted by LNN.A. A null
		/// join ends the chain with true, and the first rejected condition returns false.
		/// </summary>
		protected internal static bool V(LHr join)
		{
			bool result = true;
			bool check = join == null;
			if(!check)
			{
				result = LNN.A(join.P());
				check=!result;
				if(!check)
				{
					result = V(join.B().V());
				}

			}

			return result;
		}

		/// <summary>
		/// Unwraps KK() tables through A() until it reaches one without KK().
		/// </summary>
		private static LGB ResolveNested(LGB table)
		{
			LGB result = table;

			bool check = table.KK();
			if(check)
			{
				LGB inner = table.A();
				result = ResolveNested(inner);
			}

			return result;
		}
	}

	internal sealed class LEB : LEi
	{
		#region ILnm Members

		/// <summary>
		/// Two expressions match when their aF() tables pass the LEH test and one's N() equals the
		/// other's K(), in either direction.
		/// </summary>
		public bool GU(LBt a, LBt b)
		{
			bool sameTable = (tableComparer.GX(a.aF(), b.aF()));
			if(!sameTable)
			{
				return false;
			}

			bool e, f;
			e = KO.RE(a.N(), b.K());
			f = KO.RE(b.N(), a.K());
			bool result = e || f;

			return result;
		}

		private LEH tableComparer = new LEH();
		#endregion
	}

	internal sealed class LEH : LEO
	{
		#region ILnm Members

		/// <summary>
		/// A missing table on either side counts as a match. Otherwise one table's r() must equal
		/// the other's u(), in either direction.
		/// </summary>
		public bool GX(LGB a, LGB b)
		{
			bool bothSet = a != null && b != null;
			if(!bothSet)
			{
				return true;
			}

			bool d, e;
			d = KO.RE(a.r(), b.u());
			e = KO.RE(b.r(), a.u());
			bool result = d || e;

			return result;
		}
		#endregion
	}

	/// <summary>
	/// Convert nullif functions.
	/// </summary>
	internal sealed class LEG : LNM
	{
		#region ILnm Members

		public LBL Xb(LBt expression)
		{
			// Only the name is checked here before the cast to LBz and the reads of arguments 0
			// and 1, so callers rely on XG having confirmed exactly two arguments.
			bool matches = KO.RE("NULLIF", expression.N());
			if(!matches)
			{
				return expression;
			}

			LBz function = (LBz)expression;
			// After the leading null, conditions and results alternate, with one trailing value.
			// Both arguments IsNull gives the LUS from LUD.s(); either one IsNull gives the first
			// argument; unequal arguments give the first argument; otherwise the trailing LUS is
			// used.
			LOj<LBL> arguments = new LOj<LBL>();
			arguments.Add(null);
			arguments.Add(new LBK(new LBF(function.Q().L(0), Lii.IsNull, new LUS(LUD.s())), LHA.And, new LBF(function.Q().L(1), Lii.IsNull, new LUS(LUD.s()))));
			arguments.Add(new LUS(LUD.s()));
			arguments.Add(new LBK(new LBF(function.Q().L(0), Lii.IsNull, new LUS(LUD.s())), LHA.Or, new LBF(function.Q().L(1), Lii.IsNull, new LUS(LUD.s()))));
			arguments.Add(function.Q().L(0));
			arguments.Add(new LBF(function.Q().L(0), Lii.NotEqual, function.Q().L(1) ));
			arguments.Add(function.Q().L(0));
			arguments.Add(new LUS(LUD.s()));

			// When aG() holds, the function's K() is carried into the new CASE.
			if(expression.aG())
			{
				return new LBz("CASE", function.K(), arguments);
			}

			return new LBz("CASE", arguments);
		}

		public bool XG(LBt expression)
		{
			bool result;
			if(expression is LBz)
			{
				LBz function = (LBz)expression;
				result = KO.RE("NULLIF", function.N()) && 2 == function.Q().x();
			}
			else
			{
				result = false;
			}

			return result;
		}

		#endregion
	}

	/// <summary>
	/// Convert iif functions.
	/// </summary>
	internal sealed class LEU : LNM
	{
		#region ILnm Members

		public LBL Xb(LBt expression)
		{
			bool matches = KO.RE("IIF", expression.N());
			if(!matches)
			{
				return expression;
			}

			LBz function = (LBz)expression;
			// For IIF(c, t, e) the list becomes null, c, t, e, keeping the argument order.
			LOj<LBL> arguments = new LOj<LBL>();
			arguments.Add(null);
			arguments.Add(function.Q().L(0));
			arguments.Add(function.Q().L(1));
			arguments.Add(function.Q().L(2));

			if(expression.aG())
			{
				return new LBz("CASE", function.K(), arguments);
			}

			return new LBz("CASE", arguments);
		}

		public bool XG(LBt expression)
		{
			bool result;
			if(expression is LBz)
			{
				LBz function = (LBz)expression;
				result = KO.RE("IIF", function.N()) && 3 == function.Q().x();
			}
			else
			{
				result = false;
			}

			return result;
		}

		#endregion
	}

	/// <summary>
	/// Convert coalesce functions.
	/// </summary>
	internal sealed class LEQ : LNM
	{
		#region ILnm Members

		public LBL Xb(LBt expression)
		{
			bool matches = KO.RE("COALESCE", expression.N());
			if(!matches)
			{
				return expression;
			}

			LOj<LBL> arguments = new LOj<LBL>();
			arguments.Add(null);
			LBz function = (LBz)expression;

			// Each argument but the last becomes an IsNotNull test followed by that argument, and
			// the last argument is appended bare. For example, COALESCE(a, b, c) gives null, a IS
			// NOT NULL, a, b IS NOT NULL, b, c.
			for(int index = 0; index< function.Q().x()-1; index++)  
			{
				LBL argument = function.Q().L(index);
				LBF condition = new LBF(argument, Lii.IsNotNull, new LUS(LUD.s()));
				arguments.Add(condition);
				arguments.Add(argument);
			}
			
			arguments.Add(function.Q().L(function.Q().x()-1));

			if(expression.aG())
			{
				return new LBz("CASE", function.K(), arguments);
			}

			return new LBz("CASE", arguments);
		}

		public bool XG(LBt expression)
		{
			bool result;
			if(expression is LBz)
			{
				LBz function = (LBz)expression;
				result = KO.RE("COALESCE", function.N()) && function.Q().x() > 1;
			}
			else
			{
				result = false;
			}

			return result;
		}

		#endregion
	}

	/// <summary>
	/// Convert @@variables into system variable functions.
	/// </summary>
	internal sealed class LEj : LNM
	{
		#region ILnm Members

		/// <summary>
		/// Relies on XG: the referenced value is cast to LUS without a check. Its text, @@ prefix
		/// included, becomes the only argument of a SYSTEM_VARIABLE function, wrapped in a new LUS
		/// tagged LUV.VI.
		/// </summary>
		public LBL Xb(LBt expression)
		{
			LUS literal = (LUS)expression.ab();
			LOj<LBL> arguments = new LOj<LBL>();
			arguments.Add(new LUS(LUV.VI, literal.D()));

			if(expression.aG())
			{
				return new LBz("SYSTEM_VARIABLE", expression.K(), arguments);
			}

			return new LBz("SYSTEM_VARIABLE", arguments);
		}

		public bool XG(LBt expression)
		{
			bool result;

			if(!(expression is LBM))
			{
				result = false;
			}
			else
			{
				LBM reference = (LBM)expression;

				// LQp.L must accept the referenced value before it is treated as an LUS whose text
				// is tested for the @@ prefix. Null text does not match.
				if(!LQp.L(reference.ab()))
				{
					result = false;
				}
				else
				{
					LUS literal = (LUS)reference.ab();
					string text = literal.D();

					if(text != null && text.StartsWith("@@"))
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}

			return result;
		}

		#endregion
	}

	/// <summary>
	/// Convert if functions into case-when.
	/// </summary>
	internal sealed class LEE : LNM
	{
		#region ILnm Members

		/// <summary>
		/// Copies every argument in order after a leading null, and always passes K() to the new
		/// CASE without checking aG().
		/// </summary>
		public LBL Xb(LBt expression)
		{
			LBz function = (LBz)expression;
			LOj<LBL> arguments = new LOj<LBL>();
			arguments.Add(null);

			LOz<LBL> enumerator = function.Q().P();
			try
			{
				while(enumerator.MoveNext())
				{
					LBL argument = enumerator.get_Current();
					arguments.Add(argument);
				}
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}

			LBz result = new LBz("CASE", function.K(), arguments);

			return result;
		}

		public bool XG(LBt expression)
		{
			// Matches any LBz named IF, whatever its argument count.
			return ((expression is LBz) && KO.RE("IF", expression.N()));
		}

		#endregion
	}

	/// <summary>
	/// Unparser will delegate all value expression to this object.  This is to help unparser
	/// rewrite queries in DSQL since we cannot rewrite queries through object visit. 
	/// </summary>
	internal sealed class LEz
	{
		/// <summary>
		/// Setters store their value and return this, so calls can be chained before B(). The
		/// values stay set across B() calls. This overload also turns aliasFlag on.
		/// </summary>
		public LEz I(string name)
		{
			alias = name;
			aliasFlag = true;
			return this;
		}

		public LEz I(string name, bool flag)
		{
			alias = name;
			aliasFlag = flag;
			return this;
		}

		public LEz o(LBL value)
		{
			expression = value;
			return this;
		}

		public LEz B(LGB value)
		{
			table = value;
			return this;
		}

		/// <summary>
		/// Rebuilds the stored expression from the stored alias and table. An LBz gets the alias
		/// when one is set, is returned as is when aG() is false, and is otherwise rebuilt with its
		/// own K(). LUp and LHL take the stored table in place of aF() when a table is set. Any
		/// other type is returned unchanged.
		/// </summary>
		public LBL B()
		{
			if(expression is LBz)
			{
				if(alias != null)
				{
					return new LBz(((LBz)expression).N(), alias, ((LBz)expression).Q(), aliasFlag, ((LBz)expression).K());
				}

				if(!((LBz)expression).aG())
				{
					return expression;
				}

				return new LBz(((LBz)expression).N(), ((LBz)expression).Q(), ((LBz)expression).K() );
			}

			if(expression is LUp)
			{
				return new LUp(table != null? table: ((LUp)expression).aF());
			}

			if(expression is LHL)
			{
				if(alias != null)
				{
					return new LHL(table != null? table: ((LHL)expression).aF(), ((LHL)expression).N(), alias, null, aliasFlag);
				}

				return new LHL(table != null? table: ((LHL)expression).aF(), ((LHL)expression).N());
			}

			if(expression is LBM)
			{
				// The LBM keeps its LUS value but always takes the stored alias, which may be
				// null.
				return new LBM(alias, (LUS)((LBM)expression).ab() );				
			}

			return expression;
		}
		private string alias = null;
		private bool aliasFlag = false;
		private LBL expression = null;
		private LGB table = null;
	}
}
