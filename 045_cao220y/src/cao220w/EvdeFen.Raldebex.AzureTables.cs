/*
 * Inspects and rewrites a SQL-like syntax tree. PCi is a set of stateless predicates over select
 * columns, function calls and chains of joined tables. The Pxg rewriters each pair a bS test with
 * a bI rewrite: NULLIF, IIF, COALESCE and IF become CASE function nodes, and "@@" names become
 * SYSTEM_VARIABLE calls. Each bI checks at most the function name, so bS must pass first for its
 * argument counts to hold. PCx is a fluent builder that copies one expression with a new alias or
 * table. PCJ is a tree walker that requalifies table names from flag bits and default catalog and
 * schema values.
 */
namespace cao220w
{
	using System;

	internal sealed class PCi
	{
		/// <summary>
		/// True as soon as one item passes F, and the scan stops there; an empty list gives false.
		/// </summary>
		public static bool q(Peg<Pei> items)
		{
			bool found = false;
			Pei item;
			bool matches, result;
			// The enumerator is disposed in the finally block even when the loop breaks early.
			PeM<Pei> enumerator = items.K();
			try
			{
				while (enumerator.MoveNext())
				{
					item = enumerator.get_Current();
					matches = F(item);
					if (matches)
					{
						found = true;
						break;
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
			result = found != false;
			return result;
		}
		/// <summary>
		/// Searches depth-first. Any node that is not a PVP gives false. A PVP whose name passes
		/// POg.i gives true without its arguments being read; otherwise each argument is searched
		/// in turn. Example: f(g(x)), where only g passes POg.i, fails at f, then the recursion
		/// into g returns true.
		/// </summary>
		public static bool F(PeD expression)
		{
			bool found = false;
			PVP function;
			Peg<PeD> arguments;
			bool matches;
			PeD argument;
			if (expression is PVP)
			{
				function = (PVP)(PeD)expression;
				arguments = function.n();
				if (POg.i(function.r()))
				{
					found = true;
				}
				else
				{
					PeM<PeD> enumerator = arguments.K();
					try
					{
						while (enumerator.MoveNext())
						{
							argument = enumerator.get_Current();
							matches = F(argument);
							if (matches)
							{
								found = true;
								break;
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
			matches = found != false;
			return matches;
		}
		/// <summary>
		/// True only for a PAe whose r() list holds two or more entries; any other statement kind
		/// gives false.
		/// </summary>
		protected internal static bool r(PAf statement)
		{
			bool found = false;
			PAe select;
			bool result;
			if (statement is PAe)
			{
				select = (PAe)(PAf)statement;
				if (select.r().V() > 1)
				{
					found = true;
				}
			}
			result = found ? true : false;
			return result;
		}
		/// <summary>
		/// Any entry in JI() gives false before the columns are read. Otherwise each column may set
		/// one of two flags. The result is false if any column set the blocking flag, else whether
		/// at least one column set the allowing flag. An empty column list therefore gives false.
		/// </summary>
		protected internal static bool j(PAf statement)
		{
			bool hasSupported, hasUnsupported;
			Peg<Pei> columns;
			Pei column;
			PVP function;
			string functionName;
			Peg<PeD> arguments;
			bool result;
			if (statement.JI().V() > 0)
			{
				result = false;
			}
			else
			{
				hasSupported = false;
				hasUnsupported = false;
				columns = statement.pZ();
				PeM<Pei> enumerator = columns.K();
				try
				{
					while (enumerator.MoveNext())
					{
						column = enumerator.get_Current();
						if (column is PVP)
						{
							function = (PVP)(Pei)column;
							functionName = function.r();
							// SUM, COUNT and COUNT_BIG end the scan at once. The name passes
							// through YTT.pF before each comparison.
							if (YTT.aR("SUM", YTT.pF(functionName)) || (YTT.aR("COUNT", YTT.pF(functionName)) || YTT.aR("COUNT_BIG", YTT.pF(functionName))))
							{
								hasUnsupported = true;
								break;
							}
							// A function passing POg.i allows a true result only when its first
							// argument is a POi. Functions matching neither test set no flag, so
							// they neither allow nor block.
							if (POg.i(functionName))
							{
								arguments = function.n();
								if (arguments.j(0) is POi)
								{
									hasSupported = true;
								}
								else
								{
									hasUnsupported = true;
								}
							}
						}
						else if (column is Pen)
						{
							// A Pen column allows a true result when pM() is null or B() equals
							// "NO_TABLE_QUERY_TABLE"; otherwise it sets no flag.
							if (!(statement.pM() != null && !YTT.aR("NO_TABLE_QUERY_TABLE", statement.B())))
							{
								hasSupported = true;
							}
						}
						else
						{
							// Any column that is neither a PVP nor a Pen blocks a true result.
							hasUnsupported = true;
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
				result = hasUnsupported ? false :
					hasSupported;
			}
			return result;
		}
		/// <summary>
		/// Follows join targets until a table with vG() is reached. A table with neither vG() nor
		/// vW() ends the walk with false. Example: A joins B, B joins C, and C has vG(): the result
		/// is true.
		/// </summary>
		protected internal static bool n(PAx table)
		{
			bool found = false;
			PVR join;
			bool result;
			if (table.vG())
			{
				found = true;
			}
			else if (table.vW())
			{
				join = (PVR)table.q();
				found = n((PAx)join.i());
			}
			result = found ? true : false;
			return result;
		}
		/// <summary>
		/// If vG() holds, the W() table is checked first, and a failure there stops everything. For
		/// a table with a join, the left side is the last table reached from W() through t, and the
		/// right side is the join target after B follows its W() links.
		/// </summary>
		protected internal static bool i(PAx table)
		{
			bool valid = false;
			PVR join;
			PAx left, right;
			bool conditionMatches, joinTypeMatches, result;
			if (table.vG())
			{
				valid = i((PAx)table.W());
			}
			else
			{
				valid = true;
			}
			if (valid)
			{
				if (table.vW())
				{
					join = (PVR)table.q();
					left = table;
					if (table.vG())
					{
						left =
							(PAx)t((PAx)table.W());
					}
					right = B((PAx)join.i());
					// q runs before the null test. A null condition fails the PeV type test inside
					// q, so a join with no condition is accepted through the second operand.
					conditionMatches = q((Peh)join.P(), (PAx)left, (PAx)right) || null == join.P();
					// When the right table joins onward too, both joins must have the same n()
					// value; otherwise this test passes.
					joinTypeMatches = right.vW() ? join.n() == ((PVR)right.q()).n() : true;
					if (conditionMatches && joinTypeMatches)
					{
						valid = true;
					}
					else
					{
						valid = false;
					}
					if (valid)
					{
						// Recursion on the right table checks every later link. A table without a
						// join ends the chain with true.
						valid = i((PAx)right);
					}
				}
				else
				{
					valid = true;
				}
			}
			result = valid ? true : false;
			return result;
		}
		/// <summary>
		/// Accepts only a PeV that passes PnO.B, and then casts both operands to PVl. A match means
		/// each operand belongs to left or right, in either order. A side can match by its alias
		/// m() against the operand's d(), or by its P() against the P() of the operand's Jf()
		/// table. Example: left alias a, right alias b, and an operand order b then a: the reversed
		/// alias test gives true.
		/// </summary>
		protected internal static bool q(Peh condition, PAx left, PAx right)
		{
			bool matches = false;
			PVl first, second;
			bool aliasOrder, aliasReversed, nameOrder, nameReversed, result;
			if (condition is PeV)
			{
				if (PnO.B((Peh)condition))
				{
					first = (PVl)((PeV)condition).K();
					second = (PVl)((PeV)condition).L();
					aliasOrder = YTT.aR(left.m(), first.d()) && YTT.aR(right.m(), second.d());
					aliasReversed = YTT.aR(left.m(), second.d()) && YTT.aR(right.m(), first.d());
					nameOrder = YTT.aR(left.P(), first.Jf().P()) && YTT.aR(right.P(), second.Jf().P());
					nameReversed = YTT.aR(left.P(), second.Jf().P()) && YTT.aR(right.P(), first.Jf().P());
					if ((aliasOrder || (aliasReversed || (nameOrder || nameReversed))
					))
					{
						matches = true;
					}
				}
			}
			result = matches ? true : false;
			return result;
		}
		/// <summary>
		/// A null join ends the chain with true. Each join's P() condition must pass PnO.B, and the
		/// next join is read from q() of the join target. The first failing link makes the whole
		/// result false.
		/// </summary>
		protected internal static bool A(PVR join)
		{
			bool valid = true;
			bool result;
			if (join != null)
			{
				valid = PnO.B((Peh)join.P());
				if (valid)
				{
					valid = A((PVR)((PAx)join.i()).q());
				}
			}
			result = valid ? true : false;
			return result;
		}
		/// <summary>
		/// Follows vW() links through each join target and returns the last table without a join. A
		/// table without a join returns itself.
		/// </summary>
		private static PAx t(PAx table)
		{
			PAx current = table;
			PVR join;
			PAx next, result;
			if (table.vW())
			{
				join = (PVR)table.q();
				next = (PAx)join.i();
				current = t(next);
			}
			result = (PAx)current;
			return result;
		}
		/// <summary>
		/// Follows W() while vG() holds and returns the first table for which it does not.
		/// </summary>
		private static PAx B(PAx table)
		{
			PAx current = table;
			PAx next, result;
			if (table.vG())
			{
				next = (PAx)table.W();
				current = B(next);
			}
			result = (PAx)current;
			return result;
		}
	}
	/// <summary>
	/// Defaults mean no rewrite (null) and not applicable, so subclasses override only the members
	/// they use.
	/// </summary>
	internal abstract class PCR : Pxg
	{
		public virtual PeD bI(Pei expression)
		{
			PeD result = null;
			return result;
		}
		public virtual bool bS(Pei expression)
		{
			bool result = false;
			return result;
		}
		public virtual PeD K(Pei expression, PCf context)
		{
			PeD result = null;
			return result;
		}
		public virtual bool G(Pei expression, PCf context)
		{
			bool result = false;
			return result;
		}
	}
	/// <summary>
	/// Carries a PhJ value to the context overloads of PCR.
	/// </summary>
	internal sealed class PCf
	{
		public PhJ t;
	}
	internal sealed class PCh : PCT
	{
		/// <summary>
		/// First the tables must match through PCW. Then the result is true when either
		/// expression's r() equals the other's t(), so a name on one side may meet the alias on the
		/// other.
		/// </summary>
		public bool vf(Pei first, Pei second)
		{
			bool firstMatches, secondMatches, result;
			bool tablesMatch = tableComparer.vY((PAx)first.Jf(), (PAx)second.Jf());
			if (!tablesMatch)
			{
				result = false;
			}
			else
			{
				firstMatches = YTT.aR(first.r(), second.t());
				secondMatches = YTT.aR(second.r(), first.t());
				result = firstMatches ? true : secondMatches;
			}
			return result;
		}
		private PCW tableComparer = new PCW();
	}
	internal sealed class PCW : PCs
	{
		/// <summary>
		/// A missing table on either side counts as a match. Otherwise K() of one table must equal
		/// P() of the other, in either direction.
		/// </summary>
		public bool vY(PAx first, PAx second)
		{
			bool firstMatches, secondMatches, result;
			bool bothPresent = first != null && second != null;
			if (!bothPresent)
			{
				result = true;
			}
			else
			{
				firstMatches = YTT.aR(first.K(), second.P());
				secondMatches = YTT.aR(second.K(), first.P());
				result = firstMatches ? true : secondMatches;
			}
			return result;
		}
	}
	internal sealed class PCe : Pxg
	{
		/// <summary>
		/// Non-NULLIF input is returned unchanged. The CASE list is a leading null, then a PeV
		/// comparing argument 0 with argument 1 by PhC.kZ, then argument 0, then a POi built from
		/// POD.c().
		/// </summary>
		public PeD bI(Pei expression)
		{
			PVP function;
			Peg<PeD> caseArguments;
			PeV condition;
			PeD result;
			bool isMatch = YTT.aR("NULLIF", expression.r());
			if (!isMatch)
			{
				result = expression;
			}
			else
			{
				function = (PVP)(Pei)expression;
				caseArguments = new Peg<PeD>();
				caseArguments.Add(null);
				condition = new PeV(function.n().j(0), PhC.kZ, function.n().j(1));
				caseArguments.Add(condition);
				caseArguments.Add(function.n().j(0));
				caseArguments.Add(new POi(POD.c()));
				// When Ju() is true, the CASE keeps the original t() value; otherwise it is built
				// without it. The IIF, COALESCE and system-variable rewriters follow the same
				// rule.
				isMatch =
					!expression.Ju();
				if (!isMatch)
				{
					result = new PVP("CASE", function.t(), caseArguments);
				}
				else
				{
					result = new PVP("CASE", caseArguments);
				}
			}
			return result;
		}
		public bool bS(Pei expression)
		{
			PVP function;
			bool result;
			bool isFunction = expression is PVP;
			if (!isFunction)
			{
				result = false;
			}
			else
			{
				function = (PVP)(Pei)expression;
				// Exactly two arguments are required, matching the j(0) and j(1) reads in bI.
				result = YTT.aR("NULLIF", function.r()) && 2 == function.n().V();
			}
			return result;
		}
	}
	internal sealed class PCV : Pxg
	{
		/// <summary>
		/// Copies the three IIF arguments in order after a leading null, giving the layout [null,
		/// condition, then, else].
		/// </summary>
		public PeD bI(Pei expression)
		{
			PVP function;
			Peg<PeD> caseArguments;
			PeD result;
			bool isMatch = YTT.aR("IIF", expression.r());
			if (!isMatch)
			{
				result = expression;
			}
			else
			{
				function = (PVP)(Pei)expression;
				caseArguments = new Peg<PeD>();
				caseArguments.Add(null);
				caseArguments.Add(function.n().j(0));
				caseArguments.Add(function.n().j(1));
				caseArguments.Add(function.n().j(2));
				isMatch =
					!expression.Ju();
				if (!isMatch)
				{
					result = new PVP("CASE", function.t(), caseArguments);
				}
				else
				{
					result = new PVP("CASE", caseArguments);
				}
			}
			return result;
		}
		public bool bS(Pei expression)
		{
			PVP function;
			bool result;
			bool isFunction = expression is PVP;
			if (!isFunction)
			{
				result = false;
			}
			else
			{
				function = (PVP)(Pei)expression;
				result = YTT.aR("IIF", function.r()) && 3 == function.n().V();
			}
			return result;
		}
	}
	internal sealed class PCA : Pxg
	{
		/// <summary>
		/// Example: COALESCE(x, y, z) becomes [null, x kw lit, x, y kw lit, y, z]. Each argument
		/// but the last is paired with a PhC.kw test against a POD.c() literal. The last argument
		/// is appended bare as the final fallback.
		/// </summary>
		public PeD bI(Pei expression)
		{
			Peg<PeD> caseArguments;
			PVP function;
			int index;
			PeD argument;
			PeV condition;
			PeD result;
			bool isMatch = YTT.aR("COALESCE", expression.r());
			if (!isMatch)
			{
				result = expression;
			}
			else
			{
				caseArguments = new Peg<PeD>();
				caseArguments.Add(null);
				function = (PVP)(Pei)expression;
				index = 0;
				while (index < function.n().V() - 1)
				{
					argument = function.n().j(index);
					condition = new PeV(argument, PhC.kw, (PeD)new POi(POD.c()));
					caseArguments.Add(condition);
					caseArguments.Add(argument);
					index++;
				}
				caseArguments.Add(function.n().j(function.n().V() - 1));
				isMatch =
					!function.Ju();
				if (!isMatch)
				{
					result = new PVP("CASE", function.t(), caseArguments);
				}
				else
				{
					result = new PVP("CASE", caseArguments);
				}
			}
			return result;
		}
		public bool bS(Pei expression)
		{
			PVP function;
			bool result;
			bool isFunction = expression is PVP;
			if (!isFunction)
			{
				result = false;
			}
			else
			{
				function = (PVP)(Pei)expression;
				// More than one argument is required. With zero arguments, bI would read index -1
				// through j.
				result = YTT.aR("COALESCE", function.r()) && function.n().V() > 1;
			}
			return result;
		}
	}
	internal sealed class PCO : Pxg
	{
		/// <summary>
		/// Wraps the text of the POi held in JR() as a POT.c literal, the single argument of a
		/// SYSTEM_VARIABLE call.
		/// </summary>
		public PeD bI(Pei expression)
		{
			POi variable = (POi)expression.JR();
			Peg<PeD> arguments =
				new Peg<PeD>();
			arguments.Add(new POi(POT.c, variable.s()));
			PeD result;
			bool hasAlias = !expression.Ju();
			if (!hasAlias)
			{
				result = new PVP("SYSTEM_VARIABLE", expression.t(), arguments);
			}
			else
			{
				result = new PVP("SYSTEM_VARIABLE", arguments);
			}
			return result;
		}
		/// <summary>
		/// Matches only a Pen whose JR() passes Pxl.r and whose literal text starts with "@@". Null
		/// text is rejected.
		/// </summary>
		public bool bS(Pei expression)
		{
			Pen column;
			POi literal;
			string text;
			bool result;
			bool isMatch = expression is Pen;
			if (!isMatch)
			{
				result = false;
			}
			else
			{
				column = (Pen)expression;
				isMatch = Pxl.r((PeD)column.JR());
				if (!isMatch)
				{
					result = false;
				}
				else
				{
					literal = (POi)column.JR();
					text = literal.s();
					if (!(text == null || !text.StartsWith("@@")))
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
	}
	internal sealed class PCn : Pxg
	{
		/// <summary>
		/// Copies every IF argument after a leading null. Unlike the other rewriters, it always
		/// passes t() to the CASE node.
		/// </summary>
		public PeD bI(Pei expression)
		{
			PVP function = (PVP)expression;
			Peg<PeD> caseArguments =
				new Peg<PeD>();
			caseArguments.Add(null);
			PeD argument;
			PVP caseFunction;
			PeD result;
			PeM<PeD> enumerator = function.n().K();
			try
			{
				while (enumerator.MoveNext())
				{
					argument = enumerator.get_Current();
					caseArguments.Add(argument);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			caseFunction = new PVP("CASE", function.t(), caseArguments);
			result = (PeD)caseFunction;
			return result;
		}
		public bool bS(Pei expression)
		{
			// Only the node type and name are checked; the argument count is not.
			bool result = expression is PVP && YTT.aR("IF"
, expression.r());
			return result;
		}
	}
	/// <summary>
	/// Every setter returns this so calls can be chained, and O() then produces the copied
	/// expression.
	/// </summary>
	internal sealed class PCx
	{
		/// <summary>
		/// The one-argument form always sets aliasFlag to true.
		/// </summary>
		public PCx O(string newAlias)
		{
			alias = newAlias;
			aliasFlag = true;
			PCx result = this;
			return result;
		}
		public PCx O(string newAlias, bool flag)
		{
			alias = newAlias;
			aliasFlag = flag;
			PCx result = this;
			return result;
		}
		public PCx d(PeD newExpression)
		{
			expression = newExpression;
			PCx result = this;
			return result;
		}
		public PCx s(PAx newTable)
		{
			table = newTable;
			PCx result = this;
			return result;
		}
		/// <summary>
		/// A PVP with an alias is rebuilt with that alias and flag. A PVP without one is rebuilt
		/// without its alias when Ju() is true; otherwise the same instance is returned.
		/// </summary>
		public PeD O()
		{
			PeD result;
			if (expression is PVP)
			{
				if (alias != null)
				{
					result =
						(PeD)new PVP(((PVP)expression).r(), alias, (Peg<PeD>)((PVP)expression).n(), aliasFlag, ((PVP)expression).F());
				}
				else
				{
					if (((PVP)expression).Ju())
					{
						result = (PeD)new PVP(((PVP)expression).r(), (Peg<PeD>)((PVP)expression).n(), ((PVP)expression).F());
					}
					else
					{
						result = expression;
					}
				}
				return result;
			}
			else if (expression is POs)
			{
				// The table override applies only to POs and PVl nodes; the other kinds ignore it.
				result = (PeD)new POs
					(table != null ? table : ((POs)expression).Jf());
				return result;
			}
			else if (expression is PVl)
			{
				if (alias != null)
				{
					result = (PeD)new PVl(table != null ? table :
						((PVl)expression).Jf(), ((PVl)expression).r(), alias, (PeD)null, aliasFlag);
				}
				else
				{
					result = (PeD)new PVl(table != null ? table :
						((PVl)expression).Jf(), ((PVl)expression).r());
				}
				return result;
			}
			else if (expression is Pen)
			{
				// A Pen is rebuilt with the current alias even when that alias is null.
				result = (PeD)new Pen(alias, (POi)((Pen)expression).JR());
				return result;
			}
			else
			{
				result = (PeD)expression;
				return result;
			}
		}
		private string alias = null;
		private bool aliasFlag = false;
		private PeD expression = null;
		private PAx table = null;
	}
	internal sealed class PCJ : YRP
	{
		/// <summary>
		/// Zero or less turns name truncation off.
		/// </summary>
		private int maxNameLength = -1;
		/// <summary>
		/// Bit 4 keeps the catalog and bit 2 keeps the schema; the default 7 sets both.
		/// </summary>
		private int qualifyFlags = 7;
		private string defaultCatalog = null;
		private string defaultSchema = null;
		public void n(int flags)
		{
			qualifyFlags = flags;
		}
		public void F(string catalog)
		{
			defaultCatalog =
				catalog;
		}
		public void i(string schema)
		{
			defaultSchema = schema;
		}
		protected override PAx lf(PAx table)
		{
			string newCatalog, catalog, newSchema, schema, name, newName;
			bool changed;
			PAx result;
			// Requalification runs only when dhn equals PhJ.d; otherwise the table goes straight
			// to base.lf.
			if (dhn == PhJ.d)
			{
				newCatalog = null;
				catalog = table.r();
				// A cleared bit sets the part to null. Example: flags 2 on cat.sch.t gives a null
				// catalog and keeps sch, so a new table is built.
				if ((qualifyFlags & 4) > 0)
				{
					newCatalog = catalog;
					if (newCatalog == null)
					{
						newCatalog = defaultCatalog;
					}
				}
				newSchema = null;
				schema = table.G();
				if ((qualifyFlags & 2) > 0)
				{
					newSchema =
						schema;
					if (newSchema == null)
					{
						newSchema = defaultSchema;
					}
				}
				name = table.K(); newName = name;
				// A name longer than maxNameLength passes through gZJ.j with 0 and that limit.
				if (maxNameLength > 0)
				{
					if (newName != null && newName.Length > maxNameLength)
					{
						newName = gZJ.j(newName, 0, maxNameLength);
					}
				}
				changed = false;
				// A new PAx is built only when the catalog, schema or name differs, so unchanged
				// tables keep their instance.
				if (!YTT.aR(catalog, newCatalog) || (!YTT.aR(schema, newSchema) || !YTT.aR(name, newName)))
				{
					changed = true;
				}
				if (changed)
				{
					// When vy() is false, the fourth argument is the name before truncation, so
					// the new table still carries it.
					table = new PAx(newCatalog, newSchema, newName, table.vy() ? table.P() : name, (PVR)table.q(), (PAx)table.W(), table.x(), table.y(), table.A(), table.O());
				}
			}
			// base.lf runs on every table, whether it was replaced or not.
			result = (PAx)base.lf((PAx)table);
			return result;
		}
		/// <summary>
		/// For a PAO, the inner statement is reached through the PAn in JR(). When lY accepts a PAD
		/// built on that statement, the expression is rebuilt as a new PAO with the same t() around
		/// a new PAn; then base.lf runs.
		/// </summary>
		protected override Pei lf(Pei expression)
		{
			PAf statement;
			Pei result;
			if (expression is PAO)
			{
				statement = (PAf)((PAn)expression.JR()).s().pT();
				if (lY(new PAD((PWx)statement)))
				{
					expression = (Pei)new PAO(expression.t(), (PAn)new PAn(statement));
				}
			}
			result = (Pei)base.lf(expression);
			return result;
		}
		/// <summary>
		/// Sets the same values as the field initializers.
		/// </summary>
		public PCJ()
		{
			maxNameLength = -1;
			qualifyFlags = 7;
			defaultCatalog = null;
			defaultSchema = null;
		}
	}
}
