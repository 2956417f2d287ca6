namespace rfo230H
{
	using System;

	/// <summary>
	/// Expands the common table expressions referenced in a query.
	/// </summary>
	/// <seealso cref="rfo230H.Ds" />
	internal sealed class Acg : Ds
	{
		/// <summary>
		/// The common table expressions.
		/// </summary>
		private IQB<IQP> tables = null;

		/// <summary>
		/// Visits the specified query.
		/// </summary>
		/// <param name="it">The query.</param>
		/// <returns>
		/// The result of the visit.
		/// </returns>
		protected internal override bool Am(InJ it)
		{
			// OPEN TABLE
			if ((it is Ifk) || (it is IfJ))
			{
				if (it is Ifk)
				{
					if (this.tables == null)
					{
						// The first query seen supplies the table list; it is then cleared so the
						// definitions are not emitted again.
						this.tables = it.q();
					}

					// BUILD TABLE MAP
					if (this.tableMap == null)
					{
						this.BuildTableMap(this.tables);

						it.e(null);
					}
				}

				return base.Am(it);
			}

			return false;
		}

		/// <summary>
		/// Converts the specified identifier.
		/// </summary>
		/// <param name="exp">The expression.</param>
		/// <returns>
		/// The converted identifier.
		/// </returns>
		protected override IfZ As(IfZ exp)
		{
			exp = base.As(exp);
			IQP range = this.GetTable(exp.p());
			if (range != null)
			{
				string ofs = exp.p().ToLower();
				// A name already being expanded is a self reference; it is counted rather than
				// expanded again, which stops endless recursion.
				if (!expanding.ContainsKey(ofs))
				{
					// EXPAND THE IDENTIFIER
					IfQ proc = this.expansions.W(ofs);
					if (proc == null)
					{
						// The marker starts at zero and is removed after expansion; a value above
						// zero shows the body referred to itself.
						this.expanding.Pi(ofs, 0);
						proc = this.Expand(range.q());

						// RECURSIVE EXPANSION
						bool ds = this.expanding.W(ofs) > 0;
						this.expanding.C(ofs);

						if (proc is IfJ)
						{
							proc = new AkB((IfJ)proc, range.G(), ds);
						}

						// Each table is expanded once and reused for later references.
						this.expansions.Pi(ofs, proc);
					}

					// RESOLVE THE EXPRESSION
					exp = this.CreateIdentifier(exp, range.G(), proc);
				}
				else
				{
					this.expanding.Pi(ofs, 1);
				}
			}

			return exp;
		}

		/// <summary>
		/// Converts the specified expression.
		/// </summary>
		/// <param name="exp">The expression.</param>
		/// <returns>
		/// The converted expression.
		/// </returns>
		protected override IQt As(IQt exp)
		{
			if (exp.bf() == null)
			{
				return exp;
			}

			// EXTRACT OPERAND NAME
			string op = exp.bf().a();
			// Names matched by AkL.oi are skipped before the table lookup.
			if (AkL.oi(op))
			{
				return exp;
			}

			IQP range = this.GetTable(op);
			if (range == null)
			{
				return exp;
			}

			if (exp is IkP)
			{
				IfZ inst = this.As(exp.bf());
				exp = new IkP(this.Resolve(inst, range));
			}
			else if (exp is IWE)
			{
				IfZ inst = this.As(exp.bf());
				exp = new IWE(this.Resolve(inst, range), exp.B(), exp.R(), exp.bP(), exp.bX());
			}
			else
			{
				return base.As(exp);
			}

			return exp;
		}

		/// <summary>
		/// Expands the common table expressions inside the specified query.
		/// </summary>
		/// <param name="exp">The query.</param>
		/// <returns>The expanded query.</returns>
		private IfQ Expand(IfQ exp)
		{
			Ifs r = new Ifs((InJ)exp.KJ());
			this.Am(r);
			IfQ retval = r.q();
			return retval;
		}

		/// <summary>
		/// Creates the table map.
		/// </summary>
		/// <param name="list">The list.</param>
		private void BuildTableMap(IQB<IQP> list)
		{
			this.tableMap = new AcR<string, IQP>();
			IQo<IQP> n = list.n();
			try
			{
				while (n.MoveNext())
				{
					IQP range = n.Current;
					// Names are stored lower-case so lookups ignore case; a later duplicate
					// replaces an earlier one.
					string name = range.G().ToLower();
					this.tableMap.Pi(name, range);
				}
			}
			finally
			{
				if (n != null)
				{
					((System.IDisposable)n).Dispose();
				}
			}
		}

		/// <summary>
		/// Gets the common table expression.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>
		/// The common table expression, or null.
		/// </returns>
		private IQP GetTable(string name)
		{
			IQP retval = this.tableMap.W(name.ToLower());
			return retval;
		}

		/// <summary>
		/// Resolves the identifier to the specified common table expression.
		/// </summary>
		/// <param name="call">The identifier.</param>
		/// <param name="range">The common table expression.</param>
		/// <returns>The resolved identifier.</returns>
		private IfZ Resolve(IfZ call, IQP range)
		{
			IfZ retval = this.CreateIdentifier(call, range.G(), range.q());
			return retval;
		}

		/// <summary>
		/// Creates a copy of the identifier with the specified name and query.
		/// </summary>
		/// <param name="call">The identifier.</param>
		/// <param name="name">The name.</param>
		/// <param name="proc">The query.</param>
		/// <returns>The new identifier.</returns>
		private IfZ CreateIdentifier(IfZ call, string name, IfQ proc)
		{
			IfZ retval = new IfZ(call.F(), call.n(), name, call.a(), call.e(), call.D(), proc, call.k(), call.z(), call.@or());
			return retval;
		}

		/// <summary>
		/// The common table expressions by lower-case name.
		/// </summary>
		private AcR<string, IQP> tableMap = null;

		/// <summary>
		/// The expanded queries by name.
		/// </summary>
		private AcR<string, IfQ> expansions = new AcR<string, IfQ>();

		/// <summary>
		/// The expansions in progress; a value above zero marks a recursive reference.
		/// </summary>
		private AcR<string, int> expanding = new AcR<string, int>();
	}
}
