/*
 * Represents a transaction as a single open flag. Commit and Rollback each forward once to the
 * connection and then clear the flag, and disposing a transaction that is still open rolls it
 * back.
 */
using System;
using System.Data;
using System.Data.Common;
using QueryRewriting;



namespace System.Data.CData.ServiceNow {   
	public class ServiceNowTransaction : DbTransaction{
		private ServiceNowConnection connection;
		/// <summary>
		/// True from construction until Commit or Rollback; calling either of them a second time
		/// throws InvalidOperationException.
		/// </summary>
		private bool open;
		private IsolationLevel isolationLevel;

		/// <summary>
		/// Defaults to ReadCommitted, which is the level BeginTransaction uses when the session
		/// does not support transactions.
		/// </summary>
		public ServiceNowTransaction(ServiceNowConnection connection): this(connection, System.Data.IsolationLevel.ReadCommitted){
		}

		public ServiceNowTransaction(ServiceNowConnection connection, IsolationLevel isolationLevel){
			this.connection = connection;
			this.open = true;
			this.isolationLevel = isolationLevel;
		}

		public override IsolationLevel IsolationLevel{
			get { return isolationLevel; }
		}

		public override void Commit(){
			if(!open)
				throw new InvalidOperationException(QueryRewriting.MessageFormatter.D("Transaction has already been committed or is not pending"));
			// The flag is cleared only after H() returns, so if H() throws, the transaction stays
			// open and can still be rolled back.
			if(connection != null)
				connection.H();	
			open = false;			
		}

		public override void Rollback(){
			if(!open)
				throw new InvalidOperationException(QueryRewriting.MessageFormatter.D("Transaction has already been committed or is not pending"));
			if(connection != null)
				connection.m();
			open = false;						
		}

		protected override DbConnection DbConnection{
			get { return connection; }
		}

		public ServiceNowConnection Connection{
			get { return connection; }
		}

		protected override void Dispose(bool disposing){
			// Only explicit disposal of a still open transaction with a connection rolls it back;
			// after Commit or Rollback, disposal does nothing.
			if(disposing && open && null != Connection){
				Rollback();
			}
		}   		
	}
}
