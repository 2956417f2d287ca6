namespace rfo230H
{
	/// <summary>
	/// Format the expression tree for queries with common table expressions.
	/// </summary>
	/// <seealso cref="rfo230H.AcW" />
	internal sealed class Acf : AcW
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Acf"/> class.
		/// </summary>
		/// <param name="model">The execution model.</param>
		/// <param name="op">The op.</param>
		public Acf(AnE model, JH op)
			: base(model, op)
		{
		}

		/// <summary>
		/// Formats the expression.
		/// </summary>
		/// <param name="it">The iterator.</param>
		/// <param name="model">The execution model.</param>
		/// <param name="append">Ignored; the step is never appended.</param>
		/// <returns>The step.</returns>
		protected override AQJ AA(AnH it, AnE model, bool append)
		{
			// The append flag is always replaced with false for common table expression steps.
			AQJ retval = base.AA(it, model, false);
			return retval;
		}

		/// <summary>
		/// Gets the query whose common table expressions are expanded.
		/// </summary>
		/// <param name="name">The execution model.</param>
		/// <returns>The query, or null when it has no common table expressions.</returns>
		protected override IfQ rA(AnE name)
		{
			IfQ exp = name.fQ().M().q();
			IQB<IQP> x = exp.q();
			// Queries without common table expressions are left alone.
			if ((x == null) || (x.j() == 0))
			{
				return null;
			}

			if ((exp is Ifk) || (exp is IfJ))
			{
				Ack rc = new Ack();
				// Recursive parts are checked first, so an invalid recursive table fails before
				// any expansion.
				rc.W(exp.q());
				Acg w = new Acg();
				w.Am(new Ifs((InJ)exp));
				return exp;
			}

			return null;
		}
	}
}
