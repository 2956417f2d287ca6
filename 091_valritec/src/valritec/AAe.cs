namespace valritec
{
	/// <summary>
	/// Gets the tables available in the provider.
	/// </summary>
	internal class AAe : VS, VV
	{
		/// <summary>
		/// Describes the connection and the tableorview filter, which defaults to ALL.
		/// </summary>
		public string wD()
		{
			string result = "<rsb:info desc='Gets the tables available in the provider.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='tableorview' desc='The types (tables or views) that should be listed.' def='ALL' values='ALL, TABLES, VIEWS'/><output name='*:*' desc='The table listing.'/></rsb:info>";
			return result;
		}

		/// <summary>
		/// This is the main execution code for this primitive.
		/// </summary>
		public void fT(Amj pipe)
		{
			// The work is done by FF.k, which receives this object, the pipe and the connection
			// value.
			FF.k(this, pipe, pipe.Vf("connection"));
		}
	}
}
