namespace rfo230H
{
	using System;

	/// <summary>
	/// Validates the recursive parts of common table expressions.
	/// </summary>
	internal sealed class Ack
	{
		/// <summary>
		/// Validates the specified common table expressions.
		/// </summary>
		/// <param name="list">The common table expressions.</param>
		public void W(IQB<IQP> list)
		{
			for (int i = 0; i < list.j(); i++)
			{
				IQP table = list.Y(i);
				RecursionCheck check = new RecursionCheck(table.G());
				check.Am(new Ifs((InJ)table.q()));
			}
		}

		/// <summary>
		/// Rejects aggregates, GROUP BY and HAVING in a query that refers to its own table.
		/// </summary>
		/// <seealso cref="rfo230H.Ds" />
		private sealed class RecursionCheck : Ds
		{
			/// <summary>
			/// The name of the common table expression.
			/// </summary>
			private readonly string name;

			/// <summary>
			/// The states of the queries being visited.
			/// </summary>
			private readonly xxM<State> states = new xxM<State>();

			/// <summary>
			/// Initializes a new instance of the <see cref="RecursionCheck"/> class.
			/// </summary>
			/// <param name="name">The name of the common table expression.</param>
			public RecursionCheck(string name)
			{
				this.name = name;
			}

			/// <summary>
			/// Visits the specified query.
			/// </summary>
			/// <param name="it">The query.</param>
			/// <returns>The result of the visit.</returns>
			protected internal override bool Am(InJ it)
			{
				// Only the two query kinds are checked; any other node stops the visit with false.
				if (!(it is Ifk) && !(it is IfJ))
				{
					return false;
				}

				State state = new State();
				if (it is Ifk)
				{
					Ifk select = (Ifk)it;
					if ((select.t() != null) || ((select.by() != null) && (select.by().j() > 0)))
					{
						state.HasAggregate = true;
					}
				}

				// A state is pushed per query so nested subqueries are judged apart; it is popped
				// after the children are visited.
				this.states.Y(state);
				bool retval = base.Am(it);
				state = this.states.V();
				// Only a query that both refers to its own table and aggregates is rejected.
				if (state.IsRecursive && state.HasAggregate)
				{
					throw new System.Exception("Aggregate functions, GROUP BY or HAVING are not allowed in the recursive part of a recursive CTE '" + this.name + "'.");
				}

				return retval;
			}

			/// <summary>
			/// Marks the current query as recursive when the identifier names the table.
			/// </summary>
			/// <param name="exp">The identifier.</param>
			/// <returns>The converted identifier.</returns>
			protected override IfZ As(IfZ exp)
			{
				State state = this.states.S();
				// Flags accumulate with OR, so one matching reference marks the whole query.
				state.IsRecursive |= AkL.e(exp.p(), this.name);
				IfZ retval = base.As(exp);
				return retval;
			}

			/// <summary>
			/// Marks the current query when the expression is an aggregate function.
			/// </summary>
			/// <param name="exp">The expression.</param>
			/// <returns>The converted expression.</returns>
			protected override IQt As(IQt exp)
			{
				if (exp is IWo)
				{
					IWo call = (IWo)exp;
					State state = this.states.S();
					state.HasAggregate |= AkR.R(call.B());
				}

				IQt retval = base.As(exp);
				return retval;
			}

			/// <summary>
			/// The state of a visited query.
			/// </summary>
			private sealed class State
			{
				/// <summary>
				/// Whether the query uses aggregates, GROUP BY or HAVING.
				/// </summary>
				public bool HasAggregate = false;

				/// <summary>
				/// Whether the query refers to its own table.
				/// </summary>
				public bool IsRecursive = false;
			}
		}
	}
}
