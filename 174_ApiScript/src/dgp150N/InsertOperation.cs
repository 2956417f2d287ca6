using Ugml;

namespace dgp150N
{
	/// <summary>
	/// Inserts one or more documents. Yb reads the indexed 'documents' inputs and parses each with
	/// NxC.p into an array sized by gj("documents"). It then sends them all in one Insert through
	/// MessageQueue, with the continueonerror flag set as an option. cq advertises the inputs as
	/// rsb:info XML.
	/// </summary>
	internal class InsertOperation: NxJ, CW
	{
		public string cq()
		{
			string StringResult = "<rsb:info desc='Executes an insert against the database.'>" + "<input name='server' desc='The server address' required='true' default='127.0.0.1' />" + "<input name='port' desc='The server port' default='27017' />" + "<input name='timeout' desc='TBD.' default='30' />" + "<input name='user' desc='The username for authentication' />" + "<input name='password' desc='The password for authentication' />" + "<input name='database' desc='The database name' required='true' />" + "<input name='collection' desc='The collection name.' required='true' />" + "<input name='documents#' desc='One or more documents to insert into the collection.' required='true' />" + "<input name='continueonerror' desc='If set &quot;true&quot;, the database will not stop processing a bulk insert if one fails' default='false' />" + NxJ.x("Insert") + "</rsb:info>";
			return StringResult;
		}

		public void Yb(NaF param)
		{
			this.B(param);
			
			string _dbName = param.gK("database");
			string _authDbName = param.gK("authdatabase");
			string _mongoDbName = param.gK("mongodbcatalog");
			string _collection = param.gK("collection");

			bool _continueOnError = NxJ.F(param, "continueonerror", false);
			
			int _documentsCount = param.gj("documents");

			this.r("operation: insertrecord");
			this.r("database: " + _dbName);
			this.r("collection: " + _collection);
			this.r("continueonerror: " + _continueOnError);
			this.r("documentcount: " + _documentsCount);
			this.y();

			// The array length and the loop bound both come from _documentsCount, so index i pairs
			// the i-th 'documents' value with slot i.
			NxC[] _documents = new NxC[_documentsCount];

			for (int i = 0; i < _documentsCount; i++)
			{
				string tempDocument = param.cD("documents", i);
				// Each raw document text is logged before parsing, so a bad document is visible in
				// the log ahead of its error.
				this.r("document " + i + ": " + tempDocument);
				
				try
				{
					_documents[i] = NxC.p(tempDocument);
				}
				catch (NaQ e)
				{
					// A parse failure is reported through h with InvalidDocument.
					this.h(e, MongoErrorMessages.InvalidDocument);
				}
			}

			this.y();

			// opening connection
			NBJ _connection = this.s(param);

			// inserting the data into the database
			MessageQueue _msgQueue = new MessageQueue(_connection);
			
			// Stored under CONTINUEONERROR and passed with the option table to NBv.h.
			_msgQueue.SetOption("continueonerror", _continueOnError);
			
			_msgQueue.Insert(_dbName, _authDbName, _mongoDbName, _collection, _documents);

			e(param, true);
		}
	}
}
