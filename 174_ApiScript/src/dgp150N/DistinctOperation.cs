using Ugml;

namespace dgp150N
{
	/// <summary>
	/// Runs a distinct command. cq describes the inputs as rsb:info XML. Yb builds the command
	/// document from collection, distinctkey and an optional selector, optionally wraps it with a
	/// read preference, and sends it to the $cmd collection through MessageQueue. WriteResponse
	/// turns the first reply document into a single 'count' row or hands a failed reply to B.
	/// </summary>
	internal class DistinctOperation: NxJ, CW
	{
		public string cq()
		{
			string StringResult = "<rsb:info desc='Executes an distinct command against the database.'>" + "<input name='server' desc='The server address' required='true' default='127.0.0.1' />" + "<input name='port' desc='The server port' default='27017' />" + "<input name='timeout' desc='TBD.' default='30' />" + "<input name='user' desc='The username for authentication' />" + "<input name='password' desc='The password for authentication' />" + "<input name='database' desc='The database name' required='true' />" + "<input name='collection' desc='The collection name.' required='true' />" + "<input name='distinctkey' desc='The distinct column name.' required='true' />" + NxJ.J("Distinct", "") + "<output name='*' desc='Output varies based upon the query.' />" + "</rsb:info>";
			return StringResult;
		}

		public void Yb(NaF param)
		{
			this.B(param);
			
			string _dbName = param.gK("database");
			string _authDbName = param.gK("authdatabase");
			string _mongoDbName = param.gK("mongodbcatalog");
			string _collection = param.gK("collection");
			string _distinctKey = param.gK("distinctkey");
			string _selector = param.gK("selector");
			string _readPref = param.gK("readpreference");
			bool _slaveok = NSQ.A(param.gK("slaveok"), false);

			this.r("operation: distinct");
			this.r("database: " + _dbName);
			this.r("collection: " + _collection);
			this.r("distinctKey: " + _distinctKey);
			r("selector: " + _selector);
			y();

			// opening connection
			NBJ _connection = this.s(param);

			// sending the distinct command to the database
			MessageQueue _msgQueue = new MessageQueue(_connection);

			// The command shape is {distinct: collection, key: distinctkey}, plus a query field
			// when selector text is given.
			NxC cmd = new NxC();
			cmd.G("distinct", _collection);
			cmd.G("key", _distinctKey);
			if (!NSQ.Pa(_selector))
			{
				cmd.B("query", NxC.p(_selector));
			}

			NxC _query;
			// With a read preference, the command is nested as {$query: cmd, $readPreference:
			// {mode: readpreference}}; without one it is sent bare.
			if (NSQ.Pa(_readPref))
			{
				_query = cmd;
			}
			else
			{
				NxJ.G(_readPref);
				_query = new NxC();
				_query.B("$query", cmd);
				
				NxC _prefCmd = new NxC();
				_prefCmd.G("mode", _readPref);
				
				_query.B("$readPreference", _prefCmd);
			}

			// numberToReturn -1 is neither 0 nor above the reply count, so Query never records a
			// continuation cursor here.
			NdN _response = _msgQueue.Query(_dbName, _authDbName, _mongoDbName, "$cmd", _query, null, 0, -1, null, _slaveok);

			this.WriteResponse(param, _response.V);
		}

		private void WriteResponse(NaF param, NYd<NxC> responseDocs)
		{
			NIQ _tableData = param.gw();
			_tableData.UseVectorItem(true);
			
			NYC _data = new NYC();
			_data.Q("count", 0);
			
			NxC document;
			object value;
			double retValue;
			NxH values;
			NYU arr;
			
			// Only the first reply document is read; a null or empty reply writes no row.
			if ((responseDocs != null) && (responseDocs.v() > 0))
			{
				document = responseDocs.x(0);
				// A missing OK counts as 0, which sends the document to B as a failure.
				if ((value = document.F("OK")) == null)
				{
					retValue = 0;
				}
				else
				{
					retValue = (double) value;
				}
				
				if (retValue == 1)
				{
					// The row's one value, in the column keyed 'count' at index 0, is values.i()
					// as text.
					values = (NxH) document.F("values");
					
					arr = new NYU();
					arr.Add(values.i().ToString());
					
					_tableData.SetKeyIndex(_data);
					_tableData.SetValues(arr);
					
					param.gY();
				}
				else
				{
					B(document, true);
				}
			}
		}
	}
}
