using Ugml;

namespace dgp150N
{
	/// <summary>
	/// Sends a caller-written command document, parsed from the 'command' input by NxC.p, to the
	/// $cmd collection of the chosen database and reports the outcome. Each reply document with OK
	/// equal to 1 yields a success=true row, and any other goes to B.
	/// </summary>
	internal class ExecCmdOperation: NxJ, CW
	{
		public string cq()
		{
			string StringResult = "<rsb:info desc='Executes a query against the database.'>" + "<input name='server' desc='The server address' required='true' default='127.0.0.1' />" + "<input name='port' desc='The server port' default='27017' />" + "<input name='timeout' desc='TBD.' default='30' />" + "<input name='user' desc='The username for authentication' />" + "<input name='password' desc='The password for authentication' />" + "<input name='database' desc='The database name' required='true' />" + "<input name='command' desc='The command document.' required='true' />" + "<output name='*' desc='Output varies based upon the query.' />" + "</rsb:info>";
			return StringResult;
		}

		public void Yb(NaF param)
		{
			this.B(param);

			string _dbName = param.gK("database");
			string _authDbName = param.gK("authdatabase");
			string _mongoDbName = param.gK("mongodbcatalog");
			string _cmd = param.gK("command");
			
			bool _slaveok = NSQ.A(param.gK("slaveok"), false);

			this.r("operation: ExecCmd");
			this.r("database: " + _dbName);
			this.r("command: " + _cmd);

			this.y();

			// opening connection
			NBJ _connection = this.s(param);

			// sending the command to the database
			MessageQueue _msgQueue = new MessageQueue(_connection);

			NxC cmd = NxC.p(_cmd);
			// With numberToReturn -1, Query keeps no cursor, so a single reply batch is all that
			// is handled.
			NdN _response = _msgQueue.Query(_dbName, _authDbName, _mongoDbName, "$cmd", cmd, null, 0, -1, null, _slaveok);
			WriteResponse(param, _response.V);
		}

		private void WriteResponse(NaF param, NYd<NxC> responseDocs)
		{
			int i;
			NxC doc;
			double retValue;

			for (i = 0; i < responseDocs.v(); i++)
			{
				doc = (NxC) responseDocs.x(i);
				// The unboxing cast needs OK present as a boxed double; the zero fallback used in
				// DistinctOperation is not applied here.
				retValue = (double) doc.F("OK");
				if (retValue == 1)
				{
					param.cP("success", "true");
					param.gY();
				}
				else
				{
					B(doc, true);
				}
			}
		}
	}
}
