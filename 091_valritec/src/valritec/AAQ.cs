/*
 * Implements a stored-procedure primitive. wD returns a fixed descriptor string that lists its
 * inputs: a connection, query parameters given either as param:* or as numbered name, value and
 * type triplets, and the procedure name. fT hands the actual run to Fi.o.
 */
namespace valritec
{
	/// <summary>
	/// Execute a stored procedure.
	/// </summary>
	internal class AAQ : VS, VV
	{
		public string wD()
		{
			string result = "<rsb:info desc='Execute a stored procedure.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><input name='procedure' desc='The name of the procedure to be executed.' req='true'/><output name='*' desc='The results returned by the stored procedure.'/></rsb:info>";
			return result;
		}

		/// <summary>
		/// This is the main execution code for this primitive.
		/// </summary>
		public void fT(Amj pipe)
		{
			// Only the connection value is read from the pipe here. The pipe itself is passed on
			// with this instance so that the other inputs can be reached.
			Fi.o(this, pipe, pipe.Vf("connection"));
		}
	}
}
