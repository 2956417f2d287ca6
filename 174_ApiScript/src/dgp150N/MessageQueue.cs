/*
 * Sends query, update, insert and delete requests over one NBJ connection. Every public request
 * first calls SelectDatabase, which passes a database name to _connection.r and picks the database
 * used when no catalog is given. The request object is then built by an NBv factory and sent with
 * _connection.r. Options set through SetOption are kept for the object's lifetime and handed to
 * the update, insert and delete builders, but not to queries.
 */
using System;
using Ugml;

namespace dgp150N
{
	/// <summary>
	/// Builds the wire messages for a connection and sends them.
	/// </summary>
	internal class MessageQueue
	{
		private NaF _context = null;
		
		private NBJ _connection;
		
		private NYC _options;
		
		/// <param name="connection">
		/// </param>
		public MessageQueue(NBJ connection) {
			this._connection = connection;
			_options = new NYC();
		}
		
		public void SetOption(string key, bool value)
		{
			// Keys are upper-cased, so 'singleremove' and 'SingleRemove' name the same option.
			_options.Q(key.ToUpper(), value);
		}
		
		
		public NdN QueryAll(string dbName, string authDbName, string catalog, string collection, bool slaveOk)
		{
			NdN _response = Query(dbName, authDbName, catalog, collection, null, null, 0, 0, null, slaveOk);
			return _response;
		}

		public NdN Query(string dbName, string authDbName, string catalog, string collection, NxC query, string cursor, int numberToSkip, int numberToReturn, NxC returnFields, bool slaveOk)
		{
			dbName = this.SelectDatabase(dbName, authDbName);
			
			bool hasCatalog = !NSQ.Pa(catalog);
			if (!hasCatalog)
			{
				catalog = dbName;
			}

			
			// Creating query message
			if (query == null)
			{
				query = new NxC();
			}
			
			
			int _skip = 0;
			
			// Creating response message
			NBZ _response = null;
			if (cursor == null)
			{
				NBv request = NBv.i(catalog, collection, query, numberToSkip, numberToReturn, returnFields, slaveOk);
				_response = this._connection.r(request, true);
			}
			else
			{
				// A cursor string has the form 'id:position', as built further down;
				// numberToReturn is reduced by the position already reached.
				string[] _cursorInfo = NSQ.cs(cursor, ":");
				long cursorId = NPF.W(_cursorInfo[0]);
				_skip = NPF.d(_cursorInfo[1]);
				if ((numberToReturn != 0))
				{
					numberToReturn = numberToReturn - _skip;
				}
				NBv request = NBv.p(catalog, collection, numberToReturn, cursorId);
				
				_response = this._connection.r(request, true);
			}
			
			if (_response == null)
			{
				throw new NSF(MongoErrorMessages.SendFailed);
			}
			
			NdN retVal = new NdN();
			
			long cursorId1 = _response.l();
			
			retVal.V = _response.Q();
			
			int i1 = retVal.V.v();
			// A continuation cursor is recorded only when the server cursor is non-zero and either
			// no limit was set or fewer documents arrived than asked. Asking for 100 with cursor
			// '42:60' requests 40, and if 25 come back, cmi becomes '<id>:85'.
			if ((cursorId1 != 0) && ((numberToReturn > i1) || (numberToReturn == 0)))
			{
				// there are more results, remember the cursor and the position reached
				retVal.cmi = cursorId1 + ":" + (i1 + _skip);
			}
			
			return retVal;
		}

		public void Update(string dbName, string authDbName, string catalog, string collection, NxC selector, NxC update)
		{
			dbName = this.SelectDatabase(dbName, authDbName);

			bool hasCatalog = !NSQ.Pa(catalog);
			if (!hasCatalog)
			{
				catalog = dbName;
			}
			
			NBv request = NBv.F(catalog, collection, selector, update, _options);
			
			this._connection.r(request, false);
		}

		public void Insert(string dbName, string authDbName, string catalog, string collection, NxC[] documents)
		{
			dbName = this.SelectDatabase(dbName, authDbName);

			bool hasCatalog = !NSQ.Pa(catalog);
			if (!hasCatalog)
			{
				catalog = dbName;
			}
			
			NBv request = NBv.h(catalog, collection, documents, _options);
			
			this._connection.r(request, false);
		}
		
		
		public void Delete(string dbName, string authDbName, string catalog, string collection, NxC selector)
		{
			dbName = this.SelectDatabase(dbName, authDbName);

			bool hasCatalog = !NSQ.Pa(catalog);
			if (!hasCatalog)
			{
				catalog = dbName;
			}
			
			NBv request = NBv.d(catalog, collection, selector, _options);
			
			this._connection.r(request, false);
		}

		private string SelectDatabase(string dbName, string authDbName)
		{
			// The returned name falls back to _connection.C() when dbName is null, while
			// _connection.r receives authDbName when it is non-empty: dbName 'sales' with
			// authDbName 'admin' sends 'admin' and returns 'sales'.
			string retVal = dbName ?? this._connection.C();
			
			if (!NSQ.Pa(authDbName))
			{
				dbName = authDbName;
			}
			
			if (dbName == null)
			{
				dbName = this._connection.C();
				retVal = dbName;
			}
			
			if (dbName == null)
			{
				// Reached only when no authDbName is given and both dbName and _connection.C() are
				// null.
				throw new NSF(MongoErrorMessages.EmptyDatabase);
			}
			
			this._connection.r(dbName);
			
			return retVal;
		}
	}
}
