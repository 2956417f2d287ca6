using ue200O;
using System;
using System.Collections;
using System.Text;

namespace ue200O
{
    /// <summary>
    /// Represents an ODBC environment handle.
    /// </summary>
    /// <remarks>
    /// An environment owns the <see cref="MvR"/> connections allocated on it.
    /// </remarks>
    internal sealed class OdbcEnvironment : Mvn
    {
        private Mus connections;
        /// <summary>
        /// This holds the position in the data source enumeration between SQLDataSources calls.
        /// </summary>
        private string currentDataSource;
        private string currentDriver;
        private int odbcVersion;
        private int outputNts;
        private int connectionPooling;
        private int cpMatch;
        /// <summary>
        /// These are static, so every environment in the process shares them, and the latest
        /// environment built sets them.
        /// </summary>
        internal static int ManagerEncoding;
        internal static int ConfiguredEncoding = 0;
        private StringBuilder errors;

        /// <summary>
        /// Constructor.
        /// </summary>
        public OdbcEnvironment()
        {
            this.Initialize();
        }

        /// <summary>
        /// Gets the ODBC version set on this environment.
        /// </summary>
        internal int OdbcVersion
        {
            get
            {
                int version = this.odbcVersion;
                return version;
            }
        }

        /// <summary>
        /// Invokes the allocate handle function of an <c>OdbcEnvironment</c> instance.
        /// </summary>
        /// <param name="outputHandle">
        /// A pointer to a buffer in which to return the handle to the newly allocated object.
        /// </param>
        /// <returns>
        /// An <c>int</c> value representing an ODBC return code.
        /// </returns>
        /// <remarks>
        /// See <see cref="MvR"/> to learn more about ODBC connection instances.
        /// </remarks>
        public int AllocHandle(IntPtr outputHandle)
        {
            int result;
            this.d(Mvn.gay, "SQLAllocHandle","handleType: SQL_HANDLE_DBC(2), outputHandle: {0}",
                new object[] { outputHandle} );
            MvR con;
            con = this.CreateConnection();
            // The connection is created and added to the environment before the handle is written,
            // so it stays in the list even if that write fails.
            result = this.x(ue200O.Muf.o((Mvn)con, outputHandle));
            return result;
        }

        /// <summary>
        /// Invokes the available data sources function of this <c>OdbcEnvironment</c> instance.
        /// </summary>
        /// <param name="direction">
        /// A constant indicating whether the function should return user, system, or all data sources.
        /// </param>
        /// <param name="serverName">
        /// A pointer to a buffer in which to return the name of a data source.
        /// </param>
        /// <returns>
        /// An <c>int</c> value representing an ODBC return code.
        /// </returns>
        /// <remarks>
        /// Returns a list of defined data source names.
        /// </remarks>
        public int DataSources(ushort direction, IntPtr serverName, short bufferLength1, IntPtr nameLength1, IntPtr description, short bufferLength2, IntPtr nameLength2, int encoding)
        {
            this.Trace(Mvn.gay, "SQLDataSources", "direction: {0}, serverName: {1}, bufferLength1: {2}, nameLength1: {3}, description: {4}, bufferLength2: {5}, nameLength2: {6}", new object[] { direction, serverName, bufferLength1, nameLength1, description, bufferLength2, nameLength2} );
            OdbcDiagnostic diagnostic;
            Muo profile;
            string[] names;
            string list, descriptionText;
            int result;
            diagnostic = null;
            profile = new Muo();
            switch (direction)
            {
                case 0x02:    // SQL_FETCH_FIRST:
                    profile.M((short)0);
                    break;
                case 0x1f:    // SQL_FETCH_FIRST_USER:
                    profile.M((short)1);
                    break;
                case 0x20:    // SQL_FETCH_FIRST_SYSTEM:
                    profile.M((short)2);
                    break;
                case 0x01:    // SQL_FETCH_NEXT:
                    break;
                default:
                    diagnostic = Mul.s;
                    break;
            }

            if (ReferenceEquals(diagnostic, null))
            {
                // The list comes back as names separated by NUL characters. The trailing NULs are
                // trimmed before the split so that no empty final name appears. For example,
                // "A\0B\0\0" becomes A and B.
                names = new string[0] { };
                if (profile.t(Muo.K, (string)null, "", out list, Muo.f) > 0)
                {
                    list = list.Trim(new char[] {'\0'});
                    names = list.Split(new char[] {'\0'});
                }

                // This moves currentDataSource forward. At the end of the list it resets to null
                // and returns the no-data diagnostic, so the next call starts again from the first
                // entry.
                diagnostic = ue200O.OdbcEnvironment.NextInList(names, ref this.currentDataSource, (ushort)direction);
                if (diagnostic != null)
                {
                    result = this.x(diagnostic);
                }
                else 
                {
                    // The description is looked up under the data source name and defaults to
                    // empty.
                    profile.t(Muo.K, this.currentDataSource, "", out descriptionText, Muo.f);
                    diagnostic = ue200O.Muf.q(this.currentDataSource, serverName, (int)bufferLength1, nameLength1, typeof(short), true, encoding);
                    if (diagnostic != null)
                    {
                        result = this.x(diagnostic);
                    }
                    else 
                    {
                        diagnostic = ue200O.Muf.q(descriptionText, description, (int)bufferLength2, nameLength2, typeof(short), true, encoding);
                        if (diagnostic != null)
                        {
                            result = this.x(diagnostic);
                        }
                        else 
                        {
                            result = this.x(diagnostic);
                        }
                    }
                }
            }
            else 
            {
                result = this.x(diagnostic);
            }

            return result;
        }

        /// <summary>
        /// Invokes the available drivers function of this <c>OdbcEnvironment</c> instance.
        /// </summary>
        /// <param name="direction">
        /// Specifies whether the Driver Manager should fetch the first driver at the top of the list or the next driver from the top of the list.
        /// </param>
        /// <returns>
        /// An <c>int</c> value representing an ODBC return code.
        /// </returns>
        /// <remarks>
        /// Returns a list of installed drivers and their attributes.
        /// </remarks>
        public int Drivers(ushort direction, IntPtr driverDescription, short driverDescriptionMax, IntPtr driverDescriptionLength, IntPtr driverAttributes, short driverAttributesMax, IntPtr driverAttributesLength, int encoding)
        {
            this.Trace(Mvn.gay, "SQLDrivers", "fDirection: {0}, szDriverDesc: {1}, cbDriverDescMax: {2}, pcbDriverDesc: {3}, szDriverAttributes: {4}, cbDrvrAttrMax: {5}, pcbDrvrAttr: {6}", new object[] {direction, driverDescription, driverDescriptionMax, driverDescriptionLength, driverAttributes, driverAttributesMax, driverAttributesLength} );
            OdbcDiagnostic diagnostic;
            Muo profile;
            string[] drivers, keys, keyArray;
            string keyList, driverList, key, keyValue;
            StringBuilder attributes;
            int result;
            diagnostic = null;
            // Only the next and first directions are accepted; any other value is rejected before
            // the profile is read.
            switch (direction)
            {
                case 0x01:    // SQL_FETCH_NEXT:
                case 0x02:    // SQL_FETCH_FIRST:
                    break;
                default:
                    diagnostic = Mul.s;
                    break;
            }

            profile = new Muo();
            if (ReferenceEquals(diagnostic, null))
            {
                drivers = new string[0] { };
                if (profile.t(Muo.gdh, (string)null, "", out driverList, Muo.gdi) > 0)
                {
                    driverList = driverList.Trim(new char[] {'\0'});
                    drivers = driverList.Split(new char[] {'\0'});
                }

                diagnostic = ue200O.OdbcEnvironment.NextInList(drivers, ref this.currentDriver, (ushort)direction);
                if (diagnostic != null)
                {
                    result = this.x(diagnostic);
                }
                else 
                {
                    keys = new string[0] { };
                    // The attribute keys are read from the section named after the driver,
                    // returned as a NUL-separated list like the driver names.
                    if (profile.t(this.currentDriver, (string)null, "", out keyList, Muo.gdi) > 0)
                    {
                        keyList = keyList.Trim(new char[] {'\0'});
                        keys = keyList.Split(new char[] {'\0'});
                    }

                    attributes = new StringBuilder();
                    keyArray = keys;
                    for (int index = 0; index < keyArray.Length; index++)
                    {
                        key = keyArray[index];
                        keyValue = string.Empty;
                        profile.t(this.currentDriver, key, "", out keyValue, Muo.gdi);
                        // Each attribute is written as key=value followed by NUL. For example,
                        // keys A and B give "A=1\0B=2\0", and the outer ODBC function adds the
                        // final terminator.
                        attributes.Append(key).Append("=").Append(keyValue).Append("\0");
                    }

                    diagnostic = ue200O.Muf.q(this.currentDriver, driverDescription, (int)driverDescriptionMax, driverDescriptionLength, typeof(short), true, encoding);
                    if (diagnostic != null)
                    {
                        result = this.x(diagnostic);
                    }
                    else 
                    {
                        diagnostic = ue200O.Muf.q(attributes.ToString(), driverAttributes, (int)driverAttributesMax, driverAttributesLength, typeof(short), true, encoding);
                        if (diagnostic != null)
                        {
                            result = this.x(diagnostic);
                        }
                        else 
                        {
                            result = this.x(diagnostic);
                        }
                    }
                }
            }
            else 
            {
                result = this.x(diagnostic);
            }

            return result;
        }

        /// <summary>
        /// Invokes the end transaction function of this <c>OdbcEnvironment</c> instance.
        /// </summary>
        /// <param name="completionType">
        /// One of two values: SQL_COMMIT or SQL_ROLLBACK.
        /// </param>
        /// <returns>
        /// An <c>int</c> value representing an ODBC return code.
        /// </returns>
        /// <remarks>
        /// Requests a commit or rollback operation.
        /// </remarks>
        public int EndTran(short completionType)
        {
            int result;
            this.Trace(Mvn.gay, "SQLEndTran", "completionType: {0}", new object[] { completionType});
            // Nothing is committed or rolled back here; the call only reports success.
            base.b();
            result = this.x((OdbcDiagnostic)null);
            return result;
        }

        /// <summary>
        /// Invokes the free handle function of this <c>OdbcEnvironment</c> instance.
        /// </summary>
        /// <returns>
        /// An <c>int</c> value representing an ODBC return code.
        /// </returns>
        public int FreeHandle()
        {
            this.Trace(Mvn.gay, "SQLFreeHandle", "handleType: SQL_HANDLE_ENV(1)", new object[] {});
            // The error text is reset here, so configuration errors from construction are lost
            // after a free attempt.
            this.errors = new StringBuilder();
            int result;
            if (!object.ReferenceEquals(this.connections, null))
            {
                foreach (MvR connection in (IEnumerable)this.connections)
                {
                    // A connection that is still open, or that still has a handle, blocks the
                    // free, and the environment is left allocated.
                    if (connection.E() || ((Mvn)connection).h() != IntPtr.Zero)
                    {
                        result = this.x(Mul.c);
                        return result;
                    }
                }
            }

            result = base.gv();
            return result;
        }

        /// <summary>
        /// Invokes the set environment attribute function of this <c>OdbcEnvironment</c> instance.
        /// </summary>
        /// <param name="attribute">
        /// The environment attribute to set.
        /// </param>
        /// <param name="value">
        /// The value associated with the attribute.
        /// </param>
        /// <param name="stringLength">
        /// If the attribute value is a pointer to a string or a buffer, this argument should be the length of *value.
        /// </param>
        /// <returns>
        /// An <c>int</c> value representing an ODBC return code.
        /// </returns>
        public int SetEnvAttr(long attribute, IntPtr value, long stringLength)
        {
            int result;
            this.Trace(Mvn.gay, "SQLSetEnvAttr", "attribute: {0}, value: {1}, stringLength: {2}", new object[] { attribute, value, stringLength});
            OdbcDiagnostic diagnostic;
            diagnostic = null;
            switch (attribute)
            {
                case 200: // SQL_ATTR_ODBC_VERSION:
                    // Only the version is stored, taken from the integer held in the pointer
                    // value. The pooling, matching and NTS attributes are refused with their own
                    // diagnostic, and any other attribute is reported as invalid.
                    this.odbcVersion = (int)value;
                    break;
                case 201: // SQL_ATTR_CONNECTION_POOLING:
                case 202: // SQL_ATTR_CP_MATCH:
                case 10001: // SQL_ATTR_OUTPUT_NTS:
                    diagnostic = Mul.u;
                    break;
                default:
                    diagnostic = Mul.l;
                    break;
            }

            result = this.x(diagnostic);
            return result;
        }

        /// <summary>
        /// Invokes the get environment attribute function of this <c>OdbcEnvironment</c> instance.
        /// </summary>
        /// <param name="attribute">
        /// The Environment attribute to retrieve.
        /// </param>
        /// <param name="value">
        /// A pointer to a buffer in which to return the value associated with the environment attribute.
        /// </param>
        /// <param name="bufferLength">
        /// If the attribute value is a string, this argument should be the length of *value.
        /// </param>
        /// <param name="stringLength">
        /// A pointer to a buffer in which to return the length of the value.
        /// </param>
        /// <returns>
        /// An <c>int</c> value representing an ODBC return code.
        /// </returns>
        /// <remarks>
        /// Returns the current setting of an environment attribute.
        /// </remarks>
        public int GetEnvAttr(long attribute, IntPtr value, long bufferLength, IntPtr stringLength, int encoding)
        {
            this.Trace(Mvn.gay, "SQLGetEnvAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}", new object[] { attribute, value, bufferLength, stringLength} );
            OdbcDiagnostic diagnostic;
            Mvc field;
            diagnostic = null;
            field = null;
            switch (attribute)
            {
                case 200: // SQL_ATTR_ODBC_VERSION:
                    field = new Mvc((int)attribute, MvD.Int32, this.odbcVersion);
                    break;
                case 10001: // SQL_ATTR_OUTPUT_NTS:
                    field = new Mvc((int)attribute, MvD.Int32, this.outputNts);
                    break;
                case 201: // SQL_ATTR_CONNECTION_POOLING:
                    field = new Mvc((int)attribute, MvD.Int32, this.connectionPooling);
                    break;
                case 202: // SQL_ATTR_CP_MATCH:
                    field = new Mvc((int)attribute, MvD.Int32, this.cpMatch);
                    break;
                case 1065: // SQL_ATTR_DRIVER_UNICODE_TYPE:
					int unicodeType = 0;
					// The codes -1, -4 and -2 come from ReadDriverManagerEncoding. Any unknown
					// value is reported as type 1, the same as UTF-16.
					switch (ue200O.OdbcEnvironment.ManagerEncoding)
					{
						case -1: // utf-16
							unicodeType = 1;
							break;
						case -4: // utf-8
							unicodeType = 2;
							break;
						case -2: // utf-32
							unicodeType = 3;
							break;
						default:
							unicodeType = 1;
							break;
					}
					field = new Mvc((int)attribute, MvD.Int32, unicodeType);
                    break;
                default:
                    diagnostic = Mul.l;
                    break;
            }

            int result;
            if (!ReferenceEquals(diagnostic, null))
            {
                result = this.x(diagnostic);
            }
            else 
            {
                if (!ReferenceEquals(field, null))
                {
                    // The diagnostic from this write is discarded, so a short buffer still returns
                    // success.
                    ue200O.Muf.q(field, value, (int)((short)bufferLength), stringLength, typeof(Int32), encoding);
                }

                result = this.x(diagnostic);
            }

            return result;
        }

        /// <summary>
        /// Reads the encoding used towards the driver manager.
        /// </summary>
        public int ReadDriverManagerEncoding()
        {
            string ht = "utf-16";
            // GetSetting only returns its default, so this always yields UTF-16 unless that method
            // changes.
            string ss = this.GetSetting("DriverManagerEncoding", ht);
            int result;
            if (ss.Equals("utf-8", StringComparison.InvariantCultureIgnoreCase))
            {
                result = -4;
            }
            else if (ss.Equals("utf-16", StringComparison.InvariantCultureIgnoreCase))
            {
                result = -1;
            }
            else if (ss.Equals("utf-32", StringComparison.InvariantCultureIgnoreCase))
            {
                result = -2;
            }
            else 
            {
                // An unrecognised value is recorded for GetConfigurationErrors and falls back to
                // UTF-16.
                this.errors.Append(string.Format("The value '{0}' is invalid for the 'DriverManagerEncoding' property in the {1}, the valid values are 'UTF-8', 'UTF-16' and 'UTF-32'.", ss, e.o));
                result = -1;
            }

            return result;
        }

        public int ReadAnsiCodepage()
        {
            string tt = this.GetSetting("AnsiCodepage", "0");
            int codepage = 0;
            try
            {
                codepage = gy.i(tt, 0);
            }
            catch
            {
                // A value that cannot be parsed is recorded and the code page stays 0.
                this.errors.Append(string.Format("The value '{0}' is invalid for the 'AnsiCodepage' property in the {1}.", tt, e.o));
            }

            int result = codepage;
            return result;
        }

        public string GetConfigurationErrors()
        {
            string text;
            // This returns null, not an empty string, when there are no errors.
            if (this.errors.Length > 0)
            {
                text = this.errors.ToString();
            }
            else 
            {
                text = null;
            }

            return text;
        }

        /// <summary>
        /// Allocates a connection on this environment.
        /// </summary>
        internal MvR CreateConnection()
        {
            MvR created;
            if (object.ReferenceEquals(this.connections, null))
            {
                this.connections = new Mus();
            }

            MvR connection;
            connection = new MvR(this);
            // The stored instance returned by the collection is handed back, not the local one.
            created = this.connections.W((Mvn)connection) as MvR;
            return created;
        }

        /// <summary>
        /// Returns the value of a setting.
        /// </summary>
        internal string GetSetting(string name, string defaultValue)
        {
            string setting = defaultValue;
            return setting;
        }

        internal void Trace(int level, string function, string format, params object[] args)
        {
            // Trace output goes through one connection chosen by the collection, so an environment
            // with no connections writes no trace.
            if (!object.ReferenceEquals(this.connections, null))
            {
                if (!object.ReferenceEquals(this.connections.W(), null))
                {
                    MvR con = this.connections.W() as MvR;
                    if (!object.ReferenceEquals(con, null))
                    {
                        con.W((Mvn)this, level, function, format, args);
                    }
                }
            }
        }

        /// <summary>
        /// Determines the next value in list.
        /// </summary>
        static private OdbcDiagnostic NextInList(string[] list, ref string current, ushort direction)
        {
            OdbcDiagnostic diagnostic;
            int index;
            if (list.Length == 0)
            {
                current = null;
                diagnostic = Mul.Rs;
            }
            else 
            {
                // A missing current entry restarts from the first entry even for SQL_FETCH_NEXT.
                if (!object.ReferenceEquals(current, null) && direction == 1)
                {
                    // If the current entry is gone from the list, IndexOf returns -1 and the
                    // enumeration restarts at index 0.
                    index = Array.IndexOf(list, current);
                    if (index == (list.Length - 1))
                    {
                        current = null;
                        diagnostic = Mul.Rs;
                        return diagnostic;
                    }

                    current = list[(index + 1)];
                }
                else 
                {
                    current = list[0];
                }

                diagnostic = null;
            }

            return (OdbcDiagnostic)diagnostic;
        }

        /// <summary>
        /// Initializes an <c>OdbcEnvironment</c> instance for use.
        /// </summary>
        private void Initialize()
        {
            this.currentDataSource = null;
            this.currentDriver = null;
            this.odbcVersion = 3; // SQL_OV_ODBC3;
            this.outputNts = 1; // SQL_TRUE;
            this.connectionPooling = 0; // SQL_CP_OFF;
            this.cpMatch = 0; // SQL_CP_STRICT_MATCH;
            // The error buffer must exist before the two reads below, because they append to it.
            this.errors = new StringBuilder();
            // This sets both statics to the same value for the whole process.
            ConfiguredEncoding = OdbcEnvironment.ManagerEncoding = ReadDriverManagerEncoding();
            AnsiCodepage = ReadAnsiCodepage();
        }

		/// <summary>
		/// This static is declared after Initialize, but it is set to 0 before any instance exists,
		/// so the code page read in Initialize is kept.
		/// </summary>
		internal static int AnsiCodepage = 0;
    }
}
