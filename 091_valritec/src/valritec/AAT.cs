namespace valritec
{
	/// <summary>
	/// Gets the column descriptor for the table specified. Uses the internal cache if applicable.
	/// </summary>
	internal class AAT : VS, VV
	{
		/// <summary>
		/// Describes the inputs: the connection, the table, and listpseudocolumns, which defaults
		/// to FALSE.
		/// </summary>
		public string wD()
		{
			string result = "<rsb:info desc='Gets the column descriptor for the table specified. Uses the internal cache if applicable.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name=table desc='The table for which to list the columns.' req='true'/><input name=listpseudocolumns desc='Should be listing pseudo column?' value='TRUE, FALSE' def='FALSE'/><output name='*:*' desc='The column listing.'/></rsb:info>";
			return result;
		}

		/// <summary>
		/// This is the main execution code for this primitive.
		/// </summary>
		public void fT(Amj pipe)
		{
			// The work is done by Fe.G, which receives this object, the pipe and the "connection"
			// value read from the pipe.
			Fe.G(this, pipe, pipe.Vf("connection"));
		}
	}
}
