/*
 * Wraps a NativeConnection so callers can run queries and read named values through it. The
 * notification methods of its sink interfaces pass their arguments on to an optional
 * ForwardTarget. The constructor creates the native object, passing itself as the first argument
 * and the owner (or itself) as the second, then applies a fixed series of initial settings. Query
 * and read calls rethrow DriverException as DriverWrapperException, notifications do nothing when
 * no target was given, and Dispose releases the native object.
 */
using System;

namespace SalesforceConnector
{
	internal class ConnectionBridge : IConnection, ITraceSink, IDataSink, IDisposable
	{
		/// <summary>
		/// Chains to the full constructor with no target and no owner, so every notification this
		/// instance receives is dropped.
		/// </summary>
		public ConnectionBridge() : this(null)
		{
		}

		public ConnectionBridge(ForwardTarget target) : this(target, null)
		{
		}

		public ConnectionBridge(ForwardTarget target, object owner)
		{
			this.target = target;
			// If the NativeConnection constructor throws DriverException, the field stays null. If
			// one of the setter calls throws instead, the remaining setters are skipped but the
			// created object is kept, with only the settings applied before the failure.
			try
			{
				// When no owner is given, the bridge itself is passed in that position, so the
				// native object always receives a non-null second argument.
				this.nativeConnection = new NativeConnection(this, (owner == null) ? this : owner);
				this.nativeConnection.uI(0);
				this.nativeConnection.Km("");
				this.nativeConnection.KU("");
				this.nativeConnection.QC("");
				this.nativeConnection.U("3DES");
				this.nativeConnection.KJ("");
				this.nativeConnection.Ft(0);
				this.nativeConnection.e(true);
				this.nativeConnection.G(false);
				this.nativeConnection.KL("");
				this.nativeConnection.Hj("");
				this.nativeConnection.ZE("");
				this.nativeConnection.HW(true);
				this.nativeConnection.Qm(0);
				this.nativeConnection.Fp("");
				this.nativeConnection.KC("");
				this.nativeConnection.KW("");
				this.nativeConnection.QX(0);
				this.nativeConnection.X("SHA256");
				this.nativeConnection.OZ(0);
				this.nativeConnection.OG(3);
				this.nativeConnection.Qt("");
				this.nativeConnection.Qh(60);
			}
			catch (DriverException)
			{
			}
		}

		/// <summary>
		/// Setting the field back to null makes a second Dispose call do nothing.
		/// </summary>
		public void Dispose()
		{
			bool flag = this.nativeConnection != null;
			if (flag)
			{
				this.nativeConnection.Dispose();
				this.nativeConnection = null;
			}
		}

		public void Execute(string query)
		{
			// Only DriverException is wrapped; any other exception from QD propagates unchanged.
			try
			{
				this.nativeConnection.QD(new QueryRequest(query));
			}
			catch (DriverException exception)
			{
				throw new DriverWrapperException(exception);
			}
		}

		/// <summary>
		/// Wraps errors the same way as Execute, but builds the QueryRequest from the code and
		/// three strings instead of a query text.
		/// </summary>
		public void ExecuteParameterized(int code, string first, string second, string third)
		{
			try
			{
				this.nativeConnection.QD(new QueryRequest(code, first, second, third));
			}
			catch (DriverException exception)
			{
				throw new DriverWrapperException(exception);
			}
		}

		/// <summary>
		/// Returns whatever QF yields for the name; a DriverException is rethrown wrapped, as in
		/// Execute.
		/// </summary>
		public string ReadString(string name)
		{
			string result;
			try
			{
				result = this.nativeConnection.QF(name);
			}
			catch (DriverException exception)
			{
				throw new DriverWrapperException(exception);
			}
			return result;
		}

		/// <summary>
		/// Each notification method below passes its arguments unchanged to the target when one was
		/// given and otherwise returns silently. The methods are virtual so a subclass can replace
		/// the forwarding.
		/// </summary>
		public virtual void NotifySession(string session, int code, string message)
		{
			bool flag = this.target != null;
			if (flag)
			{
				this.target.S(session, code, message);
			}
		}

		public virtual void ReportStatus(int status)
		{
			bool flag = this.target != null;
			if (flag)
			{
				this.target.X(status);
			}
		}

		public virtual void ReportProgress(int code, string message)
		{
			bool flag = this.target != null;
			if (flag)
			{
				this.target.F(code, message);
			}
		}

		public virtual void ReportWarning(int code, string message)
		{
			bool flag = this.target != null;
			if (flag)
			{
				this.target.G(code, message);
			}
		}

		public virtual void SendBatch(byte[] data, string first, string second, string third, bool[] flags)
		{
			bool flag = this.target != null;
			if (flag)
			{
				this.target.y(data, first, second, third, flags);
			}
		}

		public virtual void SendText(string text)
		{
			bool flag = this.target != null;
			if (flag)
			{
				this.target.J(text);
			}
		}

		public virtual void ReportCount(int count)
		{
			bool flag = this.target != null;
			if (flag)
			{
				this.target.o(count);
			}
		}

		public virtual void SendBlock(int id, long offset, int length, byte[] data)
		{
			bool flag = this.target != null;
			if (flag)
			{
				this.target.G(id, offset, length, data);
			}
		}

		/// <summary>
		/// Created in the constructor and set back to null by Dispose.
		/// </summary>
		private NativeConnection nativeConnection = null;

		private ForwardTarget target = null;
	}
}
