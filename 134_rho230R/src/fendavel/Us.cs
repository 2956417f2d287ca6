using System;
using System.Collections;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security;


using pyY3;
using fendavel;

namespace fendavel {
#pragma warning disable 1591
	
	public abstract class Us : System.Data.Common.DbCommand {
		
		internal System.Data.Common.DbDataReader s;
		
		internal abstract kRn DeriveParameters();
		
		internal abstract UZZ GetSqlParser(string SQL);
		
		internal abstract UoM GetEvdeFenStatement();
		
		internal abstract System.Collections.Hashtable GetContextVariables();
		
		/// <summary>
		/// Finalizer passes false, so Close is skipped on the finalizer thread.
		/// Any exception is swallowed, because an exception escaping a finalizer ends the process.
		/// </summary>
		~Us() {
			try {
				Dispose(false);
			}
			catch {
			}
		}

		/// <summary>
		/// Sealed so that subclasses clean up by overriding Close. A failure in Close is swallowed
		/// so that base disposal and finalizer suppression still run.
		/// </summary>
		protected sealed override void Dispose(bool disposing) {
			try {
				if (disposing) Close();
			}
			catch {
			}
			base.Dispose(disposing);
			System.GC.SuppressFinalize(this);
		}
	
		protected virtual void Close() {
		}
	}

#pragma warning restore 1591
}
