/*
 * Lists the collection names of a database in one of two ways, chosen by the session's wire
 * version. From version 3 on, it sends a listCollections command and reads the names from the
 * reply's cursor first batch. Below that, it queries the SystemNamespaces collection and strips
 * the database prefix from each namespace. Each name is reported under the key "name" declared in
 * Describe.
 */
using System;

namespace App.CertificateSelection
{
  internal class ListCollectionsCommand : ConnectionBase, ServiceOperation
  {
    public string Describe()
    {
      string text = "<rsb:info desc='Lists the collections in the database.'><input name='server' desc='The server address' required='true' default='127.0.0.1' /><input name='port' desc='The server port' default='27017' /><input name='timeout' desc='TBD.' default='30' /><input name='user' desc='The username for authentication' /><input name='password' desc='The password for authentication' /><input name='database' desc='The database name' required='true' /><output name='name' desc='The name of the collection.' /></rsb:info>";
      return text;
    }

    public void Execute(ExecutionContext context)
    {
      InitializeLogging(context);
      string database = context.Of("database");
      string authDatabase = context.Of("authdatabase");
      string catalog = context.Of("mongodbcatalog");
      bool slaveOk = MongoHelper.s(context.Of("slaveok"), false);
      Log("operation: Listcollections");
      Log("database: " + database);
      FlushLog();
      ServerSession session = GetOrCreateConnection(context);
      CommandRunner runner = new CommandRunner(session);
      QueryResult result;
      // Wire version 3 is the cut-off between the two paths; result.Tag is not read on either
      // path, so only the documents of this one reply are listed.
      if (session.GetWireVersion() >= 3)
      {
        BsonDocument command = new BsonDocument();
        command.AppendDouble("listCollections", 1.0);
        result = runner.Execute(database, authDatabase, catalog, "$cmd", command, null, 0, -1, null, slaveOk);
        this.WriteCursorResults(context, result.Documents);
        return;
      }
      result = runner.ExecuteSimple(database, authDatabase, catalog, AuthCommands.SystemNamespaces, slaveOk);
      this.WriteNamespaceResults(context, result.Documents);
    }

    /// <summary>
    /// Returns the name after the database prefix, or null to skip it: "shop.orders" gives
    /// "orders"; "shop.system.indexes" gives null when skipSystem is set; "shop.orders.$_id_" gives
    /// null because its last part starts with "$"; text without a dot, an empty string or a
    /// non-string value also gives null.
    /// </summary>
    private static string GetCollectionName(object value, bool skipSystem)
    {
      if (value is string)
      {
        string text = (string)value;
        if (text != null && text.Length > 0)
        {
          string[] parts = text.Split(new char[] { '.' });
          if (parts.Length > 1)
          {
            // The system check looks only at the part right after the database name, and ignores
            // case.
            if (skipSystem && parts[1].ToLower().Equals("system"))
            {
              return null;
            }
            if (parts[parts.Length - 1].StartsWith("$"))
            {
              return null;
            }
            // The part after the first dot is kept, so "db.a.b" yields "a.b".
            return text.Substring(text.IndexOf('.') + 1);
          }
        }
      }
      return null;
    }

    private void WriteNamespaceResults(ExecutionContext context, ResultList<BsonDocument> documents)
    {
      int index = 0;
      while (index < documents.X())
      {
        BsonDocument document = documents.F(index);
        // Namespaces whose name GetCollectionName rejects are left out rather than reported as
        // empty.
        string name = ListCollectionsCommand.GetCollectionName(document.GetValue("name"), true);
        if (name != null)
        {
          context.PL("name", name);
          context.ON();
        }
        index++;
      }
    }

    private void WriteCursorResults(ExecutionContext context, ResultList<BsonDocument> documents)
    {
      int index = 0;
      while (index < documents.X())
      {
        BsonDocument response = documents.F(index);
        // The OK value is cast directly to double, so it has to be present and boxed as a double.
        double ok = (double)response.GetValue("OK");
        if (ok == 1.0)
        {
          BsonDocument cursor = (BsonDocument)response.GetValue("cursor");
          if (cursor != null)
          {
            BsonArray batch = (BsonArray)cursor.GetValue("FIRSTBATCH");
            if (batch != null)
            {
              int itemIndex = 0;
              while (itemIndex < batch.Count())
              {
                // Batch items that are null or have an empty NAME are skipped; a reply without a
                // cursor or batch lists nothing.
                BsonDocument item = (BsonDocument)batch.GetValueAt(itemIndex);
                if (item != null)
                {
                  string name = (string)item.GetValue("NAME");
                  if (name != null && name.Length > 0)
                  {
                    context.PL("name", name);
                    context.ON();
                  }
                }
                itemIndex++;
              }
            }
          }
        }
        else
        {
          this.CheckResponse(response, true);
        }
        index++;
      }
    }
  }
}
