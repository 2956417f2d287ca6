/*
 * Supplies column metadata and the list of views for a database. Both column reads hand a
 * ChildNodeProvider a command handler, either the preset Handler or a new CommandReader, and then
 * delegate to it. GetProcedures sends a listCollections command, walks its first and following
 * batches through a DocumentCursor, and returns every entry of type VIEW as a TableInfo.
 */
namespace DataProvider
{
	using System;

	/// <summary>
	/// A service class providing a searching result set meta data.
	/// </summary>
	internal sealed class ViewSource : SchemaReader
	{
		private readonly SchemaReader provider;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected internal ViewSource(MongoConnection2 conn, string target) : base(conn, target)
		{
			// Built once and shared by both reads. SetHandler replaces its handler on every call.
			this.provider = new ChildNodeProvider(Context, DatabaseName);
		}

		/// <summary>
		/// An internal method to fetch table columns.
		/// </summary>
		protected internal override ColumnInfo[] ReadRows(string dbname, string tableCiteName)
		{
	        CommandBase importCache;

	        if (this.Handler != null)
	        {
	            importCache = this.Handler;
	        }
	        else
	        {
	            // Without a preset Handler, the reader samples the named collection with an empty
	            // column list.
	            importCache = new CommandReader(this.Context, dbname, tableCiteName);
	        }
	        provider.SetHandler(importCache);
	        ColumnInfo[] f = provider.ReadRows(dbname, tableCiteName);
	        return f;
		}

		/// <summary>
		/// A method to retrieve the columns for the target document.
		/// </summary>
		protected internal override ColumnInfo[] ReadRowsWithFilter(string db, object ids)
		{
	        // ids must be a CacheScope, or the cast throws InvalidCastException.
	        CacheScope metadata = ((CacheScope) ids);
	        CommandBase importCache;

	        if (this.Handler != null)
	        {
	            importCache = this.Handler;
	        }
	        else
	        {
	            // This reader is given the scope's collection name and column list rather than the
	            // tableCiteName form.
	            importCache = new CommandReader(this.Context, db, metadata.GetCollectionName(), metadata.GetColumns());
	        }
	        provider.SetHandler(importCache);
	        ColumnInfo[] f1 = provider.ReadRowsWithFilter(db, ids);

	        return f1;
		}

		/// <summary>
		/// A method to secure the tables.
		/// </summary>
		protected internal override TableInfo[] GetProcedures(string db)
		{
		    // Servers older than 3.4 get an empty array without any query. For example, 3.2 gives
		    // Major 3 and Minor 2 < 4.
		    if (Options.MinServerVersion.Major < 3 || (Options.MinServerVersion.Major == 3 && Options.MinServerVersion.Minor < 4))
		    {
		        return new TableInfo[0];
		    }

			ConnectionInfo ocmd = new ConnectionInfo(db, MessageFactory.CommandCollection, false);
		    ocmd.pendingBytes = MessageFactory.BuildListCollectionsCommand();
		    ocmd.receivedCount = -1;

		    ItemList<string> views = new ItemList<string>();

		    try
		    {
		        PathNode outerlet = PathNode.ParseDotted("cursor.firstBatch", "cursor.firstBatch");
		        PathNode outerlet_next = PathNode.ParseDotted("cursor.nextBatch", "cursor.nextBatch");
		        // Row values are read by position below: 0 is the ok status, 1 and 2 are the error
		        // code and message, 4 is the name and 5 is the type.
		        PathNode[] columns = PathNode.ParseMany(",,,,name,type", ",,,,name,type");
		        PathNode[] cols = PathNode.ParseMany("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
		        MultiPathBuilder converter = new MultiPathBuilder(Options, outerlet, columns, cols);
		        MultiPathBuilder converter_next = new MultiPathBuilder(Options, outerlet_next, columns, cols);
		        RowCursor db2toList = new DocumentCursor(Context, ocmd, converter, converter_next, cols.Length - 1);

		        while (db2toList.Advance())
		        {
			        // A row that fails IsOk is logged with its code and message and skipped, and
			        // the loop goes on.
			        if (!IsOk(db2toList, 0))
			        {
			            this.Context.Log(Messages.Format("Error code: [{0}] - \"{1}\".", new object[] { db2toList.GetValue(1), db2toList.GetValue(2) }), 0);
			        }
			        else
			        {
			            string rtype = (string) db2toList.GetValue(5);

			            // Only entries whose type equals "VIEW" under NameEquals are kept.
			            if (NameUtil.NameEquals("VIEW", rtype))
			            {
				            views.Add((string) db2toList.GetValue(4));
			            }
			        }
		        }
		    }
		    catch (Exception e)
		    {
		        // Any exception is logged, and the views gathered before it are still returned.
		        this.Context.Log(NameUtil.GetMessage(e), 0);
		    }
		    TableInfo[] tables = new TableInfo[views.Count()];

		    for (int n = 0; n < tables.Length; n++)
		    {
			    string viewname = views.Get(n);
			    // Each view becomes a TableInfo carrying this DatabaseName, the db argument, and
			    // type "VIEW".
			    TableInfo table = new TableInfo(this.DatabaseName, db, viewname, "VIEW", null, null, false, null);
	
			    tables[n] = table;
		    }
		    return tables;
		}
	}

}
