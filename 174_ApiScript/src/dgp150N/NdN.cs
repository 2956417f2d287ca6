namespace dgp150N
{
	/// <summary>
	/// Result class for ExecQuery operation.
	/// </summary>
	internal class NdN
	{
		/// <summary>
		/// Result records.
		/// </summary>
		public NYd<NxC> V;

		/// <summary>
		/// Marker for the next set of rows.
		/// </summary>
		public string cmi;
	}
}
