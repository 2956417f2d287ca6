/*
 * Rewrites a SELECT whose FROM source carries CROSS APPLY calls to table-valued functions into a
 * chain of generated derived tables, one per apply, each a subquery that selects a single function
 * call. Xj clones the statement's select and hands its source to RewriteCrossApply.
 * RewriteCrossApply first recurses down the join chain, then normalizes the apply chain and
 * converts each apply. Two parallel stacks, names and columnNames, are pushed on entry to each
 * level and popped on exit, and ResolveArguments qualifies column references against them. A null
 * result at any level means nothing was rewritten.
 */
using System;
using System.Collections.Generic;

namespace ljo230d
{
	internal sealed class uHN : uDC
	{
		/// <summary>
		/// Prefix for generated derived-table aliases; a running counter is appended to it, and i()
		/// recognises generated columns by it.
		/// </summary>
		private const string ApplyAliasPrefix = "_ca1234567890";

		/// <summary>
		/// True only when the column's U() starts with the generated prefix; a null column or a
		/// null U() gives false.
		/// </summary>
		public static bool i(Col column)
		{
			return column != null && column.U() != null && column.U().StartsWith(ApplyAliasPrefix);
		}

		/// <summary>
		/// Walks the apply chain forward, resolving each call's arguments against the names pushed
		/// so far, then walks it backward and rebuilds the CtP links. Once one apply is rebuilt,
		/// every earlier one must be rebuilt too, because each CtP refers to the next one and that
		/// tail has changed. When nothing was rebuilt, the input column is returned as is.
		/// </summary>
		private static Col NormalizeApplyChain(Col column, IIB<string> names, IIB<string[]> columnNames)
		{
			IIB<CtP> stack = new IIB<CtP>();
			for (CtP apply = column.ek(); apply != null; apply = apply.K())
			{
				stack.P(apply);
				ResolveArguments(apply.g(), names, columnNames);
				// The apply's alias is pushed, or the function name when uHY.J rejects the alias,
				// so later applies in the chain see it as a candidate source.
				names.P(uHY.J(apply.w()) ? apply.g().L() : apply.w());
				string[] aliases = new string[apply.Y().B()];
				for (int index = 0; index < apply.Y().B(); index++)
				{
					CQo definition = apply.Y().Q(index);
					aliases[index] = definition.K;
				}
				columnNames.P(aliases);
			}
			bool changed = false;
			CtP rebuilt = null;
			while (stack.K() > 0)
			{
				CtP apply = stack.P();
				CQa<CQo> definitions = apply.Y();
				// An apply is rebuilt when one later in the chain already was, when uHY.J rejects
				// its alias, or when it lists no columns; otherwise the existing CtP becomes the
				// new tail.
				if (changed || uHY.J(apply.w()) || definitions.B() == 0)
				{
					string alias = apply.w();
					// STRING_SPLIT without a column list gets one definition (value, varchar,
					// 2000), so the later conversion has an output column to name.
					if (definitions.B() == 0 && uHY.Q(apply.g().L(), "STRING_SPLIT"))
					{
						CQo definition = new CQo();
						definition.K = "value";
						definition.h = "varchar";
						definition.x = "2000";
						definitions.Add(definition);
					}
					rebuilt = new CtP(apply.g(), alias, definitions, rebuilt);
					changed = true;
				}
				else
				{
					rebuilt = apply;
				}
				// These pops mirror the pushes of the first loop, one name and one column list per
				// apply, leaving both stacks as they were on entry.
				names.P();
				columnNames.P();
			}
			// The new Col keeps every property of the original except the apply chain, which is
			// replaced by the rebuilt one.
			return changed ? new Col(column.e(), column.g(), column.U(), column.J(), column.o(), column.N(), column.B(), column.i(), rebuilt, (CxK)null) : column;
		}

		/// <summary>
		/// Nested calls are resolved inside their own argument lists; an argument here is replaced
		/// only when ResolveArgument returns a different object.
		/// </summary>
		private static void ResolveArguments(CtE call, IIB<string> names, IIB<string[]> columnNames)
		{
			CQa<CQt> arguments = call.U();
			for (int index = 0; index < arguments.B(); index++)
			{
				CQt argument = arguments.Q(index);
				CQt resolved = ResolveArgument(argument, names, columnNames);
				// Reference comparison; a replacement goes back at the same index, so the argument
				// order is kept.
				if ((object)argument != (object)resolved)
				{
					arguments.RemoveAt(index);
					arguments.s(index, resolved);
				}
			}
		}

		private static CQt ResolveArgument(CQt argument, IIB<string> names, IIB<string[]> columnNames)
		{
			if (argument is CtE)
			{
				ResolveArguments((CtE)(object)argument, names, columnNames);
			}
			else if (argument is CoW)
			{
			}
			else if (argument is Ctt)
			{
				Ctt reference = (Ctt)(object)argument;
				// A reference with no owning table is qualified with the name at index 0 of the
				// names stack.
				if (reference.Xf() == null)
				{
					// With more than one name in scope, uov.V is called with the column name
					// before qualifying.
					if (names.K() > 1)
					{
						uov.V(reference.L(), (Col)null);
					}
					Col owner = new Col(names.K(0));
					reference = new Ctt(owner, reference.L(), reference.N(), reference.Xp(), reference.XR());
					argument = reference;
				}
			}
			return argument;
		}

		public uHN(uEt statement, Br context) : base(statement, context)
		{
		}

		/// <summary>
		/// Returns a replacement for column, or null if neither it nor anything down its join chain
		/// needed rewriting. The finally block pops the name and column list pushed here on every
		/// exit, exceptions included.
		/// </summary>
		private static Col RewriteCrossApply(Col column, EF scope, CQa<CoB> parameters, HashSet<string> aliases, IIB<string> names, IIB<string[]> columnNames)
		{
			names.P(column.eR() ? column.J() : column.U());
			columnNames.P(new string[] { "*" });
			try
			{
				Ctz join = column.o();
				if (join != null)
				{
					// Joined tables are rewritten depth first, while this level's name is still on
					// the stack.
					Col joined = RewriteCrossApply(join.e(), scope, parameters, aliases, names, columnNames);
					if (joined != null)
					{
						join = new Ctz(join.P(), joined, join.r(), join.d(), join.g());
						// A column with no apply of its own only needs the rebuilt join attached.
						if (!column.eX())
						{
							return new Col(column.e(), column.g(), column.U(), column.J(), join, column.N(), column.B(), column.i(), column.ek(), (CxK)null);
						}
					}
				}
				if (!column.eX())
				{
					return null;
				}
				column = NormalizeApplyChain((Col)column.WO(), names, columnNames);
				int counter = 1;
				// Applies are pushed so they are converted last-first, and each derived column
				// links to the join built so far, which keeps the original order. Example: for
				// applies A then B, B is popped first, gets the suffix 1 and links to the old
				// join; A gets the suffix 2 and links to B, giving column, A, B, then the old
				// join.
				IIB<CtP> stack = new IIB<CtP>();
				for (CtP apply = column.ek(); apply != null; apply = apply.K())
				{
					stack.P(apply);
				}
				int applyCount = stack.K();
				while (stack.K() > 0)
				{
					CtP apply = stack.P();
					CQa<CQt> arguments = new CQa<CQt>();
					CtE function = (CtE)apply.g().WO();
					string alias = apply.w();
					if (uHY.J(alias))
					{
						// An alias may be left out only when there is exactly one apply.
						if (applyCount > 1)
						{
							throw new Exception("Table-valued function '" + function.L() + "' in CROSS APPLY clause requires an alias");
						}
					}
					else
					{
						aliases.Add(alias.ToLower());
					}
					CQa<CQo> definitions = apply.Y();
					string functionName;
					// With a column list, the call becomes a call to uaW.P with these arguments:
					// OUTPARNUM (number of output columns), P1..Pn (output names qualified by the
					// alias), INPARNUM (number of inputs), the cloned inputs, and CA, the
					// registry's target for this apply.
					if (definitions.B() > 0)
					{
						arguments.Add(new CtS("OUTPARNUM", new CoB(new CoH(11, (object)definitions.B(), (uCI)null))));
						for (int index = 0; index < definitions.B(); index++)
						{
							CQo definition = definitions.Q(index);
							string name = uHY.J(alias) ? definition.K : alias + "." + definition.K;
							arguments.Add(new CtS("P" + (index + 1), new CoB(new CoH((CoK)2, name))));
						}
						arguments.Add(new CtS("INPARNUM", new CoB(new CoH(11, (object)function.U().B(), (uCI)null))));
						CQE<CQt> inputs = function.U().K();
						try
						{
							while (inputs.MoveNext())
							{
								CQt input = inputs.Current;
								arguments.Add((CQt)input.WO());
							}
						}
						finally
						{
							if (inputs != null)
							{
								((IDisposable)inputs).Dispose();
							}
						}
						// The registry is asked about a detached copy of the apply whose next link
						// is null; a null answer raises uaW.cxj.
						CtP definitionApply = new CtP(apply.g(), apply.w(), apply.Y(), null);
						string target = CQl.x().hG(definitionApply);
						if (target == null)
						{
							throw new Exception(uaW.cxj);
						}
						arguments.Add(new CtS("CA", new CoB(new CoH((CoK)2, target))));
						functionName = uaW.P;
					}
					else
					{
						// Without a column list, functions for which CNP.P is true are rejected;
						// any other function is passed whole as the single argument of urQ.f.
						if (CNP.P(function.L()))
						{
							throw new Exception("Cross apply table valued function '" + function.L() + "' should be used with WITH clause.");
						}
						arguments.Add(function);
						functionName = urQ.f;
					}
					CtE call = new CtE(functionName, function.N(), arguments);
					CQa<CQx> items = new CQa<CQx>();
					items.Add(call);
					// Each derived table is a subquery in the outer scope that takes the outer
					// parameters and selects only the call, from a #dummy table named by the apply
					// alias.
					CoI subquery = new uor(new CoI(scope), false, (uor.lO)0);
					subquery.U(parameters);
					subquery.kE(items);
					subquery.kq(new Col("#dummy", alias));
					Col derived = new Col((string)null, (string)null, ApplyAliasPrefix + (counter++), alias, join, (Col)null, (CoN)subquery, (CoP)null, (CtP)null, (CxK)null);
					// (CEE)3 is the join kind used to link the generated derived tables.
					join = new Ctz((CEE)3, derived, (CQz)null);
				}
				// The result keeps the column's e(), g(), U() and J(), swaps in the new join chain
				// and carries no apply chain.
				return new Col(column.e(), column.g(), column.U(), column.J(), join);
			}
			finally
			{
				names.P();
				columnNames.P();
			}
		}

		/// <summary>
		/// Returns null when the select is not a CoI or nothing was rewritten; otherwise it returns
		/// a clone of the select with its source replaced.
		/// </summary>
		protected override CoN Xj(uEt statement)
		{
			CoN select = statement.tD().U().g();
			if (!(select is CoI))
			{
				return null;
			}
			Col source = select.Wn();
			HashSet<string> aliases = new HashSet<string>();
			IIB<string> names = new IIB<string>();
			IIB<string[]> columnNames = new IIB<string[]>();
			select = (CoN)select.WO();
			Col rewritten = RewriteCrossApply(source, select.e(), ((CQS)select).V(), aliases, names, columnNames);
			if (rewritten == null)
			{
				return null;
			}
			select.kq(rewritten);
			return select;
		}

		protected override utS Ep(uED builder, uEt statement, bool flag)
		{
			// The base is always called with false, whatever flag was passed in.
			utS result = base.Ep(builder, statement, false);
			return result;
		}
	}
}
