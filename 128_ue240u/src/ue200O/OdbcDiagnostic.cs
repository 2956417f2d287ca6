using ue200O;
using System;

namespace ue200O
{
    /// <summary>
    /// Represents a diagnostic record reported by the ODBC driver.
    /// </summary>
    internal sealed class OdbcDiagnostic
    {
        int returnCode;
        string sqlState;
        string message;
        string nativeSource;
        string nativeMessage;

        #region Constructors

        /// <summary>
        /// Creates an instance of the <c>OdbcDiagnostic</c> class.
        /// </summary>
        /// <param name="returnCode">
        /// The ODBC return code associated with the condition.
        /// </param>
        /// <param name="sqlState">
        /// The SQL state code.
        /// </param>
        /// <param name="message">
        /// The message text of the condition being reported.
        /// </param>
        public OdbcDiagnostic(int returnCode, string sqlState, string message)
        {
            this.returnCode = returnCode;
            this.sqlState = sqlState;
            this.message = message;
        }

        /// <summary>
        /// Creates a copy of an <c>OdbcDiagnostic</c> instance for internal use.
        /// </summary>
        /// <param name="other">
        /// An <c>OdbcDiagnostic</c> instance.
        /// </param>
        private OdbcDiagnostic(OdbcDiagnostic other)
        {
            returnCode = other.returnCode;
            sqlState = other.sqlState;
            message = other.message;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// </summary>
        public int ReturnCode
        {
            get { return this.returnCode; }
        }

        /// <summary>
        /// </summary>
        public string SqlState
        {
            get { return this.sqlState; }
        }

        /// <summary>
        /// </summary>
        public string Message
        {
            get { return this.message; }
        }

        /// <summary>
        /// </summary>
        public string NativeSource
        {
            get { return this.nativeSource; }
        }

        /// <summary>
        /// </summary>
        public string NativeMessage
        {
            get { return this.nativeMessage; }
        }

        /// <summary>
        /// </summary>
        public string ClassOrigin
        {
            get
            {
                string origin;
                // A null state counts as ISO 9075; the test for "IM" ignores case.
                if (!ReferenceEquals(this.sqlState, null) && this.sqlState.StartsWith("IM", StringComparison.InvariantCultureIgnoreCase))
                {
                    origin = "ODBC 3.0";
                }
                else
                {
                    origin = "ISO 9075";
                }

                return origin;
            }
        }

        /// <summary>
        /// </summary>
        public string SubclassOrigin
        {
            get
            {
                string[] states = 
                {
                    "01S00",
                    "01S01",
                    "01S02",
                    "01S06",
                    "01S07",
                    "07S01",
                    "08S01",
                    "21S01",
                    "21S02",
                    "25S01",
                    "25S02",
                    "25S03",
                    "42S01",
                    "42S02",
                    "42S11",
                    "42S12",
                    "42S21",
                    "42S22",
                    "HY095",
                    "HY097",
                    "HY098",
                    "HY099",
                    "HY100",
                    "HY101",
                    "HY105",
                    "HY107",
                    "HY109",
                    "HY110",
                    "HY111",
                    "HYT00",
                    "HYT01",
                    "IM001",
                    "IM002",
                    "IM003",
                    "IM004",
                    "IM005",
                    "IM006",
                    "IM007",
                    "IM008",
                    "IM010",
                    "IM011",
                    "IM012"
                };

                // An exact, case-sensitive match against the ODBC-defined states above; any other
                // state, including null, is ISO 9075.
                return Array.IndexOf(states, this.sqlState) > -1 ? "ODBC 3.0": "ISO 9075";
            }
        }

        #endregion Properties

        #region Functions

        /// <summary>
        /// Returns a copy of this <c>OdbcDiagnostic</c> with information about the native data source, such as server error messages.
        /// </summary>
        /// <param name="nativeMessage">
        /// The native error message.
        /// </param>
        /// <param name="nativeSource">
        /// The native source of the error.
        /// </param>
        /// <returns>
        /// A copy of this <c>OdbcDiagnostic</c>.
        /// </returns>
        public OdbcDiagnostic WithNativeInfo(string nativeMessage, string nativeSource)
        {
            // The original is left unchanged, so shared static diagnostics can be reused safely;
            // null inputs become empty strings.
            OdbcDiagnostic copy = new OdbcDiagnostic(this);
            copy.nativeSource = (null == nativeSource) ? string.Empty : nativeSource;
            copy.nativeMessage = (null == nativeMessage) ? string.Empty : nativeMessage;
            return copy;
        }

        /// <summary>
        /// Returns a copy of this <c>OdbcDiagnostic</c> with another message text.
        /// </summary>
        /// <param name="message">
        /// The message text of the copy.
        /// </param>
        /// <returns>
        /// A copy of this <c>OdbcDiagnostic</c>.
        /// </returns>
        public OdbcDiagnostic WithMessage(string message)
        {
            // The copy built here keeps the native information.
            OdbcDiagnostic copy = new OdbcDiagnostic(returnCode, sqlState, message);
            copy.nativeSource = nativeSource;
            copy.nativeMessage = nativeMessage;
            return copy;
        }

        #endregion Functions
    }
}
