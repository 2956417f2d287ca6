using Ugml;

namespace dgp150N
{
	/// <summary>
	/// Deletes documents matching a selector. cq returns the rsb:info XML listing its inputs. Yb
	/// reads database, authdatabase, mongodbcatalog, collection, singleremove and selector from the
	/// NaF parameters and logs them. It then turns the selector text into an NxC document and sends
	/// a delete through a MessageQueue on the connection from s(param). The singleremove flag
	/// travels as the upper-cased SINGLEREMOVE option, which MessageQueue.Delete hands to NBv.d.
	/// </summary>
	internal class DeleteOperation: NxJ, CW
	{
		public string cq()
		{
			string StringResult = "<rsb:info desc='Executes a delete against the database.'>" + "<input name='server' desc='The server address' required='true' default='127.0.0.1' />" + "<input name='port' desc='The server port' default='27017' />" + "<input name='timeout' desc='TBD.' default='30' />" + "<input name='user' desc='The username for authentication' />" + "<input name='password' desc='The password for authentication' />" + "<input name='database' desc='The database name' required='true' />" + "<input name='collection' desc='The collection name.' required='true' />" + NxJ.J("Delete", "") + "<input name='singleremove' desc='If set \"true\", the database will remove only the first matching document in the collection. Otherwise all matching documents will be removed' default='false' />" + NxJ.x("Delete") + "</rsb:info>";
			return StringResult;
		}

		public void Yb(NaF param)
		{
			this.B(param);
			
			string _dbName = param.gK("database");
			string _authDbName = param.gK("authdatabase");
			string _mongoDbName = param.gK("mongodbcatalog");
			string _collection = param.gK("collection");

			bool _singleRemove = NxJ.F(param, "singleremove", false);
			string _selector = param.gK("selector");

			this.r("operation: deleterecord");
			this.r("database: " + _dbName);
			this.r("collection: " + _collection);
			this.r("singleremove: " + _singleRemove);
			this.r("selector: " + _selector);
			this.y();

			NxC _selectorDoc = null;
			try
			{
				// A NaQ raised while building the selector is reported through h with
				// InvalidSelector, the message for a badly formed selector.
				_selectorDoc = NxJ.U(_selector) ? NxC.n : NxC.p(_selector);
			}
			catch (NaQ e)
			{
				this.h(e, MongoErrorMessages.InvalidSelector);
			}

			// opening connection
			NBJ _connection = this.s(param);
			// deleting a document from the database
			MessageQueue _msgQueue = new MessageQueue(_connection);
			_msgQueue.SetOption("singleremove", _singleRemove);
			// Delete calls _connection.r with false and does not examine the result, so Yb
			// receives no reply from the delete itself.
			_msgQueue.Delete(_dbName, _authDbName, _mongoDbName, _collection, _selectorDoc);

			this.e(param, true);
		}
	}
}
