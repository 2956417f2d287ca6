/*
 * Connects the AVE installer calls to the iODBC installer framework, loaded from a fixed absolute
 * path inside the system frameworks folder rather than through library search. Each public
 * override forwards its parameters untouched to the extern with the same entry point and returns
 * its result, so error handling rests on the caller and on Mt. The class holds no fields, and any
 * shared state, such as the configuration mode, lives inside the native library.
 */
namespace renreVex {
	using System;
	using System.Runtime.InteropServices;

	internal class AVx : AVE {
		/// <summary>
		/// fileName names the ini file to read, and the int result is the number of characters
		/// placed in buffer.
		/// </summary>
		[DllImport( "/Library/Frameworks/iODBCinst.framework/Versions/Current/iODBCinst", EntryPoint = "SQLGetPrivateProfileString" )]
		private static extern int GetPrivateProfileString( IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferSize, IntPtr fileName );

		/// <summary>
		/// section, entry, value and fileName are native string pointers that the caller must keep
		/// valid for the duration of the call.
		/// </summary>
		[DllImport( "/Library/Frameworks/iODBCinst.framework/Versions/Current/iODBCinst", EntryPoint = "SQLWritePrivateProfileString" )]
		private static extern bool WritePrivateProfileString( IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName );

		[DllImport( "/Library/Frameworks/iODBCinst.framework/Versions/Current/iODBCinst", EntryPoint = "SQLReadFileDSN" )]
		private static extern bool ReadFileDsn( IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferSize, IntPtr length );

		/// <summary>
		/// The mode chosen here decides which DSN scope later profile and DSN calls in the process
		/// read and write.
		/// </summary>
		[DllImport( "/Library/Frameworks/iODBCinst.framework/Versions/Current/iODBCinst", EntryPoint = "SQLSetConfigMode" )]
		private static extern bool SetConfigMode( short mode );

		/// <summary>
		/// The bool reports whether the query succeeded; the mode itself arrives through the ref
		/// argument.
		/// </summary>
		[DllImport( "/Library/Frameworks/iODBCinst.framework/Versions/Current/iODBCinst", EntryPoint = "SQLGetConfigMode" )]
		private static extern bool GetConfigMode( ref short mode );

		[DllImport( "/Library/Frameworks/iODBCinst.framework/Versions/Current/iODBCinst", EntryPoint = "SQLWriteDSNToIni" )]
		private static extern bool WriteDsnToIni( IntPtr dsn, IntPtr driver );

		[DllImport( "/Library/Frameworks/iODBCinst.framework/Versions/Current/iODBCinst", EntryPoint = "SQLWriteFileDSN" )]
		private static extern bool WriteFileDsn( IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value );

		[DllImport( "/Library/Frameworks/iODBCinst.framework/Versions/Current/iODBCinst", EntryPoint = "SQLValidDSN" )]
		private static extern bool ValidDsn( IntPtr dsn );

		[DllImport( "/Library/Frameworks/iODBCinst.framework/Versions/Current/iODBCinst", EntryPoint = "SQLRemoveDSNFromIni" )]
		private static extern bool RemoveDsnFromIni( IntPtr dsn );

		[DllImport( "/Library/Frameworks/iODBCinst.framework/Versions/Current/iODBCinst", EntryPoint = "SQLInstallerError" )]
		private static extern int InstallerError( int errorIndex, ref int errorCode, IntPtr message, int messageSize, ref int messageLength );

		public override int p( IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferSize, IntPtr fileName ) {
			Int32 result = GetPrivateProfileString( section, entry, defaultValue, buffer, bufferSize, fileName );
			return result;
		}

		public override bool MA( IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName ) {
			bool result = WritePrivateProfileString( section, entry, value, fileName );
			return result;
		}

		public override bool A( IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferSize, IntPtr length ) {
			bool result = ReadFileDsn( fileName, appName, keyName, buffer, bufferSize, length );
			return result;
		}

		public override bool zV( Int16 mode ) {
			bool result = SetConfigMode( mode );
			return result;
		}

		public override bool zo( ref Int16 mode ) {
			bool result = GetConfigMode( ref mode );
			return result;
		}

		/// <summary>
		/// Hx writes the DSN entry together with its driver name, and both arguments are native
		/// strings.
		/// </summary>
		public override bool Hx( System.IntPtr dsn, System.IntPtr driver ) {
			bool result = WriteDsnToIni( dsn, driver );
			return result;
		}

		public override bool MV( IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value ) {
			bool result = WriteFileDsn( fileName, appName, keyName, value );
			return result;
		}

		public override bool zn( IntPtr dsn ) {
			bool result = ValidDsn( dsn );
			return result;
		}

		public override bool zq( IntPtr dsn ) {
			bool result = RemoveDsnFromIni( dsn );
			return result;
		}

		/// <summary>
		/// errorCode and messageLength are written back through ref, and the int result is the
		/// native status, not a count of errors.
		/// </summary>
		public override int Mt( System.Int32 errorIndex, ref System.Int32 errorCode, System.IntPtr message, System.Int32 messageSize, ref System.Int32 messageLength ) {
			Int32 result = InstallerError( errorIndex, ref errorCode, message, messageSize, ref messageLength );
			return result;
		}
	}
}
