/*
 * Turns command arguments into OpRequests sent over one ServerSession. Every public call first
 * resolves the target database through ResolveDatabase, which also authenticates, then builds a
 * query, get-more, update, insert or delete request. Options set through SetOption belong to the
 * runner and are handed to updates, inserts and deletes, so they must be set before those calls;
 * queries do not use them.
 */
using System;

namespace App.CertificateSelection
{
  internal class CommandRunner
  {
    private ServerSession session;
    private ElementDictionary options;

    public CommandRunner(ServerSession serverSession)
    {
      this.session = serverSession;
      this.options = new ElementDictionary();
    }

    public void SetOption(string name, bool value)
    {
      // The name is upper-cased first, so "singleremove" is passed as "SINGLEREMOVE".
      this.options.C(name.ToUpper(), value);
    }

    public QueryResult ExecuteSimple(string database, string authDatabase, string catalog, string collection, bool slaveOk)
    {
      // Passes a null query, which Execute replaces with an empty document, no cursor tag, and
      // zero skip and limit.
      QueryResult result = this.Execute(database, authDatabase, catalog, collection, null, null, 0, 0, null, slaveOk);
      return result;
    }

    public QueryResult Execute(string database, string authDatabase, string catalog, string collection, BsonDocument query, string cursorTag, int skip, int limit, BsonDocument fields, bool slaveOk)
    {
      database = this.ResolveDatabase(database, authDatabase);
      if (MongoHelper.PX(catalog))
      {
        catalog = database;
      }
      if (query == null)
      {
        query = new BsonDocument();
      }
      int returned = 0;
      MongoReply reply = null;
      if (cursorTag == null)
      {
        OpRequest request = OpRequest.BuildQuery(catalog, collection, query, skip, limit, fields, slaveOk);
        reply = this.session.SendRequest(request, true);
      }
      else
      {
        // A cursor tag has the form "cursorId:returnedSoFar". With tag "42:10" and limit 25, the
        // get-more asks for 15; a limit of 0 stays 0.
        string[] parts = MongoHelper.BM(cursorTag, ":");
        long cursorId = BoolParser.G(parts[0]);
        returned = BoolParser.V(parts[1]);
        if (limit != 0)
        {
          limit -= returned;
        }
        OpRequest request = OpRequest.CreateGetMore(catalog, collection, limit, cursorId);
        reply = this.session.SendRequest(request, true);
      }
      if (reply == null)
      {
        throw new MongoBsonException(ErrorMessages.SendingFailed);
      }
      QueryResult result = new QueryResult();
      long replyCursorId = reply.GetCursorId();
      result.Documents = reply.GetDocuments();
      long count = result.Documents.X();
      // A new tag is made only when the reply's cursor id is nonzero and the limit is 0 or above
      // the count: with limit 15 and 5 documents back, the tag becomes "42:15" (5 + 10). A limit
      // of -1 never yields a tag, since -1 is neither 0 nor above the count.
      if (replyCursorId != 0L && (limit > count || limit == 0))
      {
        result.Tag = string.Concat(replyCursorId, ":", count + returned);
      }
      return result;
    }

    public void SendUpdate(string database, string authDatabase, string catalog, string collection, BsonDocument selector, BsonDocument update)
    {
      database = this.ResolveDatabase(database, authDatabase);
      if (MongoHelper.PX(catalog))
      {
        catalog = database;
      }
      OpRequest request = OpRequest.CreateUpdate(catalog, collection, selector, update, this.options);
      // Writes pass false to SendRequest and ignore its return, whereas queries pass true and
      // check the reply for null.
      this.session.SendRequest(request, false);
    }

    public void SendInsert(string database, string authDatabase, string catalog, string collection, BsonDocument[] documents)
    {
      database = this.ResolveDatabase(database, authDatabase);
      if (MongoHelper.PX(catalog))
      {
        catalog = database;
      }
      OpRequest request = OpRequest.CreateInsert(catalog, collection, documents, this.options);
      this.session.SendRequest(request, false);
    }

    public void SendDelete(string database, string authDatabase, string catalog, string collection, BsonDocument selector)
    {
      database = this.ResolveDatabase(database, authDatabase);
      if (MongoHelper.PX(catalog))
      {
        catalog = database;
      }
      OpRequest request = OpRequest.CreateDelete(catalog, collection, selector, this.options);
      this.session.SendRequest(request, false);
    }

    /// <summary>
    /// Returns the database that holds the data but authenticates against authDatabase when one is
    /// given: database "sales" with authDatabase "admin" returns "sales" and authenticates to
    /// "admin". A null database falls back to the session's database, and with neither set it
    /// throws DatabaseEmpty.
    /// </summary>
    private string ResolveDatabase(string database, string authDatabase)
    {
      string result = database ?? this.session.GetDatabase();
      if (!MongoHelper.PX(authDatabase))
      {
        database = authDatabase;
      }
      if (database == null)
      {
        database = this.session.GetDatabase();
        result = database;
      }
      if (database == null)
      {
        throw new MongoBsonException(ErrorMessages.DatabaseEmpty);
      }
      this.session.Authenticate(database);
      return result;
    }
  }
}
