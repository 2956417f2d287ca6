namespace valritec
{
	/// <summary>
	/// Tests the connection string parameter by attempting to establish a connection.
	/// </summary>
	internal class AAF : VS, VV
	{
		/// <summary>
		/// Describes the connection and failwitherror, which defaults to true.
		/// </summary>
		public string wD()
		{
			string result = "<rsb:info desc='Tests the connection string parameter by attempting to establish a connection.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name=failwitherror desc='Whether or not the operation should throw an exception if attempt to connect fails.' def='true'/><output name='result' desc='True or False to indicate if the connection attempt succeded or failed.'/></rsb:info>";
			return result;
		}

		/// <summary>
		/// This is the main execution code for this primitive.
		/// </summary>
		public void fT(Amj pipe)
		{
			// The work is done by WW.k, which receives this object, the pipe and the connection
			// value.
			WW.k(this, pipe, pipe.Vf("connection"));
		}
	}
}
