namespace valritec
{
	/// <summary>
	/// Gets deleted rows for a table.
	/// </summary>
	internal class AAV : VS, VV
	{
		/// <summary>
		/// Describes the connection and parameter inputs for reading deleted rows.
		/// </summary>
		public string wD()
		{
			string result = "<rsb:info desc='Gets deleted rows for a table.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><output name='*' desc='The results returned by the stored procedure.'/></rsb:info>";
			return result;
		}

		/// <summary>
		/// This is the main execution code for this primitive.
		/// </summary>
		public void fT(Amj pipe)
		{
			// The work is done by FQ.C, which receives this object, the pipe and the "connection"
			// value read from the pipe.
			FQ.C(this, pipe, pipe.Vf("connection"));
		}
	}
}
