using System;
using System.Collections.Generic;

namespace pelnefen
{
	///<summary>
	///A DataAccessor implementation for accessing data via PostgreSql
	///</summary>
	internal class QhZ : hG, hZ, cW
	{

		// the DataProvider instance associated with this PostgreSql data accessor
		private PZ owner;

		// the underlying connection object 
		private QIy nativeCon;

		private Object con_sync = new Object();

		// List of disconnected datasets
		private Ady<Qdx> disconDatasets;
		private int startAt = 0;
		private Qhc rewrite = new Qhc(1);
		private Qhs<QmQ> staticSystemCommands = new Qhs<QmQ>(1);

		///<summary>
		///Constructor
		///</summary>
		///<param name="owner">The DataProvider instance associated with this PostgreSql data accessor</param>
		public QhZ(PZ owner)
		{
			this.owner = owner;
		}

		// Compute intermediate query to return column metadata
		private string GetIntQuery(Asy command_rw, Asy command, bool with_int)
		{
			Asy parsed = command;
			Amx ctx;

			if (with_int)
			{
				// Try to obtain a statement
				QmQ o = new QmQ();
				Qmc context = new Qmc();

				bool supportPrepared = QIy.Q(owner, "");

				if (supportPrepared || parsed.I() != null)
				{
					parsed = Asy.A(parsed.l(), context);
					if (parsed.I() != null)
					{
						throw parsed.I();
					}
				}

				if (parsed.E() == Anr.AsP && hasFuncWithOutputs(parsed.r()))
				{
					context.d();
				}

				Asy parsedcommand = (object)command_rw == (object)command ? (Asy)parsed.XO() : parsed;
				parsed = parsedcommand;

				if (parsed.B() is APy && parsed.B().Xe().W() == 0)
				{
					Ams<AmK[]> pcols = ((APy)parsed.B()).T();
					Ams<AmK[]> uni_cols = new Ams<AmK[]>();
					for (int i = 0; i < pcols.W(); i++)
					{
						AmK[] list = pcols.o(i);
						AmK[] uni_list = new AmK[list.Length];
						for (int j = 0; j < list.Length; j++)
						{
							// Copy object instance
							uni_list[j] = (AmK)list[j].XO();
						}
						uni_cols.Add(uni_list);
					}

					((APy)parsed.B()).m(uni_cols);
				}

				o.V(parsed.B());
				o.m(parsed);

				staticSystemCommands.G(command_rw, o);

				ctx = Amx.Y(context);
			}
			else
			{
				ctx = Amx.d("PgSQL_Int");
			}

			ctx.u(parsed.B());

			return ctx.I();

		}

		// Recursively determine if the input command
		//  has a function call that contains a output var
		private bool hasFuncWithOutputs(AsT node)
		{
			if (node is Asj)
			{
				using (Braretec<AsZ> cits = ((Asj)node).l().o())
				{
					while (cits.MoveNext())
					{
						AsZ col = cits.Current;
						string type = col.m();
						if (QIy.wK(type))
						{
							return true;
						}
					}
				}
			}
			if (node is AsG)
			{
				return
					hasFuncWithOutputs(((AsG)node).J())
					|| hasFuncWithOutputs(((AsG)node).u());
			}

			return false;
		}

		protected internal QIy C()
		{
			lock(con_sync)
			{
				if (nativeCon == null)
				{
					throw new dc("PgsqlDataAccess", "The connection is not open.");
				}
				return nativeCon;
			}
		}
		private void RaiseAccessError(Exception ee)
		{
			throw new dc("PgsqlDataAccess", FuP.Rv(ee));
		}

		internal AeW d(AeW tp, Asy command)
		{
			if (tp.W() > 0)
			{
				AeW ctp = new AeW();

				using (Braretec<AeV> tps = tp.o())
				{
					while (tps.MoveNext())
					{
						AeV param = tps.Current;
						ctp.Add(param);
					}
				}

				tp = ctp;
			}
			if (staticSystemCommands.o(command))
			{
				tp = staticSystemCommands.u(command).G(tp);
			}

			return tp;

		}

		///<summary>
		///Returns true, if currently in an open transaction block
		///</summary>
		public bool kf()
		{
			QIy connection = C();
			try
			{
				return connection.Dw();
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
			return false;
		}
		///<summary>
		///Used to turn the autocommit mode of the data accessor to on or off
		///</summary>
		///<param name="enabled">true to enable autocommit mode, false to turn off autocommit mode</param>
		///<exception cref="dc">If the operation was not successful</exception>
		public void pL(bool enabled)
		{
			QIy connection = C();

			try
			{
				connection.wC(enabled);
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
		}
		public void kv()
		{
			QIy connection = C();

			try
			{
				connection.wI(null);
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
		}
		public void kb()
		{
			QIy connection = C();

			try
			{
				connection.Dy();
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
		}
		public void kj()
		{
			QIy connection = C();

			try
			{
				connection.De();
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
		}
		///<summary>
		///Gets the behavior of the data accessor; always -1
		///</summary>
		public int kq()
		{
			const int behaviour = -1;
			return behaviour;
		}
		///<summary>
		///Sets the behavior of the data accessor; the value is ignored
		///</summary>
		public void pk(int behaviour)
		{
			try
			{
				return;
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}

		}
		///<summary>
		///Used to get a list of catalogs that are in the current data base
		///</summary>
		///<exception cref="dc">If the operation was not successful</exception>
		public virtual ArG[] kR()
		{
			QIy connection = C();
			try
			{
				return connection.Dg();
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
			return new ArG[0];
		}
		///<summary>
		///Gets an array of schemas that are in the current data base
		///</summary>
		///<exception cref="dc">If the operation was not successful</exception>
		public virtual Aeu[] ks(string catalog)
		{
			QIy connection = C();
			try
			{
				return connection.DN();
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
			return new Aeu[0];
		}
		///<summary>
		///Gets the tables and views of the given schema that match the name pattern and types
		///</summary>
		///<exception cref="dc">If the operation was not successful</exception>
		public virtual ATA[] M(string catalog, string schema, string tablenamePattern, string[] types)
		{
			QIy connection = C();
			try
			{
				bool includetable = (types == null) || hP.EE(types, "TABLE", true);
				bool includeview = (types == null) || hP.EE(types, "VIEW", true);
				return connection.m(schema, tablenamePattern, includetable, includeview);
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
			return new ATA[0];
		}
		///<summary>
		///Retrieves an array of views 
		///</summary>
		///<param name="catalog">The Catalog to search into, this search may not be supported by all DBMSes</param>
		///<param name="schema">The Schema to search into, this search may not be supported by all DBMSes</param>
		///<param name="tablenamePattern">The name to match, this search may not be supported by all DBMSes</param>
		///<exception cref="dc">If the operation was not successful</exception>
		public virtual ATA[] yO(string catalog, string schema, string tablenamePattern)
		{
			QIy connection = C();
			try
			{
				return connection.m(schema, tablenamePattern, false, true);
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
			return new ATA[0];
		}
		///<summary>
		///Retrieves table metadata of the given schema and table
		///</summary>
		///<param name="catalog">The Catalog to search into, this search may not be supported by all DBMSes</param>
		///<param name="schema">The Schema to search into, this search may not be supported by all DBMSes</param>
		///<param name="table">The name to match, this search may not be supported by all DBMSes</param>
		///<exception cref="dc">If the operation was not successful</exception>
		public virtual ArO[] z(string catalog, string schema, string table)
		{
			QIy connection = C();
			try
			{
				if (QIy.wK(schema) && !hP.ul(table))
				{
					schema = schema.ToLower();
					table = table.ToLower();
				}
				return connection.F(schema, table);
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
			return new ArO[0];
		}

		///<summary>
		///Gets the table privileges for the given catalog, schema and table name pattern.
		///</summary>
		public AeP[] kL(string catalog, string schema, string tablenamePattern)
		{
			return yG.m(owner, catalog, schema, tablenamePattern);
		}

		///<summary>
		///Gets the table columns for the given schema and table name pattern.
		///</summary>
		///<exception cref="dc">If the operation was not successful</exception>
		public virtual AeO[] kk(string catalog, string schema, string tablenamePattern)
		{
			QIy connection = C();
			try
			{
				if (QIy.wK(schema))
				{
					schema = schema.ToLower();
				}
				return connection.G(schema, tablenamePattern, new FFj<AeO, AeB[]>());
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
			return new AeO[0];
		}
		///<exception cref="dc">If the operation was not successful</exception>
		public AeB[] kp(string catalog, string schema, string columnnamePattern)
		{
			QIy connection = C();
			try
			{
				if (QIy.wK(schema))
				{
					schema = schema.ToLower();
				}
				return connection.A(schema, columnnamePattern);
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
			return new AeB[0];
		}
		public sh yq(string indextablename)
		{
			sh fm = null;
			return fm;
		}
		public sh yf(string foreigntablename)
		{
			sh fm = null;
			return fm;
		}
		///<summary>
		///Gets the stored procedures of the given schema that match the name pattern.
		///</summary>
		public Aed[] g(string catalog, string schema, string proceduerenamePattern, int type)
		{
			Aed[] procs = this.nativeCon.n(schema, proceduerenamePattern, type == 1);
			return procs;
		}
		private QPn CreateQueryPlan(Asy command, AeW actualParams)
		{
			if (command.T() == false)
			{
				return null;
			}
			string sql = command.l();
			if (hP.ul(sql))
			{
				return null;
			}

			string sel = this.nativeCon.Dq() >= 11 ? "CALL " : "SELECT * FROM ";

			Anr stm = command.E();

			if (this.nativeCon.Dv() && command.L == null)
			{
				switch (stm)
				{
					case Anr.AsT:
						{
							QPn cm = QPn.Y(this.nativeCon, command.BM(), actualParams);
							return cm;
						}
					case Anr.AsS:
						{
							QPn cm = QPn.J(this.nativeCon, command.BB(), actualParams);
							return cm;
						}
					case Anr.Ato:
						{
							QPn cm = QPn.T(this.nativeCon, sql, actualParams);
							if (cm != null)
							{
								return cm;
							}
							break;
						}
				}
			}

			if (!(stm == Anr.AsT && !sql.Trim().StartsWith("CALL")))
			{
				switch (stm)
				{
					case Anr.AsS:
					case Anr.AsT:
					case Anr.Ato:
						{
							// Remove a leading CALL, EXECUTE or EXEC and prefix the statement
							// with CALL for back ends of version 11 or greater
							string head = sql.TrimStart();
							if (head.StartsWith("EXECUTE"))
								sql = " " + head.Substring(7);
							else if (head.StartsWith("EXEC"))
								sql = " " + head.Substring(4);
							else if (head.StartsWith("CALL"))
								sql = " " + head.Substring(4);
							sql = sel + sql;

							QPc cm = new QPc(this.nativeCon, sql);
							return cm;

						}
				}
			}
			throw new System.Exception("Unsupported syntax for function call. Please use a SELECT statement.");

		}
		///<summary>
		///Makes command to be executed as a transaction
		///</summary>
		/// <param name="command">Non null TransactionCommand instance</param>
		public TO ki(AeZ command)
		{
			TO cmd = new Qml(owner, command);
			return cmd;
		}
		///<summary>
		///Prepares a data returning command
		///</summary>
		public AeT kz(TO command)
		{

			if (Qsn.D)
			{
				Console.Out.WriteLine(string.Format("PgsqlDataAccess.executeQuery: {0}", ((Qml)command).wM().o().l()));
			}
			QIy connection = C();
			try
			{
				var transCommand = ((Qml)command);
				var tranxCommand = transCommand.wM();
				var command_rw = tranxCommand.o();
				connection.XT(command_rw);
				QPn cm = CreateQueryPlan(command_rw, null);
				if (cm != null && !cm.J())
				{
					return null;
				}

				Asy accesscommand = cm == null ? command_rw : cm.W();

				string query = GetIntQuery(command_rw, accesscommand, true);


				bool ispreparedstatement = accesscommand.E() == Anr.AsP;

				if (staticSystemCommands.o(command_rw))
				{
					connection.wT(true);
				}

				Qmx Q = new Qmx(query, ispreparedstatement, connection, command.ww());

				transCommand.K(Q);
				rewrite.G(command_rw, Q);

				return new QmA((Qml)command, this);
			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
			return null;
		}
		///<summary>
		///Executes a statement that returns data only.
		///</summary>
		///<param name="command">The query command, that is, "SELECT ..."</param>
		///<param name="actualParams">An array of parameters in specific order for the command</param>
		///<param name="behaviour">behavior mask to be used by this command execution</param>
		///<returns>
		///DataSet containing the result of the query
		///</returns>
		///<exception cref="dc">if the operation was not successful</exception>
		public virtual sh kO(TO command, AeW actualParams, int behaviour)
		{

			if (Qsn.D)
			{
				Console.Out.WriteLine(string.Format("PgsqlDataAccess.executeQuery: {0} (behaviour = {1})", ((Qml)command).wM().o().l(), behaviour));
			}
			QIy connection = C();
			try
			{
				var queryCommand = ((Qml)command);
				var qryCommand = queryCommand.wM();
				var command_rw = qryCommand.o();
				connection.XT(command_rw);

				Qmx Q = queryCommand.K();

				if (Q == null && actualParams.W() > 0)
				{
					if (rewrite.o(command_rw))
					{
						Q = rewrite.u(command_rw);
					}

					if (Q == null)
					{
						kz(command);

						Q = queryCommand.K();
					}
				}

				string query = null;
				bool prepared = false;

				Asy accesscommand = null;

				if (Q == null)
				{

					QPn cm = CreateQueryPlan(command_rw, actualParams);
					if (cm != null)
					{
						if (cm.E())
						{
							return cm.u(behaviour);
						}
						else
						{
							accesscommand = cm.W();
						}
					}
					else
					{
						accesscommand = qryCommand.o();
					}
					prepared = accesscommand.E() == Anr.AsP;

					query = accesscommand.l();
					if (command_rw.I() == null && !QIy.Q(owner, ""))
					{
						query = GetIntQuery(command_rw, accesscommand, false);
					}
				}
				else
				{
					prepared = Q.d();
					query = Q.H();
				}

				actualParams = d(actualParams, command_rw);

				if (prepared)
				{
					connection.wT(true); //override autocommit;
				}
				else
				{
					behaviour = 0;
				}
				if (behaviour == 2 || behaviour == 8)
				{
					Qhx m = (Qhx)QIV.F.d(QIV.Vx.Analyzer);
					if (m != null)
					{
						return m.u(command_rw, connection, actualParams, behaviour);
					}
				}

				connection.wI(query);

				if (Q != null)
				{
					Q.x(actualParams, behaviour, true);
					return Q;
				}


				sh rs = connection.v(connection, command.ww(), query, actualParams, behaviour, true, prepared);
				return rs;

			}
			catch (Exception e)
			{
				RaiseAccessError(e);
			}
			return null;
		}

		///<summary>
		///Recovers the PostgreSql database if possible
		///</summary>
		public void kt()
		{
			QIy connection = null;
			try
			{
				connection = new QIy(owner.Oh(), owner, QIy.ddr);

				connection.hv();
			}
			finally
			{
				if (connection != null)
				{
					connection.Q(true);
				}
			}
		}

		///<summary>
		///Connects to the physical PostgreSql database
		///</summary>
		///<exception cref="dc">If an error occurs during connection</exception>
		public void kh()
		{
			lock(con_sync)
			{
				if (nativeCon != null)
				{
					throw new dc("PgsqlDataAccess", "The connection is already open.");
				}
				try
				{
					QIy qcon = new QIy(owner.Oh(), owner, QIy.ddo);

					qcon.hv();

					nativeCon = qcon;
				}
				catch (dc e)
				{
					RaiseAccessError(e);
				}
			}

		}
		///<summary>
		///Closes the PostgreSql connection
		///</summary>
		///<exception cref="dc">If an error occurs during the closing of the connection, the connection will still be closed.</exception>
		public void kD()
		{
			lock(con_sync)
			{
				QIy qcon = nativeCon;
				try
				{
					if (qcon != null)
						qcon.Q(true);
				}
				catch (Exception e)
				{
					RaiseAccessError(e);
				}
				finally
				{
					nativeCon = null;
				}
			}

		}
		///<summary>
		///Cancels the current command execution
		///</summary>
		public void kc()
		{
			CancelCommand(null);
		}

		private void CancelCommand(string v)
		{
			lock(con_sync)
			{
				try
				{
					if (nativeCon != null)
					{
						nativeCon.wV(v);
					}
					rewrite.K();
					staticSystemCommands.K();
				}
				catch (Exception e)
				{
					RaiseAccessError(e);
				}
			}
		}
		public hG ka()
		{
			hG conn = null;
			return conn;
		}
		///<summary>
		///Cancels the execution of the given command
		///</summary>
		public void pp(TO command)
		{
			CancelCommand(command.ww());
		}

		public virtual void pO(Asy mystm)
		{
			kM(mystm, null);
		}

		public virtual void kM(Asy mystm, AeW actualParams)
		{

			if (mystm.L != null)
			{
				throw mystm.L;
			}
			nativeCon.XT(mystm);

			if (disconDatasets == null)
			{
				disconDatasets = new Ady<Qdx>();
			}

			Qdx DC = null;
			using (FrG<Qdx> it = disconDatasets.V())
			{
				while (it.MoveNext())
				{
					Qdx dcc = it.Current;
					if (dcc.m(mystm))
					{
						DC = dcc;
						break;
					}
				}
			}
			var stmType = mystm.E();

			if (!staticSystemCommands.o(mystm))
			{
				if (actualParams != null && actualParams.W() > 0)
				{
					if (stmType != Anr.AsV)
					{
						kz(ki(new AeZ(mystm, 1)));
					}
				}
			}


			if (staticSystemCommands.o(mystm))
			{
				QmQ Q = staticSystemCommands.u(mystm);

				Q.T(actualParams);

				actualParams = Q.G(actualParams);
			}

			Qmx Q1 = null;
			if (rewrite.o(mystm))
			{
				Q1 = rewrite.u(mystm);
			}

			switch (stmType)
			{
				case Anr.AsV:
					{
						if (DC == null)
						{
							if (nativeCon.ck())
							{
								DC = new QdP(mystm, null);
							}
							else
							{
								DC = new Qdm(mystm, null);
							}
							disconDatasets.Add(DC);
						}
						var tq = mystm.OE();
						DC.l(tq, actualParams);
						break;
					}
				case Anr.AsX:
					{
						if (DC == null)
						{
							DC = new Qdy(mystm, null, Q1);
							disconDatasets.Add(DC);
						}
						var tq = mystm.OI();
						DC.l(tq, actualParams);
						break;
					}
				case Anr.AsN:
					{
						if (DC == null)
						{
							DC = QdK.l(mystm, null, Q1);
							disconDatasets.Add(DC);
						}
						var tq = mystm.Ol();
						DC.l(tq, actualParams);
						break;
					}
				default:
					return;
			}
			++startAt;
		}

		public void kz()
		{
			if (disconDatasets != null)
			{
				disconDatasets.Clear();
			}
			staticSystemCommands.K();
			rewrite.K();
			startAt = 0;
		}

		public virtual int[] pL()
		{
			QIy connection = C();

			if (disconDatasets == null)
			{
				return new int[0];
			}

			int id = 0;
			int[] ret = new int[startAt];

			using (FrG<Qdx> it = disconDatasets.V())
			{
				while (it.MoveNext())
				{
					Qdx dc = it.Current;
					dc.n(connection);

					int result_size = dc.F();
					for (int i = 0; i < result_size; i++)
					{
						ret[id + i] = dc.Y(i);
					}

					id += result_size;

				}
			}
			return ret;

		}

		public int py(int stmt_idx)
		{
			if (disconDatasets == null)
			{
				return 0;
			}

			if ((stmt_idx > -1) && (stmt_idx < startAt))
			{
				int i = 0;
				int j = stmt_idx;

				while (i < disconDatasets.Ni())
				{
					Qdx dc = disconDatasets.Mz(i);

					if (j < dc.F())
					{

						return dc.Y(j);
					}

					j -= dc.F();

					i++;
				}

			}
			return 0;
		}

		public Exception pe(int stmt_idx)
		{
			if ((disconDatasets != null) && (stmt_idx > -1) && (stmt_idx < startAt))
			{
				int i = 0;
				int j = stmt_idx;
				while (i < disconDatasets.Ni())
				{
					Qdx dc = disconDatasets.Mz(i);

					if (j < dc.F())
					{
						return dc.o(j);
					}

					j -= dc.F();

					i++;
				}

			}
			return null;
		}

		public int pk()
		{
			return startAt;
		}

	}
}
