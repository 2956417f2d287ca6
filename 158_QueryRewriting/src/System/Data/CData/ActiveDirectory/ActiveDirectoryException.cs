namespace System.Data.CData.ActiveDirectory {

	using System;
	using System.Collections.Generic;
	using System.Data.Common;
	using System.Reflection;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	[Serializable]
	public class ActiveDirectoryException : DbException {

#pragma warning disable 0414 // Field ... is assigned but its value is never used
		/// <summary>
		/// Stored as a raw int so values outside ExceptionKind survive; Kind maps those to
		/// OtherError.
		/// </summary>
		internal int kind;

#pragma warning restore 1591
#pragma warning disable 0414 // Field ... is assigned but its value is never used
		internal string sqlState;
#pragma warning restore 1591

		public ActiveDirectoryException(string message) : this(0, "", message, (Exception) null) {
		}

		public ActiveDirectoryException(string message, Exception innerException) : this(0, "", message, innerException) {
		}

		/// <summary>
		/// Kind and SQL state are also put in Data so callers that only see a DbException can still
		/// read them.
		/// </summary>
		public ActiveDirectoryException(int kind, string sqlState, string message, Exception innerException) : base(message, innerException) {
			this.kind = kind;
			this.sqlState = sqlState;
			Data["ErrorKind"] = kind;
			Data["SqlState"] = sqlState;
		}

		/// <summary>
		/// Gets the <c>System.String</c> SQLSTATE.  SQLSTATE will clarify what <c>System.Data.ActiveDirectory.ExceptionKind</c> is returned from the Kind property.
		/// </summary>
		public string SqlState {
			get {
				string returnValue = sqlState;
				return returnValue;
			}
		}

		/// <summary>
		/// Gets the underlying <c>System.Data.ActiveDirectory.ExceptionKind</c>.
		/// </summary>
		public ExceptionKind Kind {
			get {
				ExceptionKind returnValue;
				// An undefined value, for example one read back from a stream or passed in as any
				// int, reports as OtherError instead of an unnamed enum value.
				bool l = !Enum.IsDefined(typeof(ExceptionKind), kind);
				if (!l) {
					returnValue = (ExceptionKind) kind;
				} else {
					returnValue = ExceptionKind.OtherError;
				}
				return returnValue;
			}
		}

		/// <summary>
		/// <p>
		/// <para>Determines whether or not this exception contains errors whose source is the one specified.</para>
		/// </p>
		/// </summary>
		/// <param name="sourceName"><p>
		/// <para>One of the following error sources:</para><list type="bullet"><item><description>DataProvider</description></item><item><description>Thrift</description></item><item><description>TCP</description></item><item><description>InternalWork</description></item><item><description>ControlChannel</description></item><item><description>InternalData</description></item><item><description>SqlServer</description></item><item><description>SqlClient</description></item><item><description>SqlParse</description></item><item><description>SqlSyntax</description></item><item><description>FileSystem</description></item><item><description>FileFormat</description></item><item><description>FileRead</description></item><item><description>FileTransfer</description></item><item><description>Pipeline</description></item><item><description>EventDistributor</description></item></list>
		/// </p>
		/// </param>
		/// <returns><p>
		/// <para>Whether or not a reported <c>ErrorRecord</c> has that error source.</para>
		/// </p>
		/// </returns>
		public bool ContainsErrorSource(string sourceName) {
			// Only the first DriverException in the inner chain is searched; driver exceptions
			// nested deeper inside it are not.
			global::EvdeFen.Sql.DriverException ex = FindDriverException(this);
			if (ex == null) {
				return false;
			}

			// Parsed before the records are read, so an unknown or null source name throws even
			// when no record exists.
			global::QueryRewriting.ErrorCode err_src = LookupErrorSource(sourceName);
			IEnumerator<global::EvdeFen.Sql.ErrorRecord> enumerator = ex.GetRecords().GetEnumerator();
			try {
				while (enumerator.MoveNext()) {
					global::EvdeFen.Sql.ErrorRecord erec = enumerator.Current;
					if (!(erec.GetSource() == err_src)) {
						continue;
					}
					return true;
				}
			}
			finally {
				if (enumerator != null) {
					enumerator.Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// <p>
		/// <para>Obtains the error codes from errors with the specified source.</para>
		/// </p>
		/// </summary>
		/// <param name="sourceName"><p>
		/// <para>One of the following error sources:</para><list type="bullet"><item><description>DataProvider</description></item><item><description>Thrift</description></item><item><description>TCP</description></item><item><description>InternalWork</description></item><item><description>ControlChannel</description></item><item><description>InternalData</description></item><item><description>SqlServer</description></item><item><description>SqlClient</description></item><item><description>SqlParse</description></item><item><description>SqlSyntax</description></item><item><description>FileSystem</description></item><item><description>FileFormat</description></item><item><description>FileRead</description></item><item><description>FileTransfer</description></item><item><description>Pipeline</description></item><item><description>EventDistributor</description></item></list>
		/// </p>
		/// </param>
		/// <returns><p>
		/// <para>An error code, or -1 if there is not such an error.  If there are multiple errors, the first one's error code is returned.</para>
		/// </p>
		/// </returns>
		public int GetErrorCodeFromSource(string sourceName) {
			global::EvdeFen.Sql.DriverException ex = FindDriverException(this);
			if (ex == null) {
				return -1;
			}

			// Same parse as in ContainsErrorSource; a bad name throws instead of returning -1.
			global::QueryRewriting.ErrorCode err_src = LookupErrorSource(sourceName);
			IEnumerator<global::EvdeFen.Sql.ErrorRecord> enumerator = ex.GetRecords().GetEnumerator();
			try {
				while (enumerator.MoveNext()) {
					global::EvdeFen.Sql.ErrorRecord erec = enumerator.Current;
					if (!(erec.GetSource() == err_src)) {
						continue;
					}
					// Records are read in enumeration order, so with several matches the first
					// record's code is returned.
					return erec.GetCode();
				}
			}
			finally {
				if (enumerator != null) {
					enumerator.Dispose();
				}
			}
			return -1;
		}

		/// <summary>
		/// <p>
		/// <para>Determines whether or not this exception contains an error of the given error code.</para>
		/// </p>
		/// </summary>
		/// <param name="code"><p>
		/// <para>An error code.</para>
		/// </p>
		/// </param>
		/// <returns><p>
		/// <para>Whether or not this exception contains an error whose code is the given one.</para>
		/// </p>
		/// </returns>
		public bool ContainsErrorCode(int code) {
			global::EvdeFen.Sql.DriverException ex = FindDriverException(this);
			if (ex == null) {
				return false;
			}

			IEnumerator<global::EvdeFen.Sql.ErrorRecord> enumerator = ex.GetRecords().GetEnumerator();
			try {
				while (enumerator.MoveNext()) {
					global::EvdeFen.Sql.ErrorRecord erec = enumerator.Current;
					if (!(erec.GetCode() == code)) {
						continue;
					}
					return true;
				}
			}
			finally {
				if (enumerator != null) {
					enumerator.Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// <p>
		/// <para>Finds a value of the given custom error property.</para>
		/// </p>
		/// </summary>
		/// <param name="name"><p>
		/// <para>The name of the custom error property to search for.</para>
		/// </p>
		/// </param>
		/// <returns><p>
		/// <para>Its value is returned, or null if there are no custom error propertys with the given name.  If there are multiple such custom error propertys, only the first one's value is returned.</para>
		/// </p>
		/// </returns>
		public string FindErrorProperty(string name) {
			global::EvdeFen.Sql.DriverException ex = FindDriverException(this);
			// A missing driver exception and a null name both give null, the same as an unmatched
			// name.
			if (ex == null || name == null) {
				return null;
			}

			return ex.FindValue(name);
		}

		/// <summary>
		/// <p>
		/// <para>Formats the errors contained within this <c>System.Data.DbException</c> into multiple lines of human-readable text.</para>
		/// </p>
		/// </summary>
		/// <returns><p>
		/// <para>The text.</para>
		/// </p>
		/// </returns>
		public string FormatErrorRecords() {
			global::EvdeFen.Sql.DriverException ex = FindDriverException(this);
			if (ex == null) {
				// Returns null, not an empty string, when no driver exception is in the chain.
				return null;
			}

			return ex.BuildMessage(false);
		}

		private static global::QueryRewriting.ErrorCode LookupErrorSource(string name) {
			// Case-sensitive parse; a name not in ErrorCode throws ArgumentException, and a null
			// name throws ArgumentNullException.
			return (global::QueryRewriting.ErrorCode) Enum.Parse(typeof(global::QueryRewriting.ErrorCode), name);
		}

		/// <summary>
		/// Starts with the exception itself, so a DriverException at the top of the chain is found
		/// too.
		/// </summary>
		private static global::EvdeFen.Sql.DriverException FindDriverException(Exception ex) {
			while (ex != null) {
				if (!(ex is global::EvdeFen.Sql.DriverException)) {
					ex = ex.InnerException;
					continue;
				}
				return (global::EvdeFen.Sql.DriverException) ex;
			}
			return null;
		}

#pragma warning disable 1591

		/// <summary>
		/// Reads back the keys written by GetObjectData; the names here and there must stay the
		/// same or deserialization fails.
		/// </summary>
		protected ActiveDirectoryException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) {
			kind = info.GetInt32("kind");
			sqlState = info.GetString("sqlState");
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			if (info == null) {
				throw new ArgumentNullException("info");
			}
			info.AddValue("kind", kind);
			info.AddValue("sqlState", sqlState);
			// Base data is added after the two fields; the base also serializes Data, which
			// already holds the same kind and SQL state.
			base.GetObjectData(info, context);
		}
#pragma warning restore 1591
	}
}
