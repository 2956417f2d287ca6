/*
 * Infers a schema from sample documents. Execute reads the options and queries up to sampling
 * documents from the collection. WriteKeys then reports, for each key, the type name seen most
 * often. Without flattenobjects, only top-level keys count; with it, CollectKeys walks embedded
 * documents and arrays, building underscore-joined key names, dot-joined paths and the top-level
 * root of each key. Arrays are walked only as far as flattenarrays allows, either as one number
 * for all arrays or as per-array limits.
 */
using System;

namespace App.CertificateSelection
{
  internal class ListKeysCommand : ConnectionBase, ServiceOperation
  {
    public string Describe()
    {
      string text = "<rsb:info desc='Lists the keys in the collection.'><input name='server' desc='The server address' required='true' default='127.0.0.1' /><input name='port' desc='The server port' default='27017' /><input name='timeout' desc='TBD.' default='30' /><input name='user' desc='The username for authentication' /><input name='password' desc='The password for authentication' /><input name='database' desc='The database name' required='true' /><input name='collection' desc='The collection name.' required='true' /><input name='sampling' desc='The number of sampling rows to determinate the type.' required='true' default='100' /><output name='keyname' desc='The name of the key.' /><output name='datatype' desc='The data type of the column.' /></rsb:info>";
      return text;
    }

    public void Execute(ExecutionContext context)
    {
      InitializeLogging(context);
      string database = context.Of("database");
      string authDatabase = context.Of("authdatabase");
      string catalog = context.Of("mongodbcatalog");
      string collection = context.Of("collection");
      int sampling = ConnectionBase.GetIntOption(context, "sampling", 100);
      bool slaveOk = MongoHelper.s(context.Of("slaveok"), false);
      bool flattenObjects = MongoHelper.s(context.Of("flattenobjects"), false);
      string readPreference = context.Of("readpreference");
      string flattenArrays = context.Of("flattenarrays");
      // For flattenarrays, a missing or blank value gives 0. Text that MongoHelper.t accepts
      // becomes the single limit for all arrays. When t throws, the text goes to
      // ParseFlattenArrayOptions for per-array limits, and arrayLimit stays 0.
      int arrayLimit = 0;
      ElementDictionary arrayLimits = null;
      if (flattenArrays == null)
      {
        arrayLimit = 0;
      }
      else
      {
        flattenArrays = flattenArrays.Trim();
        if (flattenArrays.Length == 0)
        {
          arrayLimit = 0;
        }
        else
        {
          try
          {
            arrayLimit = MongoHelper.t(flattenArrays, 0);
          }
          catch (Exception)
          {
            arrayLimits = ConnectionBase.ParseFlattenArrayOptions(flattenArrays);
          }
        }
      }
      this.Log("operation: listkeys");
      this.Log("database: " + database);
      this.Log("collection: " + collection);
      this.Log("sampling: " + sampling);
      this.FlushLog();
      ServerSession session = this.GetOrCreateConnection(context);
      CommandRunner runner = new CommandRunner(session);
      // With a read preference, the query becomes {$query: {}, $readPreference: {mode: value}}
      // after ValidateReadPreference; otherwise it is the empty document.
      BsonDocument query = BsonDocument.Empty;
      if (!MongoHelper.PX(readPreference))
      {
        ConnectionBase.ValidateReadPreference(readPreference);
        BsonDocument mode = new BsonDocument();
        mode.AppendString("mode", readPreference);
        query.AppendDocument("$query", new BsonDocument());
        query.AppendDocument("$readPreference", mode);
      }
      // sampling (default 100) is passed as the query limit, and only this one reply is examined.
      QueryResult result = runner.Execute(database, authDatabase, catalog, collection, query, null, 0, sampling, null, slaveOk);
      this.WriteKeys(context, result.Documents, flattenObjects, arrayLimit, arrayLimits);
      // This second flush writes out the key lines that WriteKeys logged.
      this.FlushLog();
    }

    /// <summary>
    /// Records every key of document into typeCounts, which maps each name to a dictionary of type
    /// name to count. It appends name, root and path to the three parallel lists only the first
    /// time a name is seen, so the lists keep first-seen order and the root and path of that first
    /// sighting. Element type 3, which WriteValue writes as BsonDocument, is not recorded itself
    /// but is descended into. Type 4, written as BsonArray, is recorded and then descended into,
    /// unless the current document is itself type 4.
    /// </summary>
    private void CollectKeys(BsonDocument document, string rootElement, string namePrefix, string pathPrefix, ElementDictionary typeCounts, ElementList names, ElementList roots, ElementList paths, int arrayLimit, ElementDictionary arrayLimits)
    {
      int count = document.Count();
      // When s() reports 4, the type code WriteValue writes as BsonArray, the element count is cut
      // down. With per-array limits, looked up by the array's flattened name, an array absent from
      // them gets 0 elements; otherwise its own limit applies. With a single arrayLimit of 2 on a
      // five-element array, elements 0 and 1 are visited, while -1 or any value of 5 or more keeps
      // all five. With the default arrayLimit of 0, array contents are skipped.
      if (document.s() == 4)
      {
        if (arrayLimits != null)
        {
          if (arrayLimits.ContainsKey(namePrefix))
          {
            int limit = MongoHelper.Pl((string)arrayLimits.k(namePrefix));
            if (!(limit >= document.Count() || limit == -1))
            {
              count = limit;
            }
          }
          else
          {
            count = 0;
          }
        }
        else
        {
          if (!(arrayLimit >= document.Count() || arrayLimit == -1))
          {
            count = arrayLimit;
          }
        }
      }
      int index = 0;
      while (index < count)
      {
        BsonElement element = document.GetElementAt(index);
        if (element != null)
        {
          string name;
          if (!MongoHelper.PX(namePrefix))
          {
            // Nested names join with "_" and paths with ".", so in {a: {b: 1}} the inner key gets
            // name "a_b", path "a.b" and root "a", while top-level keys keep a null root.
            name = namePrefix + "_" + element.GetName();
          }
          else
          {
            name = element.GetName();
          }
          string path;
          if (!MongoHelper.PX(pathPrefix))
          {
            path = pathPrefix + "." + element.GetName();
          }
          else
          {
            path = element.GetName();
          }
          int type = element.GetElementType();
          if (type != 3)
          {
            string typeName = element.GetTypeName();
            ElementDictionary counts;
            if (typeCounts.ContainsKey(name))
            {
              counts = (ElementDictionary)typeCounts.k(name);
              int seen = 0;
              if (counts.ContainsKey(typeName))
              {
                seen = (int)counts.k(typeName);
              }
              // Counts are keyed by the flattened name, so the same key in several sampled
              // documents adds to one tally per type.
              counts.C(typeName, ++seen);
            }
            else
            {
              counts = new ElementDictionary();
              counts.C(typeName, 1);
              typeCounts.C(name, counts);
              names.Add(name);
              roots.Add(rootElement);
              paths.Add(path);
            }
            // Arrays that sit directly inside arrays are recorded but not descended into, because
            // the recursion requires the current document not to be type 4.
            if (type == 4 && document.s() != 4)
            {
              this.CollectKeys((BsonDocument)element.GetValue(), rootElement == null ? name : rootElement, name, path, typeCounts, names, roots, paths, arrayLimit, arrayLimits);
            }
          }
          else
          {
            this.CollectKeys((BsonDocument)element.GetValue(), rootElement == null ? name : rootElement, name, path, typeCounts, names, roots, paths, arrayLimit, arrayLimits);
          }
        }
        index++;
      }
    }

    private void WriteKeys(ExecutionContext context, ResultList<BsonDocument> documents, bool flattenObjects, int arrayLimit, ElementDictionary arrayLimits)
    {
      // With no sampled documents, a single _id key is reported with the type name of code 7, the
      // code WriteValue writes as BsonObjectId.
      if (documents.X() == 0)
      {
        context.PL("columnbsonpath", "_id");
        context.PL("keyname", "_id");
        context.PL("datatype", BsonValue.GetTypeName(7));
        this.Log("columnbsonpath: _id");
        this.Log("keyname: _id");
        this.Log("datatype: " + BsonValue.GetTypeName(7));
        context.ON();
        return;
      }
      if (flattenObjects)
      {
        ElementDictionary typeCounts = new ElementDictionary();
        ElementList names = new ElementList();
        ElementList roots = new ElementList();
        ElementList paths = new ElementList();
        int documentIndex = 0;
        while (documentIndex < documents.X())
        {
          // Every sampled document starts with a null root and empty prefixes and shares one set
          // of counts and lists, so keys repeated across documents merge.
          this.CollectKeys(documents.F(documentIndex), null, "", "", typeCounts, names, roots, paths, arrayLimit, arrayLimits);
          documentIndex++;
        }
        int keyIndex = 0;
        while (keyIndex < names.U())
        {
          string name = (string)names.q(keyIndex);
          string root = (string)roots.q(keyIndex);
          string path = (string)paths.q(keyIndex);
          ElementDictionary counts = (ElementDictionary)typeCounts.k(name);
          if (counts != null)
          {
            KeyEnumerator types = counts.R();
            string bestType = null;
            int bestCount = 0;
            while (types.gD())
            {
              string type = (string)types.gv();
              int typeCount = (int)counts.k(type);
              // The most frequent type wins, e.g. counts {A: 3, B: 1} report A. Only a strictly
              // larger count replaces the current choice, so on a tie the type enumerated first is
              // kept.
              if (typeCount > bestCount)
              {
                bestCount = typeCount;
                bestType = type;
              }
            }
            if (bestType != null)
            {
              context.PL("columnbsonpath", path);
              context.PL("rootelement", root);
              context.PL("keyname", name);
              context.PL("datatype", bestType);
              this.Log("columnbsonpath:" + path);
              this.Log("rootelement:" + root);
              this.Log("keyname: " + name);
              this.Log("datatype: " + bestType);
              context.ON();
            }
          }
          keyIndex++;
        }
        return;
      }
      // Without flattening, only top-level elements are counted. An embedded document or array is
      // reported as one key with its own type name, and the column path is just the key name, with
      // no root element.
      ElementDictionary keyCounts = new ElementDictionary();
      ElementList keyNames = new ElementList();
      int rowIndex = 0;
      while (rowIndex < documents.X())
      {
        BsonDocument document = documents.F(rowIndex);
        int elementIndex = 0;
        while (elementIndex < document.Count())
        {
          BsonElement element = document.GetElementAt(elementIndex);
          if (element != null)
          {
            string name = element.GetName();
            string typeName = element.GetTypeName();
            ElementDictionary counts;
            if (keyCounts.ContainsKey(name))
            {
              counts = (ElementDictionary)keyCounts.k(name);
              int seen = 0;
              if (counts.ContainsKey(typeName))
              {
                seen = (int)counts.k(typeName);
              }
              counts.C(typeName, ++seen);
            }
            else
            {
              counts = new ElementDictionary();
              counts.C(typeName, 1);
              keyCounts.C(name, counts);
              keyNames.Add(name);
            }
          }
          elementIndex++;
        }
        rowIndex++;
      }
      int nameIndex = 0;
      while (nameIndex < keyNames.U())
      {
        string name = (string)keyNames.q(nameIndex);
        ElementDictionary counts = (ElementDictionary)keyCounts.k(name);
        if (counts != null)
        {
          KeyEnumerator types = counts.R();
          string bestType = null;
          int bestCount = 0;
          while (types.gD())
          {
            string type = (string)types.gv();
            int typeCount = (int)counts.k(type);
            if (typeCount > bestCount)
            {
              bestCount = typeCount;
              bestType = type;
            }
          }
          if (bestType != null)
          {
            context.PL("columnbsonpath", name);
            context.PL("keyname", name);
            context.PL("datatype", bestType);
            this.Log("columnbsonpath: " + name);
            this.Log("keyname: " + name);
            this.Log("datatype: " + bestType);
            context.ON();
          }
        }
        nameIndex++;
      }
    }
  }
}
