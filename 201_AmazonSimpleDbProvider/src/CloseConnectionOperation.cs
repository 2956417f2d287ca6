namespace AmazonSimpleDbProvider
{
	/// <summary>
	/// Closes the kept-alive HTTP connections for the "connectionid" input.
	/// </summary>
	internal class CloseConnectionOperation : ConnectorCommand
	{
		/// <summary>
		/// Returns the description of the operation.
		/// </summary>
		public string Describe()
		{
			string tmpOut = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
			return tmpOut;
		}

		/// <summary>
		/// Closes the connections of the given connection id.
		/// </summary>
		public void Execute(RequestContext c)
		{
			ConnectionManager.x(c.kZ("connectionid"));
		}
	}
}
