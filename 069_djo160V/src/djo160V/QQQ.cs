using System;

namespace djo160V
{
	/// <summary> ODBC statement. </summary>
	abstract class QQQ
	{
		protected internal byte[] cot = null;
		protected internal short[] v = null;
		protected internal byte[] U = null;
		protected internal byte[] i = null;
		protected internal bool[] cou = null;

		/// <summary>
		/// ODBC prepare.
		/// </summary>
		public abstract void gD(QjK connection, QTg statement, object[] parameters);

		/// <summary> super class constructor() </summary>
		protected internal QQQ()
			: base()
		{
		}

		/// <summary> Close this statement. </summary>
		public virtual void P()
		{
		}

		/// <summary> Execute command. </summary>
		/// <data> connection = Connection object used to execute command. </data>
		protected internal virtual void B(QjK connection, QQj rows, short command, bool batched)
		{
			QjQ buffer = new QjQ();
			try
			{
				// When the rows stop on a pending batch, the completion is left to that batch.
				// This prevents it from being sent twice.
				int rowCount = s(connection, rows, buffer, batched);
				if (!connection.XA())
				{
					p(connection, buffer, command, rowCount);
				}
			}
			catch (System.Exception ex)
			{
				throw new QTw(16, jOQ.u(ex));
			}
		}

		/// <summary> Send the completion of a command. </summary>
		/// <data> connection = Connection object used to execute command. </data>
		/// <data> buffer = ExternalBuffer.</data>
		protected internal virtual void p(QjK connection, QjQ buffer, short command, int rowCount)
		{
			long version = connection.Xk();
			// Flushes the buffered data first, then sends the completion in a packet marked with
			// status 3 as the last one.
			H(connection, 4, buffer, false);
			QTd.x(buffer, version, 16, command, rowCount);
			H(connection, 4, buffer, true);
		}

		/// <summary> Send metadata and rows. </summary>
		/// <data> connection = Connection object used to execute command. </data>
		/// <data> buffer = ExternalBuffer.</data>
		/// <return> returns number of rows fetched. </return>
		protected internal virtual int s(QjK connection, QQj rows, QjQ buffer, bool batched)
		{
			int rowCount = 0;
			try
			{
				// Clears any earlier batch, so a new result set always starts unbatched.
				connection.Xr(null);
				N(connection, rows, buffer);
				rowCount = W(connection, rows, buffer, batched);
				if (!connection.XA())
				{
					F(connection, 4, buffer, 0);
				}
			}
			catch (System.Exception ex)
			{
				throw new QTw(16, jOQ.u(ex));
			}
			return rowCount;
		}
		protected internal virtual int W(QjK connection, QQj rows, QjQ buffer, bool batched)
		{
			long version = connection.Xk();
			Qjd collation = connection.XD();
			int rowCount = 0;
			int columnCount = rows.Xr();
			bool pending = false;
			QjZ batch = connection.XM();
			try
			{
				while (rows.Xv())
				{
					// Each row begins with token 209, followed by the values encoded with the
					// column types captured in N().
					buffer.a(209);
					for (int column = 0; column < columnCount; column++)
					{
						object value = rows.Xv(column);
						QTd.g(buffer, version, cot[column], collation, (int)v[column], U[column], i[column], value);
					}
					rowCount++;
					if (batched)
					{
						// In batched mode a true return means the client cannot take more yet. The
						// loop stops and records the count so F() can resume later.
						pending = K(connection, (short)4, buffer, 0);
						if (pending)
						{
							if (batch != null)
							{
								batch.K(rowCount);
							}
							else
							{
								connection.Xr(new QjZ(this, rows, rowCount));
							}
							break;
						}
					}
					else
					{
						F(connection, 4, buffer, 0);
					}
				}
			}
			catch (System.Exception ex)
			{
				throw new QTw(16, jOQ.u(ex));
			}
			// Once a resumed batch drains completely, its completion is sent and the batch is
			// cleared.
			if (!pending && batch != null)
			{
				batch.l(connection);
				connection.Xr(null);
			}
			return rowCount;
		}

		/// <summary> Send ODBC metadata build from TDS Columns to client. </summary>
		/// <data> buffer = ExternalBuffer.</data>
		protected internal void N(QjK connection, QQj rows, QjQ buffer)
		{
			long version = connection.Xk();
			Qjd collation = connection.XD();
			int count = rows.Xr();
			// The per-column type arrays are kept for W(), so N() must run before W() on the same
			// statement.
			cot = new byte[count];
			v = new short[count];
			U = new byte[count];
			i = new byte[count];
			cou = new bool[count];
			buffer.a(129);
			buffer.s(count);
			QQV column = new QQV();
			QjT tableName = rows.Xb();
			string[] nameParts = tableName == null ? null : tableName.P();
			for (int index = 0; index < count; index++)
			{
				short flags = 0;
				rows.UE(index, column);
				// The flag bits are set as follows: 1 for case sensitive, 4 for unsigned, 16 for
				// auto increment.
				if (column.R)
				{
					flags |= 1;
				}
				if (!column.b)
				{
					flags |= 4;
				}
				if (column.L)
				{
					flags |= 16;
				}
				QTd.P(buffer, version, nameParts, column.a, 0, column.y, (short)column.N, (byte)column.V, (byte)column.X, flags, collation);
				cot[index] = column.y;
				v[index] = (short)column.N;
				U[index] = (byte)column.V;
				i[index] = (byte)column.X;
				cou[index] = column.L;
				H(connection, 4, buffer, false);
			}
		}

		/// <summary> Send a data package to client. </summary>
		/// <note> Only for internal use. </note>
		internal static bool K(QjK connection, short packetType, QjQ buffer, int status)
		{
			bool pending = connection.gk(packetType, buffer.e(), status);
			buffer.I();
			return pending;
		}

		/// <summary> Send a data package to client. </summary>
		/// <note> Only for internal use. </note>
		internal static void F(QjK connection, short packetType, QjQ buffer, int status)
		{
			connection.gS(packetType, buffer.e(), status);
			buffer.I();
		}

		/// <summary>   Send a data package to client. </summary>
		/// <note> Only for internal use. </note>
		internal static void H(QjK connection, short packetType, QjQ buffer, bool last)
		{
			connection.gS(packetType, buffer.e(), last ? 3 : 0);
			buffer.I();
		}

		/// <summary>   Returns a new statement which has been created on the specified
		///		  connection and prepared with the specified SQL statement. </summary>        
		/// <note> Only for internal use.
		/// </note>
		internal QQR K(QjK connection, QTg query, int mode, gB context, int[] affected)
		{
			QQR prepared = l(connection, query, mode, context, affected, null);
			return prepared;
		}

		/// <summary> Returns a new statement which has been created on the specified connection
		///	   and prepared with the specified SQL statement and parameters. </summary>
		internal QQR l(QjK connection, QTg query, int mode, gB context, int[] affected, jXM<EF> parameters)
		{
			ER result;
			string sql;
			UT tree;
			bool supportsSchema;
			string alias;
			sd table;
			QjT tableName;
			string qualifiedName, openQuote, closeQuote;
			UZ parsed;
			Es scope;
			Fd command;
			QQR prepared;
			try
			{
				sql = null;
				tree = query.u();
				if (tree != null)
				{
					// With schema names enabled, the table and its alias are re-keyed under
					// "schema.table", so the generated SQL uses the qualified name.
					supportsSchema = jFB.y.y("SupportSchemaName");
					if (supportsSchema)
					{
						alias = tree.bbq.P(tree.bbs);
						tree.bbq.a(tree.bbs);
						table = tree.T.P(tree.E.F);
						tree.T.a(tree.E.F);
						tableName = QTg.e(tree.E.F);
						qualifiedName = tableName.cnt + "." + tableName.Y;
						tree.bbs = qualifiedName;
						tree.E.F = qualifiedName;
						tree.bbq.u(qualifiedName, alias);
						tree.T.u(qualifiedName, table);
					}
					openQuote = jFB.y.K("IdentifierOpenQuote");
					closeQuote = jFB.y.K("IdentifierCloseQuote");
					// Quoted generation is used only when both quotes are configured. Otherwise
					// the tree's plain text is used.
					if (!(jnO.Oa(openQuote) || jnO.Oa(closeQuote)))
					{
						sql = tree.UA(new Ls(openQuote + "{0}" + closeQuote, "@", true, false, true, false, false));
					}
					else
					{
						sql = tree.c();
					}
				}
				else
				{
					sql = query.d();
				}
				parsed = UZ.a(sql);
				scope = new Es();
				scope.R(context);
				scope.H(1);
				scope.V(parsed);
				command = new Fd(context);
				command.ayv = scope;
				command.L = mode;
				command.O = scope.N();
				command.N(parameters);
				result = command.x(parsed);
				// The affected-row count is written back only when the caller supplies a non-empty
				// array.
				if (affected != null && affected.Length > 0)
				{
					affected[0] = command.ayw[0];
				}
				prepared = new QQR(query.u(), result, connection.Xk());
			}
			catch (System.Exception ex)
			{
				throw new QTw(15, jOQ.u(ex));
			}
			return prepared;
		}
	}
}
