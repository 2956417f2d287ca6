namespace rfo230H
{
	/// <summary>
	/// Base class for formatting expression trees into <see cref="AQJ"/> instances.
	/// </summary>
	/// <seealso cref="rfo230H.AcQ" />
	internal abstract class AcW : AcQ
	{
		/// <summary>
		/// The identifier set on the model.
		/// </summary>
		private IfZ identifier = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="AcW"/> class.
		/// </summary>
		/// <param name="model">The execution model.</param>
		/// <param name="op">The op.</param>
		protected AcW(AnE model, JH op)
			: base(model, op)
		{
		}

		/// <summary>
		/// Formats the expression.
		/// </summary>
		/// <param name="it">The iterator.</param>
		/// <param name="model">The execution model.</param>
		/// <param name="append">if set to <c>true</c> [append].</param>
		/// <returns>The step.</returns>
		protected override AQJ AA(AnH it, AnE model, bool append)
		{
			// The identifier is set on the model before the step is built, so the step sees it.
			model.Um(this.identifier);
			AQJ retval = new AQJ(it, model, append);
			return retval;
		}
	}
}
