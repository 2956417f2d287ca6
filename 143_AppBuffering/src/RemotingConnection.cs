namespace App.Buffering
{
	using System;
	using System.Net.Sockets;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// The real processor of the service daemon.
	/// </summary>
	internal sealed class RemotingConnection : ServerConnection
	{
		/// <summary>
		/// Each connection has its own pool, so pooled data-source connections are not shared
		/// between client connections.
		/// </summary>
		private ConnectionPool connectionPool = new ConnectionPool();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="server"></param>
		/// <param name="client"></param>
		/// <param name="connectRAddr"></param>
		public RemotingConnection(ServerOptions server, Socket client, string connectRAddr) : base(server, client, connectRAddr)
		{
		}

		/// <summary>
		/// Gets the tables from the database of the connection.
		/// </summary>
		/// <param name="schemaDB">The name of the database.</param>
		/// <param name="connString">The connection string.</param>
		/// <returns>The list that contains the tables of the database, the TABLE_TYPE field indicates whether the table is a view.</returns>
		public ObjectList GetTables(string schemaDB, string connString)
		{
			try
			{
				// Every exception here, including a failure to get the pooled connection, is
				// wrapped into a protocol exception with code 2.
				ISchemaSource conn = GetInternalConnection(schemaDB, connString);
				ObjectList dt = new ObjectList();
				IList<SchemaRow> tl = conn.Ip(null);

				foreach (SchemaRow t in tl)
				{
					string type = t.cn("type");

					// Any type other than VIEW, or a missing type, is reported as BASE TABLE.
					if (type != null && StringComparer.a(type, "VIEW"))
					{
						t.Oi("TABLE_TYPE", "VIEW");
					}
					else
					{
						t.Oi("TABLE_TYPE", "BASE TABLE");
					}

					dt.Add(t);
				}

				return dt;
			}
			catch (Exception e)
			{
				throw new RemotingProtocolException(2, ConnectionException.V(e));
			}
		}

		/// <summary>
		/// Gets the rows of a schema collection of the database.
		/// </summary>
		/// <param name="schemaDB">The name of the database.</param>
		/// <param name="connString">The connection string.</param>
		/// <param name="collection">The name of the schema collection.</param>
		/// <returns>The list that contains the rows of the schema collection.</returns>
		public ObjectList GetCollection(string schemaDB, string connString, string collection)
		{
			try
			{
				ISchemaSource conn = GetInternalConnection(schemaDB, connString);
				ObjectList result = new ObjectList();
				IList<SchemaRow> rows = conn.IB(collection);

				foreach (SchemaRow row in rows)
				{
					result.Add(row);
				}

				return result;
			}
			catch (Exception e)
			{
				throw new RemotingProtocolException(2, ConnectionException.V(e));
			}
		}

		/// <summary>
		/// Gets the column meta data of the table or view.
		/// </summary>
		/// <param name="schemaDB">The name of the database.</param>
		/// <param name="tablename">The name of the table or view.</param>
		/// <param name="connString">The connection string.</param>
		/// <returns>The list that contains the column meta data of the table or view.</returns>
		public ObjectList GetColumns(string schemaDB, string tablename, string connString)
		{
			try
			{
				ISchemaSource conn = GetInternalConnection(schemaDB, connString);
				// The column listing is requested with no field flags, and the same call is used
				// by GetIndexes.
				IList<SchemaRow> columns = conn.vP(tablename, Ua.FieldFlags.None);
				ObjectList result = new ObjectList();

				foreach (SchemaRow info in columns)
				{
					string column = info.cn("ColumnName");

					// Rows with an empty column name are skipped, so the result can have fewer
					// rows than the source.
					if (!ValueHelper.tq(column))
					{
						string type = info.cn("DataType");
						// The second arguments are defaults, so a missing size is taken as 2000
						// and a missing nullable flag as true.
						int size = ValueHelper.h(info.cn("ColumnSize"), 2000);
						bool nullable = ValueHelper.e(info.cn("IsNullable"), true);
						// With a default of false, a column without an IsKey value is not reported
						// as a primary key.
						bool key = ValueHelper.e(info.cn("IsKey"), false);

						info.Oi("FIELD", column);
						info.Oi("TYPE", TypeMapper.U(type, size, true));
						info.Oi("NULL", nullable ? "YES" : "NO");
						info.Oi("KEY", key ? "PRI" : "NO");
						// DEFAULT, EXTRA, PRIVILEGES and COMMENT are fixed values and are not read
						// from the source.
						info.Oi("DEFAULT", "NULL");
						info.Oi("EXTRA", "");
						info.Oi("PRIVILEGES", "select,insert,update,references");
						info.Oi("COMMENT", "");
						info.Oi("COLUMNSIZE", "" + size);

						result.Add(info);
					}
				}

				return result;
			}
			catch (Exception e)
			{
				throw new RemotingProtocolException(2, ConnectionException.V(e));
			}
		}

		/// <summary>
		/// Gets the indexes of the table.
		/// </summary>
		/// <param name="schemaDB">The name of the database.</param>
		/// <param name="tablename">The name of the table.</param>
		/// <param name="connString">The connection string.</param>
		/// <returns>The list that contains the index meta data of the table.</returns>
		public ObjectList GetIndexes(string schemaDB, string tablename, string connString)
		{
			try
			{
				ISchemaSource conn = GetInternalConnection(schemaDB, connString);
				IList<SchemaRow> columns = conn.vP(tablename, Ua.FieldFlags.None);
				ObjectList result = new ObjectList();
				int count = 0;

				foreach (SchemaRow info in columns)
				{
					string column = info.cn("ColumnName");

					if (!ValueHelper.tq(column))
					{
						bool key = ValueHelper.e(info.cn("IsKey"), false);

						// Only key columns produce index rows. Because a missing IsKey counts as
						// false, such columns produce no index rows.
						if (key)
						{
							bool unique = ValueHelper.e(info.cn("IsUnique"), true);
							IndexRow infox = new IndexRow();

							infox.Oi("TABLE", info.cn("TableName"));
							infox.Oi("NON_UNIQUE", unique ? "0" : "1");
							// Each key column gets its own key name, built from the column name
							// with _UNIQUE added, whether or not the column is unique.
							infox.Oi("KEY_NAME", column + "_UNIQUE");
							// count rises only for key columns, so SEQ_IN_INDEX runs 1, 2, 3 over
							// the key columns in the order they are listed.
							infox.Oi("SEQ_IN_INDEX", "" + (++count));
							infox.Oi("COLUMN_NAME", column);
							infox.Oi("NULL", "");
							infox.Oi("INDEX_TYPE", "BTREE");
							infox.Oi("COMMENT", "");
							infox.Oi("INDEX_COMMENT", "");

							result.Add(infox);
						}
					}
				}

				return result;
			}
			catch (Exception e)
			{
				throw new RemotingProtocolException(2, ConnectionException.V(e));
			}
		}

		/// <summary>
		/// Gets the connection from the pool.
		/// </summary>
		/// <param name="schemaDB">The name of the database.</param>
		/// <param name="str">The connection string.</param>
		/// <returns>The connection.</returns>
		public ISchemaSource GetInternalConnection(string schemaDB, string str)
		{
			try
			{
				return connectionPool.GetPooledConnection(schemaDB, str);
			}
			catch (RemotingException e)
			{
				throw new RemotingProtocolException(2, ConnectionException.V(e));
			}
		}

		/// <summary>
		/// Writes the response to the client.
		/// </summary>
		/// <param name="event">The event.</param>
		/// <param name="buffer">The buffer.</param>
		public override void WriteResponse(int @event, string buffer)
		{
			cpr.a(y(), @event, buffer);
		}

		/// <summary>
		/// Writes the response to the client and closes the pooled connections.
		/// </summary>
		/// <param name="event">The event.</param>
		/// <param name="log">The log.</param>
		public override void WriteResponseAndRelease(int @event, string log)
		{
			cpr.a(y(), @event, log);
			// The response is written before the pooled connections are closed.
			connectionPool.ClearPools();
		}

		/// <summary>
		/// Gets the command handler of the connection.
		/// </summary>
		/// <returns>The command handler.</returns>
		internal override CommandHandler CreateCommandHandler()
		{
			CommandHandler result = new DefaultCommandHandler(this);
			return result;
		}

		/// <summary>
		/// Gets the row handler.
		/// </summary>
		/// <returns>The row handler.</returns>
		internal override RowHandler CreateRowHandler()
		{
			RowHandler result = new DefaultRowHandler(CreateCommandHandler());
			return result;
		}
	}
}
