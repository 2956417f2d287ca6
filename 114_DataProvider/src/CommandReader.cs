/*
 * Samples documents from a collection. It sends a find command whose offset comes from
 * QueryExecutor2.GetPendingCount and whose limit is Settings.RowScanDepth. A BufferedChannel is
 * registered with the connection's ReplyAssembler under the request id. The reply header is read,
 * the remaining bytes are fed into a QueryTreeBuilder until the channel reports -1, and the id is
 * unregistered. The children of cursor.firstBatch in the first parsed document are returned
 * through FetchResults.
 */
namespace DataProvider
{
	using System;

	/// <summary>
	/// A class for building the Collection schema from the raw binary
	/// docment received on the wire.
	/// </summary>
	internal sealed class CommandReader : CommandBase
	{
		protected internal readonly MongoConnection2 Connection;
		protected internal readonly string Database;
		protected internal readonly string Collection;
		protected internal readonly ConnectionSettings Settings;
		protected internal readonly ReplyAssembler Tracker;
		/// <summary>
		/// The column list placed on the find command. The three-argument constructor supplies an
		/// empty one.
		/// </summary>
		protected internal readonly Collection<ColumnDefinition> Context;

		protected internal CommandReader(MongoConnection2 conn, string db, string collname) : this(conn, db, collname, new Collection<ColumnDefinition>())
		{
		}

		/// <summary>
		/// Scratch buffer that FeedParser reuses for every chunk read from the channel.
		/// </summary>
		protected internal readonly byte[] readBuffer = new byte[4096];

		protected internal CommandReader(MongoConnection2 conn, string db, string collname, Collection<ColumnDefinition> storage)
		{
			Connection = conn;
			Database = db;
			Context = storage;
			Collection = collname;
			Settings = conn.GetSettings();
			Tracker = conn.GetContext();
		}

		/// <summary>
		/// A method to retrieve all the column descriptors for a specific 
		/// document collection.
		/// </summary>
		private ItemList<QueryNode> ReadCollectionSchema()
		{
			// ic becomes the offset and RowScanDepth the limit, so the sample skips ic documents
			// and asks for up to RowScanDepth of them.
			int ic = QueryExecutor2.GetPendingCount(Connection, Settings, Database, Collection);
	        int requestid = Connection.NextRequestId();

	        SelectStatement commandObj = new SelectStatement((DialectOptions) null);

			commandObj.SetColumns(Context);
			commandObj.SetTable(new TableRef(Collection));
			((SourceNode2) commandObj).SetLimit(new BindingExpression(new SqlValue(ValueKind.Number, "" + Settings.RowScanDepth)));
			commandObj.SetOffset((TableSource) new BindingExpression(new SqlValue(ValueKind.Number, "" + ic)));
	        QueryTranslatorBase commandSeq = new FindCommand(null, Settings);

			commandSeq.Initialize(commandObj);
	        byte[] qcmd = MessageFactory.BuildQueryMessage(requestid, Database, MessageFactory.CommandCollection, commandSeq.GetOpeningBytes(), commandSeq.GetClosingBytes(), 0, -1, false);
	        BufferedChannel tinbuf = BufferedChannel.Create(1);

	        // The channel is registered under requestid before the message is sent, so it already
	        // exists when the reply for that id arrives.
	        Tracker.Register(requestid, tinbuf);
	        Connection.Send(qcmd);
	        ResponseHeader rdr = ResponseHeader.ReadHeader(tinbuf, requestid);
	        QueryTreeBuilder hdlr = new QueryTreeBuilder((BsonCallbacks) null);

			FeedParser(tinbuf, hdlr);
	        // Unregisters using the id carried by the parsed header's source.
	        Tracker.Unregister(rdr.GetSource().GetId());
	        PathNode cursoratom = PathNode.ParseDotted("cursor.firstBatch", "cursor.firstBatch");
	        // Only the first top-level parsed document is searched. If it has no
	        // cursor.firstBatch, an empty list is returned instead of null.
	        QueryNode cursor = NodeValueHelpers.FindMatchingNode(hdlr.GetChildren().Get(0), cursoratom);
	        ItemList<QueryNode> res;

	        if (cursor != null)
	        {
		        ClearParentLinks(cursor);
		        res = cursor.Children;
	        } else {
	            res = new ItemList<QueryNode>();
	        }
	        return res;
		}

		/// <summary>
		/// Remove the backward links.
		/// </summary>
		private static void ClearParentLinks(QueryNode root)
		{
			if (null == root)
			{
				return;
			}
			// Clears Parent on the root, its children and their children only. Nodes three or more
			// levels below the root keep their links.
			root.Parent = null;
			foreach (QueryNode child in root.Children.Iterate())
			{
				child.Parent = null;
				foreach (QueryNode kid in child.Children.Iterate())
				{
					kid.Parent = null;
				}
			}
		}

		/// <summary>
		/// A public function to retrieve all the column descriptors for a specific 
		/// document collection.
		/// </summary>
		public ItemList<QueryNode> FetchResults()
		{
			return ReadCollectionSchema();
		}

		/// <summary>
		/// The internal import document loop to process all upstream batches coming
		/// in from the server.
		/// </summary>
		private void FeedParser(BufferedChannel buf, QueryTreeBuilder hdlr)
		{
			// Loops until the channel returns -1. A zero-length read feeds nothing and reads
			// again. Any parser exception is rethrown as a DataAccessException tagged
			// "feedData2Parser".
			while (true)
			{
				int len = buf.Read(readBuffer);

				if (len > 0)
				{
					try
					{
						hdlr.Feed(readBuffer, 0, len);
					}
					catch (Exception e)
					{
						throw new DataAccessException("feedData2Parser", NameUtil.GetMessage(e));
					}
				}
				if (-1 == len)
				{
					break;
				}
			}
		}
	}


}
