namespace rfo230H
{
	/// <summary>
	/// Format the expression tree into <see cref="AQJ"/> instances.
	/// </summary>
	internal abstract class AcQ
	{
		/// <summary>
		/// The operation.
		/// </summary>
		private JH operation;

		/// <summary>
		/// The execution model.
		/// </summary>
		private AnE model;

		/// <summary>
		/// Formats an exec operation
		/// </summary>
		/// <param name="it">The iter.</param>
		/// <returns>The Format.</returns>
		public AQJ O(AnH it)
		{
			// A null expression means nothing to format, and no step is created.
			IfQ ifexp = this.rA(this.model);
			if (ifexp == null)
			{
				return null;
			}

			// EXECUTE EXPANSION CONDITION (NONREF)
			AnE apply = it.sg(this.model, new Ifs((InJ)ifexp), null, null);

			// CREATE CANCEL EXPANSION STEP
			return this.AA(it, apply, true);
		}

		/// <summary>
		/// Gets the specified exp as IfCalc.
		/// </summary>
		/// <param name="exp">The expression.</param>
		/// <returns>The ds that is formatted as sql.</returns>
		protected fg F(IQE exp)
		{
			if (!(exp is IWo))
			{
				return null;
			}

			fg retval = this.operation.Py((IWo)exp);
			// Only calls whose resolved form reports true for Py are returned; anything else gives
			// null.
			return (retval != null) && retval.Py() ? retval : null;
		}

		/// <summary>
		/// Determines whether specified val is antijoin.
		/// </summary>
		/// <param name="val">The value.</param>
		/// <returns>
		///   <c>true</c> if the specified val is antijoin; otherwise, <c>false</c>.
		/// </returns>
		protected bool t(fg val)
		{
			// Instances of APt are excluded even when Po reports true.
			return (val != null) && val.Po() && !(val is APt);
		}

		/// <summary>
		/// Gets the expression to format.
		/// </summary>
		/// <param name="it">The execution model.</param>
		/// <returns>The expression, or null when there is nothing to format.</returns>
		protected abstract IfQ rA(AnE it);

		/// <summary>
		/// Formats the expression.
		/// </summary>
		/// <param name="iter">The iterator.</param>
		/// <param name="it">The execution model.</param>
		/// <param name="append">if set to <c>true</c> [append].</param>
		/// <returns>The step.</returns>
		protected abstract AQJ AA(AnH iter, AnE it, bool append);

		/// <summary>
		/// Initializes a new instance of the <see cref="AcQ"/> class.
		/// </summary>
		/// <param name="model">The execution model.</param>
		/// <param name="op">The op.</param>
		protected AcQ(AnE model, JH op)
		{
			this.operation = op;
			this.model = model;
		}
	}
}
