/*
 * Adapts one TSN connection to the data-access interfaces: opening, testing and closing it,
 * answering catalog queries, running statements and collecting batched inserts, updates and
 * deletes. openConnection is the shared state: m sets it, DP clears it, and T hands it out under
 * syncRoot, so every method that calls T fails until a connection has been opened. DE prepares a
 * query by building its statement and a result set, and caches both under the operation. xn reuses
 * that cache or falls back to direct execution. xW groups batch rows into one task per matching
 * operation, Dq runs the tasks in order and flattens their counts, and Db or CloseCursors clears
 * the caches. Connections come from the virtual RP factory.
 */
using System;
using System.Data;
using System.Threading;

namespace frp230P
{
	//-------------------------------------------------------------------------
	internal class TSc : Bu, BB, pB, TSW
	{
		//---------------------------------------------------------------------
		private HR connectionProperties;
		private TSN openConnection = null;

		/// <summary>
		/// Tasks are kept in the order they were first needed; Dq, fP and fK walk them in this
		/// order to map flat batch indices.
		/// </summary>
		private xdq<THv> batchTasks;
		private object syncRoot = new object();
		/// <summary>
		/// Counts rows added through xW since the last Db; it sizes the array returned by Dq and
		/// bounds the indices accepted by fP and fK.
		/// </summary>
		private int batchCount = 0;
		/// <summary>
		/// Prepared results and result sets are keyed by operation: DE and BuildStatement fill
		/// them, xn and xW read them, and CloseCursors and Db clear them.
		/// </summary>
		private TpN cachedResults = new TpN(1);
		private Tpu<Teu> resultSets = new Tpu<Teu>(1);

		//---------------------------------------------------------------------
		public TSc( Ha connectionContext )
		{
			// These properties are passed to every connection this adapter creates through RH.
			connectionProperties = (HR)connectionContext;
		}

		//---------------------------------------------------------------------
		private string BuildStatement( xgf operation, xgf callOperation, bool attachResultSet )
		{
			// With attachResultSet, the operation may be re-parsed into resultSetColumns. If N()
			// still reports a problem afterwards, the raw statement text is returned when IU()
			// holds; otherwise the object from N() is thrown.
			xgf record = callOperation;
			xSW query;
			if (attachResultSet)
			{
				Teu resultSet = new Teu();
				ElbeVel resultSetColumns = new ElbeVel();

				bool hasServerSideParameters = openConnection.IU();
				if (hasServerSideParameters || record.N() != null)
				{
					record = xgf.p(record.a(), resultSetColumns);
					if (record.N() != null)
					{
						if ((hasServerSideParameters))
							return record.a();
						throw record.N();
					}
				}

				// For a SELECT, columns are added only when HasUnquotedName finds nothing in
				// record.B(); other statement kinds always add them.
				bool addColumns = true;
				if (record.o() == xeT.Select)
					addColumns = !HasUnquotedName(record.B());
				if (addColumns)
					resultSetColumns.N();

				// When both arguments are the same object, the object from record.yC() is used
				// from here on. For an xqf target whose yv().V() is zero, every row element is
				// passed through yC into a new list, which w installs.
				xgf operationClone = ((object)operation == (object)callOperation ? (xgf)record.yC() : record);
				record = operationClone;
				if (record.T() is xqf && record.T().yv().V() == 0)
				{
					xSq<xSJ[]> rows = ((xqf)record.T()).V();
					xSq<xSJ[]> rowsClone = new xSq<xSJ[]>();
					for (int i = 0; i < rows.V(); i++)
					{
						xSJ[] row = rows.X(i);
						xSJ[] rowClone = new xSJ[row.Length];
						for (int j = 0; j < row.Length; j++)
							rowClone[j] = (xSJ)row[j].yC();
						rowsClone.Add(rowClone);
					}
					((xqf)record.T()).w(rowsClone);
				}
				resultSet.I(record.T());
				resultSet.HP(record);
				// Registered under the original operation, which G and xW later look up.
				resultSets.S(operation, resultSet);

				query = TpZ.r(openConnection.IU());
				query.X(resultSetColumns.PE());
			}
			else
				query = TpZ.r(openConnection.IU());

			// Both branches render record.T() through the builder; only the result-set branch also
			// gives it the columns.
			query.h(record.T());
			return query.p();
		}

		//---------------------------------------------------------------------
		private bool HasUnquotedName( xpT value )
		{
			// Walks an expression tree: an xpR is checked column by column and returns true at the
			// first name TSN.oj accepts, an xpK checks its o() and B() sides recursively, and
			// anything else counts as none found.
			if (value is xpR)
			{
				xSp<xpW> columns = ((xpR)value).nt().Y();
				try
				{
					while (columns.MoveNext())
						if (TSN.oj(columns.Current.V()))
							return true;
				}
				finally
				{
					if (columns != null)
						((IDisposable)columns).Dispose();
				}
			}
			if (value is xpK)
				return HasUnquotedName(((xpK)value).o()) || HasUnquotedName(((xpK)value).B());
			return false;
		}

		//---------------------------------------------------------------------
		protected internal TSN T()
		{
			// Reads openConnection under the same lock that m and DP hold while changing it, and
			// throws uN when nothing is open.
			bool lockTaken = false;
			TSN connection;
			try
			{
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);

				if (openConnection == null)
					throw new uN("PgsqlDataAccess", "The connection is not open.");

				connection = openConnection;
			}
			finally
			{
				if (lockTaken)
					System.Threading.Monitor.Exit(syncRoot);
			}
			return connection;
		}

		//---------------------------------------------------------------------
		private void ThrowAccessError( Exception e )
		{
			// Always throws, wrapping e with the text from Taa.h; callers still end with a return
			// because the compiler cannot see that this never returns.
			throw new uN("PgsqlDataAccess", Taa.h(e));
		}

		//---------------------------------------------------------------------
		internal IyT G( IyT parameterValues, xgf operation, bool resultSetMode )
		{
			// A non-empty input is copied into a new IyT, so the caller's collection is not the
			// one handed to w; an empty one is passed on as is.
			if (parameterValues.V() > 0)
			{
				IyT parameterValuesNews = new IyT();
				xSp<IyI> values = parameterValues.Y();
				try
				{
					while (values.MoveNext())
						parameterValuesNews.Add(values.Current);
				}
				finally
				{
					if (values != null)
						((IDisposable)values).Dispose();
				}
				parameterValues = parameterValuesNews;
			}

			// Only operations with a registered result set have their values passed through w,
			// with resultSetMode forwarded.
			if (resultSets.o(operation))
				parameterValues = resultSets.Q(operation).w(parameterValues, resultSetMode);

			return parameterValues;
		}

		//---------------------------------------------------------------------
		private bool HasCallParameters( xgf operation )
		{
			// True only when operation.B() exists and its own B() holds at least one entry.
			bool callOperationHasparms = (operation.B() == null)
				? false
				: ((operation.B().B() != null && operation.B().B().V() > 0));
			return callOperationHasparms;
		}

		//---------------------------------------------------------------------
		protected internal Tpy m( Hg record )
		{
			Tpy returnValue = new TeH(record, Tpx.aXq);
			return returnValue;
		}

		//---------------------------------------------------------------------
		private Tpy CreatePart( xgf operation )
		{
			Hg record = Di(new IyN(operation, 1));
			Tpy part = m(record);
			return part;
		}

		//---------------------------------------------------------------------
		public bool Dx()
		{
			// This and the similar methods below share one pattern: fetch the open connection
			// through T, forward the call, and turn any exception into uN through
			// ThrowAccessError.
			TSN connection = T();
			try
			{
				return connection.SJ();
			}
			catch (Exception e) { ThrowAccessError(e); }
			return false;
		}

		//---------------------------------------------------------------------
		public void DZ( bool dataOnly )
		{
			TSN connection = T();
			try
			{
				connection.ov(dataOnly);
			}
			catch (Exception e) { ThrowAccessError(e); }
		}

		//---------------------------------------------------------------------
		public void DU()
		{
			TSN connection = T();
			try
			{
				connection.Sp();
			}
			catch (Exception e) { ThrowAccessError(e); }
		}

		//---------------------------------------------------------------------
		public void DM()
		{
			TSN connection = T();
			try
			{
				connection.SL();
			}
			catch (Exception e) { ThrowAccessError(e); }
		}

		//---------------------------------------------------------------------
		public void Dj()
		{
			TSN connection = T();
			try
			{
				connection.Se();
			}
			catch (Exception e) { ThrowAccessError(e); }
		}

		//---------------------------------------------------------------------
		public int DO()
		{
			int to = -1;
			return to;
		}

		//---------------------------------------------------------------------
		public void fO( int to )
		{
			try
			{}
			catch (Exception e) { ThrowAccessError(e); }
		}

		//---------------------------------------------------------------------
		public virtual xZa[] DD()
		{
			TSN connection = T();
			try
			{
				return connection.SU();
			}
			catch (Exception e) { ThrowAccessError(e); }
			return new xZa[0];
		}

		//---------------------------------------------------------------------
		public virtual Iyo[] Dv( string databaseName )
		{
			TSN connection = T();

			try
			{
				return connection.SM();
			}
			catch (Exception e) { ThrowAccessError(e); }
			return new Iyo[0];
		}

		//---------------------------------------------------------------------
		public virtual IyW[] y( string databaseName, string catalog, string schemaPattern, string[] types )
		{
			TSN connection = T();

			try
			{
				// With types null, every kind is requested, and each requested kind adds one
				// quoted letter code to relationKinds.
				bool all_tables = types == null || NW.LR(types, "TABLE", true);
				bool all_views = types == null || NW.LR(types, "VIEW", true);
				bool all_matviews = types == null || NW.LR(types, "MATERIALIZED VIEW", true);
				bool all_remotes = types == null || NW.LR(types, Tpd.j, true);
				bool all_partitions = types == null || NW.LR(types, "PARTITION", true);

				// When IL() is false, the Tpd.j and PARTITION kinds follow the TABLE choice and
				// materialized views follow VIEW, so a request naming neither TABLE nor VIEW
				// yields nothing. For example, if NW.LR finds only TABLE, the codes are 'r', 'f'
				// and 'p'.
				if (!(openConnection.IL()))
				{
					if (!(all_tables || all_views))
						return new IyW[0];
					all_remotes = all_partitions = all_tables;
					all_matviews = all_views;
				}

				xdq<string> relationKinds = new xdq<string>();
				if (all_tables) relationKinds.Add("'r'");
				if (all_views) relationKinds.Add("'v'");
				if (all_matviews) relationKinds.Add((THH.N ? "'v'" : "'m'"));
				if (all_remotes) relationKinds.Add("'f'");
				if (all_partitions) relationKinds.Add("'p'");

				return connection.r(catalog, schemaPattern, relationKinds);
			}
			catch (Exception e) { ThrowAccessError(e); }
			return new IyW[0];
		}

	        //---------------------------------------------------------------------
	        public virtual xZo[] n(
	            string catalog,
	            string schema,
	            string tableName,
	            string columnNamePattern )
	        {
			TSN connection = T();

	            try
	            {
	                // Both names are lowercased together only when TSN.oj(schema) holds and
	                // NW.CL(tableName) does not; the catalog and the column pattern are not passed
	                // on.
	                if (TSN.oj(schema) && !NW.CL(tableName))
	                {
					schema = schema.ToLower();
					tableName = tableName.ToLower();
	                }
	                return connection.Q(schema, tableName);
	            }
	            catch (Exception e) { ThrowAccessError(e); }
	            return new xZo[0];
	        }

		//---------------------------------------------------------------------
		public xZq[] xj( string catalog, string schemaName, string tableName )
		{
			TSN connection;
			// With THH.N set, the result comes from ed.u using the connection properties, and no
			// open connection is needed.
			if (THH.N)
			{
				return ed.u((pu)connectionProperties, catalog, schemaName, tableName);
			}

			connection = T();

			try
			{
				if (TSN.oj(schemaName))
					schemaName = schemaName.ToLower();
				return connection.mE(schemaName, tableName);
			}
			catch (Exception e) { ThrowAccessError(e); }
			return new xZq[0];
		}

		//---------------------------------------------------------------------
		public virtual Iyu[] xR(
			string catalog,
			string schemaName,
			string tableName )
		{
			TSN connection = T();

			try
			{
				if (TSN.oj(schemaName))
					schemaName = schemaName.ToLower();
				return connection.T(schemaName, tableName, new Idc<Iyu,IyK[]>());
			}
			catch (Exception e) { ThrowAccessError(e); }
			return new Iyu[0];
		}

		//---------------------------------------------------------------------
		public IyK[] xy( string catalog, string schemaName, string tableName )
		{
			TSN connection = T();

			try
			{
				if (TSN.oj(schemaName))
					schemaName = schemaName.ToLower();
				return connection.G(schemaName, tableName);
			}
			catch (Exception e) { ThrowAccessError(e); }
			return new IyK[0];
		}

		//---------------------------------------------------------------------
		public Wf KD( string query )
		{
			Wf returnBuf = null;
			return returnBuf;
		}

		//---------------------------------------------------------------------
		public Wf Kf( string query )
		{
			Wf returnBuf = null;
			return returnBuf;
		}

		//---------------------------------------------------------------------
		public void KH( string query )
		{
			TSN connection = T();
			try
			{
				connection.oS(query);
			}
			catch (Exception e) { ThrowAccessError(e); }
		}

		//---------------------------------------------------------------------
		public Iyx[] xM( string catalogName, string schemaName, string tableName )
		{
			TSN connection = T();
			try
			{
				return connection.F(schemaName, tableName);
			}
			catch (Exception e) { ThrowAccessError(e); }
			return new Iyx[0];
		}

		//---------------------------------------------------------------------
		public xZd[] g( string catalog, string schema, string procedure, int loadMetakind )
		{
			// A loadMetakind of 1 becomes true; any other value becomes false.
			xZd[] returnBuf = openConnection.Y(schema, procedure, loadMetakind == 1);
			return returnBuf;
		}

		//---------------------------------------------------------------------
		private TJH CreateDelegateOperation( xgf operation, IyT parameterValues, fK metadata )
		{
			// Returning null makes the caller run the operation itself; this happens when u() is
			// false or NW.CL holds for the text.
			if (!operation.u())
				return null;

			string operationText = operation.a();

			if (NW.CL(operationText))
				return null;

			// SX() of 11 or more selects the CALL form; lower values wrap the routine in SELECT *
			// FROM.
			string callPrefix = (openConnection.SX() >= 11 ? "CALL " : "SELECT * FROM ");
			xeT operationKind = operation.o();
			TJH delegateOperation;

			// When II() holds and ccm is unset, Call and Execute are always handled by TJH
			// factories; a Function falls through to the text rewrite when TJH.F yields null.
			if (openConnection.II() && operation.ccm == null)
			{
				delegateOperation = null;
				switch(operationKind)
				{
				case xeT.Call:
					delegateOperation = TJH.m(openConnection, operation.xe(), parameterValues, metadata);
					return delegateOperation;
				case xeT.Execute:
					delegateOperation = TJH.B(openConnection, operation.xp(), parameterValues, metadata);
					return delegateOperation;
				case xeT.Function:
					delegateOperation = TJH.F(openConnection, operationText, parameterValues, metadata);
					if (delegateOperation != null)
						return delegateOperation;
					break;
				}
			}

			// A Call whose text does not begin with CALL, and every kind other than Execute, Call
			// and Function, reaches the exception below.
			if (!(operationKind == xeT.Call && !operationText.Trim().StartsWith("CALL")))
				switch(operationKind)
				{
				case xeT.Execute:
				case xeT.Call:
				case xeT.Function:
					// Only a leading EXECUTE, EXEC or CALL is removed; EXECUTE is tested before EXEC.
					string head = operationText.TrimStart();
					if (head.StartsWith("EXECUTE"))
						operationText = " " + head.Substring(7);
					else if (head.StartsWith("EXEC"))
						operationText = " " + head.Substring(4);
					else if (head.StartsWith("CALL"))
						operationText = " " + head.Substring(4);
					// For example, "EXECUTE proc(1)" loses its keyword and becomes CALL proc(1),
					// with extra spaces, when SX() is 11 or more.
					operationText = callPrefix + operationText;
					return new TJS(openConnection, operationText);
				}

			throw new Exception("Unsupported syntax for function call. Please use a SELECT statement.");
		}

		//---------------------------------------------------------------------
		public Hg Di( IyN record )
		{
			Hg returnBuf = new TeT(connectionProperties, record);
			return returnBuf;
		}

		//---------------------------------------------------------------------
		public Iyy DE( Hg record )
		{

			if (Tvg.S)
				Console.Out.WriteLine(
					String.Format("PgsqlDataAccess.executeQuery: {0}", record.PL().m().a()));

			TSN connection = T();
			try
			{
				TeT accessRecord = (TeT)record;
				IyN recordParm = accessRecord.PL();
				xgf operation = recordParm.m();
				connection.oy(operation);

				xgf executedOperation = operation;
				// A delegate whose I() is false ends preparation with null, and nothing is cached;
				// otherwise the statement is built from the delegate's operation.
				TJH delegateOperation = CreateDelegateOperation(operation, null, null);
				if (delegateOperation != null)
				{
					if (!(delegateOperation.I()))
						return null;

					executedOperation = delegateOperation.X();
				}

				// The statement text and whether it returns rows are kept in a TeK, which is
				// attached to the record and cached under the original operation for xn and xW.
				string statement = BuildStatement(operation, executedOperation, true);

				bool resultSetMode = executedOperation.o() == xeT.Select;

				TeK cachedResult = new TeK(statement, resultSetMode, connection, m(record));
				accessRecord.Y(cachedResult);

				cachedResults.S(operation, cachedResult);

				Iyy returnBuf = new Tea(accessRecord, this);
				return returnBuf;
			}
			catch (Exception e) { ThrowAccessError(e); }
			return null;
		}

		//---------------------------------------------------------------------
		public virtual Wf xn( Hg record, IyT parameterValues, int behavior )
		{
			if (Tvg.S)
				Console.WriteLine(
					String.Format("PgsqlDataAccess.executeQuery: {0} (behaviour = {1})",
						record.PL().m().a(),
						behavior));

			TSN connection = T();
			try
			{
				TeT accessRecord = (TeT)record;
				IyN recordParm = accessRecord.PL();
				xgf operation = recordParm.m();
				connection.oy(operation);

				TeK cachedResult = accessRecord.k();
				// DE runs only when the record has no cached result and either parameter values
				// are present or behavior is 2 with a call that declares parameters. For example,
				// behavior 0 with no values goes straight to the uncached path.
				if (cachedResult == null && !(parameterValues.V() <= 0 && (behavior != 2 || !HasCallParameters(operation))))
				{
					// A result cached by an earlier DE for the same operation is reused before
					// preparing again.
					if (cachedResults.o(operation))
						cachedResult = cachedResults.Q(operation);
                    if (cachedResult == null)
					{
                        DE(accessRecord);
                        cachedResult = accessRecord.k();
					}
				}

				xdq<IyK> resultSchema = null;
				bool resultSetMode;
				string statement;
				if (cachedResult == null)
				{
					fK metadata = null;
					if (recordParm.V() != null)
						metadata = (fK)recordParm.V().l("DataMetadata");

					xgf executedOperation;
					TJH delegateOperation = CreateDelegateOperation(operation, parameterValues, metadata);
					if (delegateOperation != null)
					{
						// A delegate whose Y() holds runs the call itself and its result is
						// returned directly; one whose h() holds executes without bound
						// parameters.
						if (delegateOperation.Y())
							return delegateOperation.k(m(record), behavior);
						if (delegateOperation.h())	// No bound parameters!
							parameterValues = new IyT();
						resultSchema = delegateOperation.S();
						executedOperation = delegateOperation.X();
					}
					else
						executedOperation = recordParm.m();

					resultSetMode = executedOperation.o() == xeT.Select;
					statement = executedOperation.a();

					// The statement is rebuilt without a result set only when operation.N() is
					// null, IU() is false, and there is either no delegate or its Q() holds.
					if (operation.N() == null && !(openConnection.IU()) && (delegateOperation == null || delegateOperation.Q()))
						statement = BuildStatement(operation, executedOperation, false);
				}
				else
				{
					resultSetMode = cachedResult.S();
					statement = cachedResult.G();
				}
				// Parameter values go through G on every path; G's resultSetMode is true unless
				// behavior is 2.
				parameterValues = G(parameterValues, operation, behavior != 2);

				// Statements that return no rows always run with behavior 0, which also decides
				// whether the filter below is consulted.
				if (!(resultSetMode))
					behavior = 0;

				if (vJ.m(behavior) || vJ.p(behavior))
				{
					// A registered TSM filter, when present, takes over execution for behaviors
					// that vJ.m or vJ.p accept.
					TSM accessFilter = (TSM)TgS.s.l(TgS.aX.apo);
					if (accessFilter != null)
						return accessFilter.Dt(connection, m(record), parameterValues, behavior);
				}

				// The statement goes to connection.ok before either the cached result or a fresh
				// execution uses it.
				connection.ok(statement);
				if (cachedResult != null)
				{
					cachedResult.I(parameterValues, behavior, true);
					return cachedResult;
				}

				// Describe operations are answered by connection.on unless THH.N is set.
				if ((operation.o() == xeT.Describe) && !THH.N)
					return connection.on(m(record));

                if (Tvg.S)
                	Console.Out.WriteLine("Simple query. Params count = " + (parameterValues == null ? 0 : parameterValues.V()));

				Wf result = connection.m(connection, m(record), statement, parameterValues, behavior, true);
				((TSI)result).Q(resultSchema, null);
				return result;
			}
			catch (Exception e) { ThrowAccessError(e); }
			return null;
		}

		//---------------------------------------------------------------------
		protected internal virtual void u()
		{
			// Tests with the open connection when there is one. Otherwise a temporary connection
			// is opened with TSN.dmc and closed again in the finally block, which leaves an
			// already open connection untouched.
			TSN conn = null;
			if (openConnection != null)
				conn = openConnection;
			try
			{
				if (conn == null)
				{
					conn = RH(connectionProperties, TSN.dmc);
					conn.k();
				}

				Wf result = conn.l(conn.Ia(), Tpx.q);
				// A false Hj counts as failure. The value from DA(0, 16) goes into the message,
				// which reports failure instead when NW.CL holds for it.
				if (!result.Hj())
					throw new Exception("Test connection failed.");

				string v = Convert.ToString(result.DA(0, 16));
				conn.c(1, Ka.H, "'{0}'", new object[] { !NW.CL(v) ? (v + ": Connection tested successfully.") : "Test connection failed." });
			}
			finally
			{
				if (conn != null && openConnection == null )
					conn.I(true);
			}
		}

		//---------------------------------------------------------------------
		public void Df()
		{
			this.u();
		}

		//---------------------------------------------------------------------
		protected internal virtual void m()
		{
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);

				// A second open throws unless the testmode_ignoreopenedconnection property is
				// present; in that case the existing connection is kept and nothing else happens.
				if (openConnection != null)
				{
					if (connectionProperties.HR("testmode_ignoreopenedconnection") == null)
						throw new uN("PgsqlDataAccess", "The connection is already open.");
					return;
				}

				try
				{
					// openConnection is assigned only after k() returns, so a failed open leaves
					// it null; only uN errors are rewrapped, and others pass through unchanged.
					TSN accessConnection = RH(connectionProperties, TSN.dlz);
					accessConnection.k();
					openConnection = accessConnection;
				}
				catch (uN e) { this.ThrowAccessError(e); }
			}
			finally
			{
				if (lockTaken)
					System.Threading.Monitor.Exit(syncRoot);
			}
		}

		//---------------------------------------------------------------------
		public void DH()
		{
			this.m();
		}

		//---------------------------------------------------------------------
		public void DP()
		{
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);

				TSN connection = openConnection;
				try
				{
					if (connection != null)
						connection.I(true);
				}
				catch (Exception e) { this.ThrowAccessError(e); }
				finally
				{
					// Cleared even when closing throws, so the adapter counts as closed afterwards
					// and m can open again.
					openConnection = null;
				}
			}
			finally
			{
				if (lockTaken)
					System.Threading.Monitor.Exit(syncRoot);
			}
		}

		//---------------------------------------------------------------------
		public void DK()
		{
			this.CloseCursors(null);
		}

		//---------------------------------------------------------------------
		private void CloseCursors( string cursorName )
		{
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);

				try
				{

					// DK passes a null cursorName and fx passes the record's Pq(); both caches are
					// cleared afterwards, but only when F does not throw.
					if (openConnection != null)
						openConnection.F(cursorName);
	
                    cachedResults.c();
                    resultSets.c();
				}
				catch (Exception e) { this.ThrowAccessError(e); }

			}
			finally
			{
				if (lockTaken)
					System.Threading.Monitor.Exit(syncRoot);
			}
		}
		//---------------------------------------------------------------------
		public Bu xZ()
		{
			Bu returnBuf = null;
			return returnBuf;
		}
		//---------------------------------------------------------------------
		public void fx( Hg record )
		{
			this.CloseCursors(record.Pq());
		}

		//---------------------------------------------------------------------
		public virtual void DO( Hg record, xgf operation )
		{
			this.xW(record, operation, null);
		}

		//---------------------------------------------------------------------
		public virtual void xW( Hg record, xgf operation, IyT parameterValues )
		{
			// An error stored on the operation in ccm is thrown before anything is queued.
			if (operation.ccm != null)
				throw operation.ccm;

			openConnection.oy(operation);

			if (batchTasks == null)
				batchTasks = new xdq<THv>();

			THv task = null;
			TIL<THv> tasks = batchTasks.p();
			try
			{
				// An existing task whose T(operation) is true is reused, so rows for the same
				// operation accumulate in one task.
				while (tasks.MoveNext())
				{
					THv t = tasks.Current;
					if (t.T(operation))
					{
						task = t;
						break;
					}
				}
			}
			finally
			{
				if (tasks != null)
					((IDisposable)tasks).Dispose();
			}

			xeT operationKind = operation.o();
			// A non-insert operation with parameters and no registered result set is first sent
			// through DE, so its result set and cached result can be looked up below.
			if (!resultSets.o(operation) && parameterValues != null && parameterValues.V() > 0)
				if (operationKind != xeT.Insert)
					this.DE(Di(new IyN(operation, 1)));

			if (resultSets.o(operation))
			{
				Teu resultSet = resultSets.Q(operation);
				resultSet.V(parameterValues, true);
				parameterValues = resultSet.w(parameterValues, true);
			}

			TeK cachedResult = null;
			if (cachedResults.o(operation))
				cachedResult = cachedResults.Q(operation);

			xSK values;
			switch (operationKind)
			{
				case xeT.Insert:
					if (task == null)
					{
						// Insert tasks come from the connection's LD, so a TSB connection with an
						// insert handler builds them; update and delete tasks receive the cached
						// result from preparation instead.
						task = openConnection.LD(this.CreatePart(operation));
						batchTasks.Add(task);
					}
					values = operation.xT();
					break;
				case xeT.Update:
					if (task == null)
					{
						task = new Tqd(this.CreatePart(operation), cachedResult);
						batchTasks.Add(task);
					}
					values = operation.xo();
					break;
				case xeT.Delete:
					if (task == null)
					{
						task = TqM.e(this.CreatePart(operation), cachedResult);
						batchTasks.Add(task);
					}
					values = operation.xI();
					break;
				// Other operation kinds are not batched and leave batchCount unchanged.
				default:
					return;
			}
			task.B(values, parameterValues);
			// One count per added row; Dq, fP and fK rely on this total.
			this.batchCount++;
		}

		//---------------------------------------------------------------------
		public void Db()
		{
			if (batchTasks != null)
				batchTasks.Clear();
	                resultSets.c();
	                cachedResults.c();
	                this.batchCount = 0;
		}

		//---------------------------------------------------------------------
		public virtual int[] Dq()
		{
			TSN connection = T();

			int offset;
			if (batchTasks != null)
			{
				// connection.ok(null) runs once before the tasks. Each task then executes through
				// a(connection), and its r() counts fill consecutive slots, so tasks with 2 and 3
				// rows fill slots 0-1 and 2-4.
				connection.ok(null);

				offset = 0;
				int[] returnBuf = new int[this.batchCount];

				TIL<THv> tasks = batchTasks.p();
				try
				{
					while (tasks.MoveNext())
					{
						THv task = tasks.Current;
						task.a(connection);

						int batchUpdateTasksCount = task.r();
						for (int i = 0; i < batchUpdateTasksCount; i++)
							returnBuf[offset + i] = task.m(i);
						offset += batchUpdateTasksCount;
					}
				}
				finally
				{
					if (tasks != null)
						((IDisposable)tasks).Dispose();
				}
				return returnBuf;
			}
			// When no task list was ever created, an empty array is returned.
			return new int[0];
		}

		//---------------------------------------------------------------------
		public int fP( int index )
		{
			if (batchTasks != null && index > -1 && index < this.batchCount)
			{
				// Maps a flat batch index back to a task. With tasks of 2 and 3 rows, index 3
				// skips the first task (3 - 2 = 1) and returns m(1) of the second; out-of-range
				// indices give 0.
				int accum = index;
				for (int i = 0; i < batchTasks.yq(); i++)
				{
					THv task = batchTasks.jW(i);
					if (accum < task.r())
						return task.m(accum);
					accum -= task.r();
				}
			}
			return 0;
		}

		//---------------------------------------------------------------------
		public Exception fK( int index )
		{
			if (batchTasks != null && index > -1 && index < this.batchCount)
			{
				// Same walk as fP, but returns the task's k() value, or null when the index is out
				// of range.
				int accum = index;
				for (int i = 0; i < batchTasks.yq(); i++)
				{
					if (accum < batchTasks.jW(i).r())
						return batchTasks.jW(i).k(accum);
					accum -= batchTasks.jW(i).r();
				}
			}
			return null;
		}

		//---------------------------------------------------------------------
		public int Dt()
		{
			int returnBuf = this.batchCount;
			return returnBuf;
		}

		//---------------------------------------------------------------------
		public void Dx( String message1, String message2 )
		{ }

		//---------------------------------------------------------------------
		protected internal virtual TSN RP( HR connectionProperties, int behaviour )
		{
			// Factory hook for new connections; TSd overrides it, and RH routes each creation
			// through it.
			TSN rts = new TSN(connectionProperties, behaviour, this);
			return rts;
		}

		//---------------------------------------------------------------------
		public TSN RH( HR properties, int behaviour )
		{
			TSN rts = RP(connectionProperties, behaviour);
			return rts;
		}
	}
}
