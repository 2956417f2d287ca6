using System;

using dmp200V;
using dmp200k;
using dmp200l;
using dmp200O;
using dmp200s;
using dmp200w;
using dmp200j;
using dmp200I;
using dmp200D;
using dmp200o;

namespace dmp200O
{	
	/*
	 * Internal class. 
	 */
	class VVY : xA
	{
		/*
		 * Creates an instance for the given database and command options.
		 */
		public VVY(string dbName, int options, VVP connection)
		{
			database.O(dbName);
			this.options = options;
			this.connection = connection;
			// session is taken from the connection once here; a null connection leaves it null.
			session = connection == null ? null : connection.Q();
		}

		/*
		 * Creates an instance for the given connection and cursor.
		 * @param connection A MySQL connection object associated with this instance
		 */
		public VVY(VVP connection, OxC cursor)
		{
			this.cursor = cursor;
			this.connection = connection;
			session = connection == null ? null : connection.Q();
		}


		/*
		 * Reset this instance to reuse.
		 */
		public void j()
		{
			if (this.executor != null)
				this.executor.W();
		}

		public void X(string dbName, int options)
		{
			// Only the database and options change here; an executor that already exists keeps its
			// old settings.
			database.O(dbName);

			this.options = options;
		}


		public wY bh()
		{
			wY result = connection.D();
			return result;
		}


		public string bp()
		{
			// Always returns "0".
			string result = "0";
			return result;
		}


		public OPF P()
		{
			OPF result = parameters;
			return result;
		}


		public OxC bz()
		{
			OxC result = cursor;
			return result;
		}
		public void bV(OxC _cursor)
		{
			
		}

		public void s(string stmtText, int queryType, string csrName)
		{
			setQuery(1, queryType, stmtText, csrName);
		}
		public void E(string stmtText)
		{
			setQuery(2, -1, stmtText, null);
		}

		public void iq()
		{
			if (parameters != null)
			{
				// The parameters are handed back to the executor before the reference is cleared
				// at the end.
				this.executor.Lq(parameters.A());
			}

			if (resultSet != null)
			{
				// Close the result set
				resultSet.A();
			}

			if (connection != null)
			{
				// When N is true the connection is closed with T and dropped; otherwise, when E is
				// true, only H(false) is called.
				if (connection.N())
				{
					connection.T();

					connection = null;
				}
				else if (connection.E())
				{
					connection.H(false);
				}
			}
			

			parameters = null;
		}
		/*
		 * Returns a connection which is associated to this instance.
		 */
		public VVP s()
		{
			VVP result = connection;
			return result;
		}
		/// <summary>
		/// Fetches result set
		/// </summary>
		/// <returns></returns>
		public Vhe N()
		{
			return this.N(false);
		}

		/// <summary>
		/// Fetches resultSet. If storedResult is true, fetch all rows first.
		/// </summary>
		/// <param name="storedResult"></param> 
		/// <returns></returns>
		public Vhe N(bool storedResult)
		{
			// Options value 4 picks the stored-procedure classes both here and in createExecutor,
			// so the two must stay in step.
			if (options == 4)
			{
				resultSet = new Vhw((VVY)null, connection);
			}
			else
			{
				resultSet = new Vhe((VVY)null, connection);
			}

			resultSet.s(this.s().F());

			runQuery(false, storedResult);

			Vhe result = resultSet;
			return result;
		}

		public void K(VVw _dataEntry)
		{
			createExecutor();

			this.executor.km(_dataEntry);
		}

		public OPF H()
		{
			// A prepare run is done to get parameter metadata from the result set.
			this.resultSet = new Vhe(this, this.connection);
			this.resultSet.s(this.s().F());

			runQuery(true, false);

			this.parameters = new VVU(OPx.F(this.resultSet.CS()), null, this.resultSet.I());

			OPF result = this.parameters;
			return result;
		}

		public int K()
		{
			Vhe result1 = this.N();

			int result;
			// K returns 0 when result1.s() is false.
			if (result1.s())
			{
				result = result1.Ce();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Sets the statement type
		/// </summary>
		/// <param name="option"></param>
		public void B(OLF option)
		{
			this.statementType = option;
		}

		// Sets the query of the executor
		private void setQuery(int queryType, int options, string stmtText, string csrName)
		{
			createExecutor();

			this.executor.aL(queryType, options, stmtText, csrName);
		}

		public void F(string cmdText)
		{
			createExecutor();

			this.executor.kw(cmdText);
		}

		public string G()
		{
			string result = database.v();
			return result;
		}

		private void createExecutor()
		{
			// The executor is created once, from the options set at that moment; later calls to X
			// do not replace it.
			if (this.executor == null)
			{
				if (options == 4)
				{
					// Stored procedure execute
					procedureExecutor = new VVs();

					procedureExecutor.T(this.connection.c(), database.v(), this.session);

					this.executor = this.procedureExecutor;
				}
				else
				{
					this.textExecutor = new VVt();

					this.textExecutor.T(this.connection.c(), database.v(), this.session);

					this.executor = this.textExecutor;
				}
			}
		}

		/// <summary>
		/// checks for connection and then get the resultset
		/// </summary>
		/// <param name="isPrepare"></param>
		/// <param name="storedResult"></param>
		private void runQuery(bool isPrepare, bool storedResult)
		{
			createExecutor();

			try
			{
				// Ci is only called when the connection's N returns false; any failure is wrapped
				// as a Statement error.
				if (!connection.N())
				{
					this.resultSet.Ci();
				}
			}
			catch (Exception x)
			{
				throw new Cg("Statement", Isj.D(x));
			}

			// If stored procedure detected, character set changes are known result later.
			// Driver needs to retry fetch resultset.
			if (statementType == OLF.Call)
			{
				// For OLF.Call, H(true) is set on the connection before the executor runs.
				connection.H(true);
			}

			if (isPrepare)
			{
				this.executor.kz(this.resultSet);
			}
			else
			{
				this.executor.B(this.resultSet, storedResult);
			}
		}

		OxC cursor;

		int options;

		VVP connection;

		VVx session;

		Vhe resultSet;

		VVt executor;

		VVt textExecutor;

		VVs procedureExecutor;

		VVU parameters;

		/// <summary>Active database</summary>
		IsU database = new IsU();

		OLF statementType = OLF.Unknown;
	}
}
