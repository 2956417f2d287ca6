using System;
using System.Runtime.Serialization;
using System.Data.Common;
using QueryRewriting;

namespace System.Data.CData.SAPERP {

    /// <summary>
	/// An exception that is thrown when SAPERP returns an error.
	/// </summary>
	[Serializable]
    public class SAPERPException : DbException
    {
        internal int kind;
        internal string sqlState;

        /// <summary>
		/// Constructs a SAPERPException.
		/// </summary>
		/// <param name="message">A error message</param>
		public SAPERPException(string message)
            : this(0, "", message, null) { }

        /// <summary>
		/// Constructs a SAPERPException.
		/// </summary>
		/// <param name="message">A error message</param>
		/// <param name="innerException">A inner exception</param>
		public SAPERPException(string message, Exception innerException)
            : this(0, "", message, innerException) { }


        public SAPERPException(int kind, string sqlState, string message, Exception innerException)
			: base(message, innerException)
		{
            this.kind = kind;
            this.sqlState = sqlState;

            // Mirrors both values into Data so that code catching a plain DbException can read
            // them without knowing this type.
            Data["ErrorKind"] = kind;
            Data["SqlState"] = sqlState;
        }

		/// <summary>
		/// SQLSTATE of error.
		/// </summary>
		public string SqlState
        {
			get {
                return sqlState;
            }
        }

        /// <summary>
		/// The kind of SAPERP error. See ExceptionKind enum.
		/// </summary>
		public ExceptionKind Kind {
            get {
                // Any value not defined in ExceptionKind, including one restored from serialized
                // data, is reported as OtherError instead of being cast to an undefined member.
                if (Enum.IsDefined(typeof(ExceptionKind), kind)) {
                    return (ExceptionKind)kind;
                }
                else {
                    return ExceptionKind.OtherError;
                }
            }
        }

        /// <summary>
        /// Analyzes the error queue to determine if errors from a specfied source were caught.
        /// </summary>
        /// <param name="sourceName">The error source name in question; one of:
        /// <list type="bullet">
        ///   <item>
        /// "Driver"
        ///   </item>
        ///   <item>
        /// "Database"
        ///   </item>
        ///   </list>
        /// </param>
        /// <returns>true if errors from the specified source were caught; false otherwise.</returns>
        public bool ContainsErrorSource(string sourceName) {
            // Searches this exception and its inner chain, so errors stay visible even when the
            // driver exception is wrapped more than once.
            global::EvdeFen.Sql.DriverException de = FindDriverException(this);

            if (de == null) {
                return false;
            }

            // Enum.Parse is case sensitive here and throws ArgumentException for a name that is
            // not an ErrorCode member. This happens only after a driver exception was found, so a
            // bad name goes unnoticed when there is none.
            QueryRewriting.ErrorCode source = LookupErrorSource(sourceName);

            foreach (global::EvdeFen.Sql.ErrorRecord er in de.l()) {
                if (er.GetSource() == source) {
                        return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Get the first error number from a specified error source if found.
        /// </summary>
        /// <param name="sourceName">The error source name in question; one of:
        /// <list type="bullet">
        ///   <item>
        /// "Driver"
        ///   </item>
        ///   <item>
        /// "Database"
        ///   </item>
        ///   </list>
        /// </param>
        /// <returns>First error number found, else -1</returns>
        public int GetErrorCodeFromSource(string sourceName) {
            global::EvdeFen.Sql.DriverException de = FindDriverException(this);

            if (de == null) {
                return -1;
            }

            // Parsed only after a driver exception was found; with no driver exception, -1 is
            // returned even for an unknown source name.
            QueryRewriting.ErrorCode source = LookupErrorSource(sourceName);

            foreach (global::EvdeFen.Sql.ErrorRecord er in de.l()) {
                if (er.GetSource() == source) {
                    // Returns the code of the first matching record in queue order, not of the
                    // most severe one.
                    return er.GetCode();
                }
            }

            return -1;
        }

        
        /// <summary>
        /// Analyzes the error queue to determine if a specific error was caught.
        /// </summary>
        /// <param name="code">The error code in question</param>
        /// <returns>true if the error was present in the queue; false otherwise.</returns>
        public bool ContainsErrorCode(int code) {

            global::EvdeFen.Sql.DriverException de = FindDriverException(this);

            if (de == null) {
                return false;
            }

            foreach (global::EvdeFen.Sql.ErrorRecord er in de.l()) {
                if (er.GetCode() == code) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the value of a specific error property.
        /// </summary>
        /// <param name="name">The name of the error property in question</param>
        /// <returns>The value of the error property if present, null otherwise.</returns>
        public string FindErrorProperty(string name) {
            global::EvdeFen.Sql.DriverException de = FindDriverException(this);

            // A null name returns null instead of reaching the driver exception's lookup.
            if (de == null || name == null) {
                return null;
            }

            return de.A(name);
        }

        /// <summary>
        /// Creates a formatted string containing all of the error records in the error queue.
        /// </summary>
        /// <returns>The formatted string or null if not found.</returns>
        public string FormatErrorRecords() {
            global::EvdeFen.Sql.DriverException de = FindDriverException(this);

            if (de == null) {
                return null;
            }

            // Formats every record in the queue, not just the one that supplied this exception's
            // message.
            return de.b(false);
        }

        private static QueryRewriting.ErrorCode LookupErrorSource(string name) {
            return (QueryRewriting.ErrorCode)Enum.Parse(typeof(QueryRewriting.ErrorCode), name);
        }

        private static global::EvdeFen.Sql.DriverException FindDriverException(Exception ex) {

            while (ex != null) {
                if (ex is global::EvdeFen.Sql.DriverException) {
                    return (global::EvdeFen.Sql.DriverException)ex;
                }
                ex = ex.InnerException;
            }

            return null;
        }

        /// <summary>
        /// Restores the two fields written by GetObjectData. The Data entries are not rebuilt here;
        /// they are only present if the base class restores them.
        /// </summary>
        protected SAPERPException(SerializationInfo info, StreamingContext ctxt): base(info, ctxt) {
            kind = info.GetInt32("kind");
            sqlState = info.GetString("sqlState");
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            if (info == null)
                throw new ArgumentNullException("info");
            // The key names must match those read in the serialization constructor.
            info.AddValue("kind", kind);
            info.AddValue("sqlState", sqlState);
            base.GetObjectData(info, context);
        }
    }
}
