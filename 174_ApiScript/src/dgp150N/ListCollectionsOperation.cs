using System;
using Ugml;

namespace dgp150N
{
	/// <summary>
	/// Lists the collection names of a database. Yb picks one of two paths by _connection.B(). At 3
	/// or more it sends {listCollections: 1} to $cmd and reads names from the reply's cursor.
	/// Otherwise it reads every document of NBG.cls with QueryAll and derives names from namespaced
	/// strings. Both paths write one 'name' row per accepted collection.
	/// </summary>
	internal class ListCollectionsOperation: NxJ, CW
	{
		public string cq()
		{
			string StringResult = "<rsb:info desc='Lists the collections in the database.'>" + "<input name='server' desc='The server address' required='true' default='127.0.0.1' />" + "<input name='port' desc='The server port' default='27017' />" + "<input name='timeout' desc='TBD.' default='30' />" + "<input name='user' desc='The username for authentication' />" + "<input name='password' desc='The password for authentication' />" + "<input name='database' desc='The database name' required='true' />" + "<output name='name' desc='The name of the collection.' />" + "</rsb:info>";
			return StringResult;
		}

		public void Yb(NaF param)
		{
			this.B(param);
			
			string _dbName = param.gK("database");
			string _authDbName = param.gK("authdatabase");
			string _mongoDbName = param.gK("mongodbcatalog");
			
			bool _slaveok = NSQ.A(param.gK("slaveok"), false);
			
			this.r("operation: Listcollections");
			this.r("database: " + _dbName);
			y();

			// opening connection
			NBJ _connection = this.s(param);
			
			// allows us to see the collections which exist
			MessageQueue _msgQueue = new MessageQueue(_connection);
			
			// The threshold 3 selects the command path; any lower B() value uses the legacy
			// listing.
			if (_connection.B() >= 3)
			{
				// {"listCollections": 1}
				NxC cmd = new NxC();
				cmd.J("listCollections", 1d);
				
				NdN _response = _msgQueue.Query(_dbName, _authDbName, _mongoDbName, "$cmd", cmd, null, 0, -1, null, _slaveok);
				this.WriteCursorResponse(param, _response.V);
			}
			else
			{
				// QueryAll passes numberToReturn 0, so Query records a continuation cursor
				// whenever the reply's cursor id is non-zero.
				NdN _response = _msgQueue.QueryAll(_dbName, _authDbName, _mongoDbName, NBG.cls, _slaveok);

				WriteLegacyResponse(param, _response.V);
			}

		}
		
		/// <summary>
		/// Legacy names have the form "db.coll"; the part after the first dot is returned, so "db.a.b" gives "a.b".
		/// </summary>
		private static string GetCollectionName(object listCollectionName, bool stripOutSystem)
		{
			string str;
			string[] result;
			// Non-string, null or empty input, and names without a dot, all yield null.
			if (listCollectionName is string)
			{
				str = (string) listCollectionName;
				if ((str != null) && (str.Length > 0))
				{
					result = str.Split(new char[]{'.'});
					if (result.Length > 1)
					{
						if (stripOutSystem)
						{
							// With stripOutSystem, a second segment equal to 'system' in any case
							// is dropped, e.g. 'db.system.indexes' or 'db.SYSTEM.users'.
							if (result[1].ToLower().Equals("system"))
							{
								return null;
							}
						}

						// A last segment beginning with $ is dropped too, e.g. 'db.coll.$_id_'.
						if (result[result.Length - 1].StartsWith("$"))
						{
							return null;
						}
						return str.Substring(str.IndexOf('.') + 1);
					}
				}
			}
			return null;
		}

		private void WriteLegacyResponse(NaF param, NYd<NxC> responseDocs)
		{
			for (int i = 0; i < responseDocs.v(); i++)
			{
				NxC doc = (NxC) responseDocs.x(i);
				
				// System entries are always stripped on the legacy path, and a null result writes
				// no row.
				string _name = GetCollectionName(doc.F("name"), true);
				
				if (_name != null)
				{
					param.cP("name", _name);
					param.gY();
				}
			}
		}

		/// <summary>
		/// 
		/// <doc>
		/// {
		/// 	"cursor" : {
		/// 		"id" : 0, 
		/// 		"ns" : "test.$cmd.listCollections", 
		/// 		"firstBatch" : [
		/// 		{
		/// 			"name" : "abc_$_positionsexp_histories"
		/// 		}, 
		/// 		{
		/// 			"name" : "abc_portfolios"
		/// 		}, 
		/// 		{
		/// 			"name" : "positions"
		/// 		}
		/// 	]}, 
		/// 	"ok" : 1
		/// }
		/// </doc>
		/// Or 
		/// <doc>
		/// {
		/// 	"collections" : [
		/// 	{
		/// 		"name" : "abc_$_positionsexp_histories", 
		/// 		"options" : {
		/// 		}
		/// 	},
		/// 	{
		/// 		"name" : "zipcodes", 
		/// 		"options" : {
		/// 		}
		/// 	}, 
		/// 	{
		/// 		"name" : "abc_portfolios", 
		/// 		"options" : {
		/// 		}
		/// 	}, 
		/// 	{
		/// 		"name" : "positions", 
		/// 		"options" : {
		/// 		}
		/// 	}
		/// 	], 
		/// 	"ok" : 1
		/// }
		/// </doc>
		/// </summary>
		/// <param name="param">
		/// </param>
		/// <param name="responseDocs">
		/// </param>
		private void WriteCursorResponse(NaF param, NYd<NxC> responseDocs)
		{
			for (int i = 0; i < responseDocs.v(); i++)
			{
				NxC doc = (NxC) responseDocs.x(i);

				// The unboxing cast needs OK present as a double; a reply with any other value
				// goes to B instead of being read.
				double retValue = (double) doc.F("OK");
				if (retValue == 1)
				{
					NxC cursorDoc = (NxC) doc.F("cursor");
					if (cursorDoc != null)
					{
						// Only the names in the first batch are read; the cursor id is not
						// followed up with further requests.
						NxH _rows = (NxH) cursorDoc.F("FIRSTBATCH");
						if (_rows != null)
						{
							for (int j = 0; j < _rows.i(); j++)
							{
								NxC _doc = (NxC) _rows.N(j);
								if (_doc != null)
								{
									string _name = (string) _doc.F("NAME");
									// Entries without a name, or with an empty one, are skipped.
									if ((_name != null) && (_name.Length > 0))
									{
										param.cP("name", _name);
										param.gY();
									}
								}
							}
						}
					}
				}
				else
				{
					this.B(doc, true);
				}
			}
		}
	}
}
