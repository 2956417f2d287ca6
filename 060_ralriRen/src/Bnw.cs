namespace ralriRen
{
	/// <summary>
	/// This class retrieves the entities of a table.
	/// </summary>
	internal class Bnw : BnH, wT
	{
		/// <summary>
		/// Gets the hint message for unsupported schemas.
		/// </summary>
		/// <returns>The hint message.</returns>
		public string NV()
		{
			// Always empty. This operation gives no hint for unsupported schemas.
			string hintMessage = "";

			return hintMessage;
		}

		/// <summary>
		/// Executes the operation.
		/// </summary>
		/// <param name="cmd">The command object.</param>
		public void Qh(BuM cmd)
		{
			// Do the regular stuff.
			s(cmd);

			// Do special stuff for which this operation is designed.
			Bnn cmdType = Bnn.M(this.clz);

			// Apply the security token and the precision.
			q(cmdType);

			// Populate the entityset
			this.o.NV("entityset", this.d(cmd.bQ("table")));

			// Execute.
			((Bul) cmd).mh(cmdType.Vl(), this.o);
		}
	}
}
