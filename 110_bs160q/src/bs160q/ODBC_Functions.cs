namespace bs160q
{
	// <rsb:info desc='Execute a stored procedure.'>
	//        <input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/>
	//        <input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/>
	//        <input name='procedure' desc='The name of the procedure to be executed.' req='true'/>
	//        <output name='*' desc='The results returned by the stored procedure.'/>
	//      </rsb:info>
	internal class LQn : Ha, Hi
	{
		public string iL()
		{
			string xml = "<rsb:info desc='Execute a stored procedure.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><input name='procedure' desc='The name of the procedure to be executed.' req='true'/><output name='*' desc='The results returned by the stored procedure.'/></rsb:info>";
			return xml;
		}
		/// <summary>
		/// Runs the stored procedure using the "connection" input of the request; everything else
		/// in the request is handled by the callee.
		/// </summary>
		public void fs(Lvk request)
		{
			gi.l(this, request, request.Uc("connection"));
		}
	}

	// <rsb:info desc='Gets deleted rows for a table.'>
	//        <input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/>
	//        <input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/>
	//        <output name='*' desc='The results returned by the stored procedure.'/>
	//      </rsb:info>
	internal class LQS : Ha, Hi
	{
		public string iL()
		{
			string xml = "<rsb:info desc='Gets deleted rows for a table.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><output name='*' desc='The results returned by the stored procedure.'/></rsb:info>";
			return xml;
		}
		/// <summary>
		/// Lists deleted rows using the "connection" input. The table and any parameters are read
		/// by the callee from the same request.
		/// </summary>
		public void fs(Lvk request)
		{
			tc.g(this, request, request.Uc("connection"));
		}
	}

	// <rsb:info desc='Gets the column descriptor for the table specified. Uses the internal cache if applicable.'>
	//        <input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/>
	//        <input name=table desc='The table for which to list the columns.' req='true'/>
	//        <input name=listpseudocolumns desc='Should be listing pseudo column?' value='TRUE, FALSE' def='FALSE'/>
	//        <output name='*:*' desc='The column listing.'/>
	//      </rsb:info>
	internal class LQj : Ha, Hi
	{
		public string iL()
		{
			string xml = "<rsb:info desc='Gets the column descriptor for the table specified. Uses the internal cache if applicable.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name=table desc='The table for which to list the columns.' req='true'/><input name=listpseudocolumns desc='Should be listing pseudo column?' value='TRUE, FALSE' def='FALSE'/><output name='*:*' desc='The column listing.'/></rsb:info>";
			return xml;
		}
		/// <summary>
		/// Lists columns through the "connection" input; the "table" and "listpseudocolumns" inputs
		/// stay in the request for the callee.
		/// </summary>
		public void fs(Lvk request)
		{
			tS.X(this, request, request.Uc("connection"));
		}
	}

	// <rsb:info desc='Gets the tables available in the provider.'>
	//        <input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/>
	//        <input name='tableorview' desc='The types (tables or views) that should be listed.' def='ALL' values='ALL, TABLES, VIEWS'/>
	//        <output name='*:*' desc='The table listing.'/>
	//      </rsb:info>
	internal class LQm : Ha, Hi
	{
		public string iL()
		{
			string xml = "<rsb:info desc='Gets the tables available in the provider.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='tableorview' desc='The types (tables or views) that should be listed.' def='ALL' values='ALL, TABLES, VIEWS'/><output name='*:*' desc='The table listing.'/></rsb:info>";
			return xml;
		}
		/// <summary>
		/// Lists tables or views through the "connection" input; "tableorview" is read by the
		/// callee.
		/// </summary>
		public void fs(Lvk request)
		{
			tj.l(this, request, request.Uc("connection"));
		}
	}

	// <rsb:info desc='Tests the connection string parameter by attempting to establish a connection.'>
	//        <input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/>
	//        <input name=failwitherror desc='Whether or not the operation should throw an exception if attempt to connect fails.' def='true'/>
	//        <output name='result' desc='True or False to indicate if the connection attempt succeded or failed.'/>
	//      </rsb:info>
	internal class LQr : Ha, Hi
	{
		public string iL()
		{
			string xml = "<rsb:info desc='Tests the connection string parameter by attempting to establish a connection.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name=failwitherror desc='Whether or not the operation should throw an exception if attempt to connect fails.' def='true'/><output name='result' desc='True or False to indicate if the connection attempt succeded or failed.'/></rsb:info>";
			return xml;
		}
		/// <summary>
		/// Tests the connection described by the "connection" input; whether a failure throws is
		/// governed by "failwitherror".
		/// </summary>
		public void fs(Lvk request)
		{
			wr.V(this, request, request.Uc("connection"));
		}
	}
}
